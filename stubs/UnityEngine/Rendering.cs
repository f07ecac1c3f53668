// Stand-in for UnityEngine's rendering types. It draws nothing: meshes keep their geometry, renderers
// their materials, cameras, lights and particle systems what they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;
		public Color color = Color.white;

		public Material () { }

		public Material (Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			color = source.color;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public Material sharedMaterial {
			get { return sharedMaterials.Length == 0 ? null : sharedMaterials[0]; }
			set { sharedMaterials = new[] { value }; }
		}

		/// <summary>The renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials {
			get {
				if (!instanced) {
					sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					instanced = true;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		public Material material { get { return materials.Length == 0 ? null : materials[0]; } set { materials = new[] { value }; } }

		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				return f == null || f.sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : Collider.Box(transform, f.sharedMesh.bounds.center, f.sharedMesh.bounds.size);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>The filter's own copy of its mesh, made on first use.</summary>
		public Mesh mesh {
			get {
				if (sharedMesh != null && !sharedMesh.ownedBy(this)) sharedMesh = sharedMesh.CopyFor(this);
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] verticesValue = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color32[] colors32 = new Color32[0];
		List<int[]> submeshes = new List<int[]> { new int[0] };
		public Bounds bounds;
		object owner;

		internal bool ownedBy (object filter) { return owner == filter; }

		internal Mesh CopyFor (object filter)
		{
			var copy = (Mesh)MemberwiseClone();
			copy.submeshes = submeshes.ToList();
			copy.owner = filter;
			copy.name = name + " Instance";
			return copy;
		}

		/// <summary>
		/// Unity's getter returns a copy of the vertex array. Here it returns the mesh's own array,
		/// so writing into it changes the mesh.
		/// </summary>
		public Vector3[] vertices { get { return verticesValue; } set { verticesValue = value; } }
		public int vertexCount { get { return verticesValue.Length; } }

		public int subMeshCount {
			get { return submeshes.Count; }
			set {
				while (submeshes.Count < value) submeshes.Add(new int[0]);
				if (submeshes.Count > value) submeshes.RemoveRange(value, submeshes.Count - value);
			}
		}

		public int[] triangles { get { return submeshes.SelectMany(s => s).ToArray(); } set { submeshes = new List<int[]> { value }; } }

		public void SetTriangles (int[] indices, int submesh) { submeshes[submesh] = indices.ToArray(); }

		public int[] GetTriangles (int submesh) { return submeshes[submesh].ToArray(); }

		public void Clear ()
		{
			verticesValue = new Vector3[0];
			normals = new Vector3[0];
			uv = uv2 = new Vector2[0];
			colors32 = new Color32[0];
			submeshes = new List<int[]> { new int[0] };
			bounds = default(Bounds);
		}

		public void RecalculateBounds ()
		{
			if (verticesValue.Length == 0) {
				bounds = default(Bounds);
				return;
			}
			var b = new Bounds(verticesValue[0], Vector3.zero);
			foreach (Vector3 v in verticesValue) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>A vertex's normal from the faces it belongs to.</summary>
		public void RecalculateNormals ()
		{
			var sums = new Vector3[verticesValue.Length];
			foreach (int[] tris in submeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3) {
					Vector3 a = verticesValue[tris[i]], b = verticesValue[tris[i + 1]], c = verticesValue[tris[i + 2]];
					Vector3 face = Vector3.Cross(b - a, c - a);
					sums[tris[i]] += face;
					sums[tris[i + 1]] += face;
					sums[tris[i + 2]] += face;
				}
			normals = sums.Select(n => n.normalized).ToArray();
		}

		/// <summary>Leaves the geometry as it is.</summary>
		public void Optimize () { }

		public void CombineMeshes (CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var verts = new List<Vector3>();
			var norms = new List<Vector3>();
			var uvs = new List<Vector2>();
			var subs = new List<int[]>();
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				verts.AddRange(ci.mesh.vertices.Select(v => useMatrices ? ci.transform.MultiplyPoint3x4(v) : v));
				norms.AddRange(ci.mesh.normals.Select(n => useMatrices ? ci.transform.MultiplyVector(n).normalized : n));
				uvs.AddRange(ci.mesh.uv);
				subs.Add(ci.mesh.GetTriangles(Mathf.Min(ci.subMeshIndex, ci.mesh.subMeshCount - 1)).Select(i => i + offset).ToArray());
			}
			verticesValue = verts.ToArray();
			normals = norms.ToArray();
			uv = uvs.ToArray();
			submeshes = mergeSubMeshes ? new List<int[]> { subs.SelectMany(s => s).ToArray() } : subs;
			RecalculateBounds();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// Unity returns null when no camera is tagged MainCamera. This stub falls back to the
		/// first camera it finds.
		/// </summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>(); } }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}

	/// <summary>A plain particle system: it keeps what it is given and emits nothing.</summary>
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
	}
}
