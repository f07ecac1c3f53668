using UnityEngine;

/// <summary>
/// Turns its transform a little each frame.
/// </summary>
public class Spin : MonoBehaviour {

	void Update () {
		transform.Rotate(Vector3.up, 30f * Time.deltaTime);
	}
}
