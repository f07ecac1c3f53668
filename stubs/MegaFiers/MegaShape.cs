// Stand-in for the MegaFiers plug-in's shapes (splines of knots and the meshes built along them), written from their callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MegaKnot {
	public Vector3 p;
	public Vector3 invec;
	public Vector3 outvec;
}

[Serializable]
public class MegaSpline {
	public List<MegaKnot> knots = new List<MegaKnot>();
	public bool closed;
}

/// <summary>Knots and meshes are in the shape's local space.</summary>
public class MegaShape : MonoBehaviour {
	const int tubeSides = 8;

	public List<MegaSpline> splines = new List<MegaSpline>();
	public float rotate;
	public float boxwidth = 1f;
	public Mesh shapemesh;

	/// <summary>Makes or replaces spline index with a knot at each point, its handles a third of the way to its neighbours.</summary>
	public void BuildSpline (int index, Vector3[] points, bool closed) {
		var spline = new MegaSpline { closed = closed };
		int n = points.Length;
		for (int i = 0; i < n; i++) {
			Vector3 p = points[i];
			Vector3 prev = i > 0 ? points[i - 1] : closed ? points[n - 1] : p;
			Vector3 next = i + 1 < n ? points[i + 1] : closed ? points[0] : p;
			spline.knots.Add(new MegaKnot { p = p, invec = p + (prev - p) / 3f, outvec = p + (next - p) / 3f });
		}
		while (splines.Count <= index)
			splines.Add(new MegaSpline());
		splines[index] = spline;
	}

	public void ResetMesh () {
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		shapemesh = new Mesh();
		filter.sharedMesh = shapemesh;
	}

	/// <summary>A flat strip boxwidth wide along the knots, turned by rotate degrees about the path.</summary>
	public void BuildRibbonMesh () {
		BuildMesh(2, (side, up, angle) => side * Mathf.Cos(angle) * boxwidth * 0.5f);
	}

	/// <summary>A tube of radius boxwidth / 2 around the knots, without end caps.</summary>
	public void BuildTubeMesh () {
		BuildMesh(tubeSides, (side, up, angle) => (side * Mathf.Cos(angle) + up * Mathf.Sin(angle)) * boxwidth * 0.5f);
	}

	/// <summary>A ring of vertices round each knot, given by offset(side, up, angle), joined ring to ring.</summary>
	void BuildMesh (int ring, Func<Vector3, Vector3, float, Vector3> offset) {
		var vertices = new List<Vector3>();
		var triangles = new List<int>();
		bool strip = ring == 2;
		foreach (MegaSpline spline in splines) {
			List<MegaKnot> knots = spline.knots;
			for (int i = 0; i < knots.Count; i++) {
				Vector3 dir = (knots[Math.Min(i + 1, knots.Count - 1)].p - knots[Math.Max(i - 1, 0)].p).normalized;
				Vector3 side = Vector3.Cross(Vector3.up, dir).normalized;
				if (side == Vector3.zero)
					side = Vector3.right;
				side = Quaternion.AngleAxis(rotate, dir) * side;
				Vector3 up = Vector3.Cross(dir, side);
				int start = vertices.Count;
				for (int s = 0; s < ring; s++)
					vertices.Add(knots[i].p + offset(side, up, s * 2f * Mathf.PI / ring));
				if (i == 0)
					continue;
				// A strip joins its one pair of sides; a tube joins every side round to the first.
				for (int s = 0; s < (strip ? 1 : ring); s++) {
					int a = start - ring + s, b = start - ring + (s + 1) % ring, c = a + ring, d = b + ring;
					triangles.AddRange(new[] { a, b, c, b, d, c });
				}
			}
		}
		if (shapemesh == null)
			ResetMesh();
		shapemesh.Clear();
		shapemesh.vertices = vertices.ToArray();
		shapemesh.triangles = triangles.ToArray();
		shapemesh.RecalculateNormals();
		shapemesh.RecalculateBounds();
	}
}
