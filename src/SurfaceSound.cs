/*
 * Stores a sound group name on an object, empty by default.
 */
using UnityEngine;

public class SurfaceSound : MonoBehaviour {

	public string soundGroup = string.Empty;
}
