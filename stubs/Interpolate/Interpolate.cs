// Stand-in for the Interpolate plug-in (easing functions and curves through points), written from its callers in src/.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate {
	public delegate float Function (float start, float distance, float elapsedTime, float duration);

	public enum EaseType { Linear }

	public static Function Ease (EaseType type) {
		return Linear;
	}

	static float Linear (float start, float distance, float elapsedTime, float duration) {
		return start + distance * elapsedTime / duration;
	}

	/// <summary>
	/// The nodes eased one to the next: the first node, then slices + 1 points per segment ending on
	/// its end node, so node k is at index k * (slices + 1).
	/// </summary>
	public static IEnumerable<Vector3> NewEase (Function ease, Vector3[] nodes, int slices) {
		if (nodes.Length == 0) yield break;
		yield return nodes[0];
		for (int i = 0; i + 1 < nodes.Length; i++)
			for (int j = 1; j <= slices + 1; j++)
				yield return nodes[i] + (nodes[i + 1] - nodes[i]) * ease(0f, 1f, j, slices + 1);
	}

	/// <summary>
	/// A Catmull-Rom curve through the nodes, counted as NewEase counts; the ends repeat their end
	/// node for a tangent, and a loop wraps round and adds the segment back to the first node.
	/// </summary>
	public static IEnumerable<Vector3> NewCatmullRom (Vector3[] nodes, int slices, bool loop) {
		int n = nodes.Length;
		if (n == 0) yield break;
		yield return nodes[0];
		int segments = loop ? n : n - 1;
		for (int i = 0; i < segments; i++) {
			Vector3 p0 = i > 0 ? nodes[i - 1] : loop ? nodes[n - 1] : nodes[0];
			Vector3 p1 = nodes[i];
			Vector3 p2 = nodes[(i + 1) % n];
			Vector3 p3 = loop || i + 2 < n ? nodes[(i + 2) % n] : p2;
			for (int j = 1; j <= slices + 1; j++) {
				float t = (float)j / (slices + 1), t2 = t * t, t3 = t2 * t;
				yield return j == slices + 1 ? p2 : 0.5f * (2f * p1 + (p2 - p0) * t
					+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}
}
