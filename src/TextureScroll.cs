using UnityEngine;

public class TextureScroll : MonoBehaviour
{
	public Vector2 scrollDirection;

	Material mat;
	MeshRenderer mr;

	// Use this for initialization
	void Start ()
	{
		mr = GetComponent<MeshRenderer> ();
		// Renderer.materials returns instances, so scrolling does not alter the shared material
		// asset.
		mat = mr.materials [0];
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The offset moves by scrollDirection texture units per second.
		mat.mainTextureOffset += scrollDirection * Time.deltaTime;
	}
}
