using UnityEngine;
using System.Collections;

/// <summary>
/// On the UI of every scene: FadeOut covers the screen with the panel, FadeIn uncovers it, and each
/// tells FinishedFading with the alpha it reached.
/// </summary>
public class ScreenFader : MonoBehaviour {

	public UIPanel panel;
	public float fadeTime = 0.5f;

	void Awake () {
		Messenger.AddListener("FadeOut", onFadeOut);
		Messenger.AddListener("FadeIn", onFadeIn);
	}

	void OnDestroy () {
		Messenger.RemoveListener("FadeOut", onFadeOut);
		Messenger.RemoveListener("FadeIn", onFadeIn);
	}

	void onFadeOut () {
		StopAllCoroutines();
		StartCoroutine(fade(1));
	}

	void onFadeIn () {
		StopAllCoroutines();
		StartCoroutine(fade(0));
	}

	IEnumerator fade (float newAlpha) {
		float phaseStartTime = Time.time;
		float startAlpha = panel.alpha;
		while (panel.alpha != newAlpha) {
			panel.alpha = Mathf.Lerp(startAlpha, newAlpha, (Time.time - phaseStartTime) / fadeTime);
			yield return null;
		}
		// A level has no MenuCameraAnimator to hear this.
		Messenger<float>.Broadcast("FinishedFading", newAlpha, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
