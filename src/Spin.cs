using UnityEngine;

/// <summary>
/// Turns its transform a little each frame.
/// </summary>
public class Spin : MonoBehaviour {

	public Vector3 axis = Vector3.up;
	public float speed = 30f;

	void Update () {
		transform.Rotate(axis, speed * Time.deltaTime);
	}
}
