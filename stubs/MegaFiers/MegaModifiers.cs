// Stand-in for the MegaFiers plug-in's modifiers (curve deform, modify object), written from their callers in src/.
using UnityEngine;

/// <summary>Deforms nothing: Pos is the wave's position along its curve.</summary>
public class MegaCurveDeform : MonoBehaviour {
	public float Pos;
}

public class MegaModifyObject : MonoBehaviour {
	/// <summary>The mesh last read from the MeshFilter.</summary>
	public Mesh mesh;

	public void MeshUpdated () {
		MeshFilter filter = GetComponent<MeshFilter>();
		mesh = filter != null ? filter.sharedMesh : null;
	}
}
