// Stand-in for the NGUI plug-in's ActiveAnimation, written from its callers in src/: plays an Animation's
// default clip forward (time 0 to length) or back (time length to 0) with the engine's AnimationState.
using UnityEngine;
using AnimationOrTween;

public class ActiveAnimation
{
	public Animation animation;
	public AnimationState state;

	/// <summary>Toggle plays back what has played forward, else forward. Returns null when there is no clip to play.</summary>
	public static ActiveAnimation Play (Animation anim, Direction playDirection)
	{
		if (anim == null || anim.clip == null)
			return null;
		AnimationState state = anim [anim.clip.name];
		if (state == null)
			return null;
		if (playDirection == Direction.Toggle)
			playDirection = state.speed > 0f && state.time > 0f ? Direction.Reverse : Direction.Forward;
		bool forward = playDirection == Direction.Forward;
		state.speed = forward ? 1f : -1f;
		state.time = forward ? 0f : state.length;
		anim.Play (state.name);
		return new ActiveAnimation { animation = anim, state = state };
	}
}
