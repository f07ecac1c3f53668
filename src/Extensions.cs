using UnityEngine;

public static class Extensions {

	/// <summary>
	/// The x and z of a vector, as seen from above.
	/// </summary>
	public static Vector2 xz (this Vector3 v) {
		return new Vector2(v.x, v.z);
	}
}
