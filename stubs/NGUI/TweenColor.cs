// Stand-in for the NGUI plug-in's TweenColor, written from its callers in src/: runs value from `from` to `to` over duration seconds.
using UnityEngine;

public class TweenColor : MonoBehaviour
{
	public Color from = Color.white;
	public Color to = Color.white;
	public Color value = Color.white;
	public float duration = 1f;

	float factor;
	bool playing;

	public void ResetToBeginning ()
	{
		factor = 0f;
		playing = false;
		value = from;
	}

	public void PlayForward ()
	{
		enabled = true;
		playing = true;
	}

	void Update ()
	{
		if (!playing)
			return;
		factor = duration > 0f ? Mathf.Clamp01 (factor + Time.deltaTime / duration) : 1f;
		value = Color.Lerp (from, to, factor);
		if (factor >= 1f)
			playing = false;
	}
}
