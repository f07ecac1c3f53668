/*
 * On start, gives the object a random local rotation and scale. Each axis is drawn independently
 * between its min and max vectors.
 */
using UnityEngine;

public class RandomSpinAndScale : MonoBehaviour {

	public Vector3 rotationMin;
	public Vector3 rotationMax;

	public Vector3 scaleMin;
	public Vector3 scaleMax;

	public bool lockZXScale;
	public bool lockAllScales;

	void Start () {
		gameObject.transform.localRotation = Quaternion.Euler(UnityEngine.Random.Range(rotationMin.x, rotationMax.x),
		                                                      UnityEngine.Random.Range(rotationMin.y, rotationMax.y),
		                                                      UnityEngine.Random.Range(rotationMin.z, rotationMax.z));
		Vector3 newScale = new Vector3(UnityEngine.Random.Range(scaleMin.x, scaleMax.x)
		                               , UnityEngine.Random.Range(scaleMin.y, scaleMax.y)
		                               , UnityEngine.Random.Range(scaleMin.z, scaleMax.z));
		// lockAllScales wins over lockZXScale. For a drawn scale of (2, 3, 4), lockAllScales gives
		// (2, 2, 2), lockZXScale alone gives (2, 3, 2), and neither keeps (2, 3, 4).
		if(lockAllScales)gameObject.transform.localScale = new Vector3(newScale.x, newScale.x, newScale.x);
		else if(lockZXScale)gameObject.transform.localScale = new Vector3(newScale.x, newScale.y, newScale.x);
		else gameObject.transform.localScale = newScale;		                                       
	}
}
