/*
 * Moves a MegaCurveDeform position up from startValue at speed units per second until it reaches
 * maxValue, then snaps it back to minValue.
 */
using UnityEngine;

public class AnimateWavePos : MonoBehaviour {

	MegaCurveDeform mcd;
	public float startValue = 0;
	public float minValue = 0;
	public float maxValue = 0;

	public float speed = 0;

	void Start ()
	{
		mcd = gameObject.GetComponent<MegaCurveDeform>();
		mcd.Pos = startValue;

	}

	// Update is called once per frame
	void Update ()
	{
		if(mcd.Pos < maxValue)
			mcd.Pos += speed * Time.deltaTime;

		else
			mcd.Pos = minValue;

	}
}
