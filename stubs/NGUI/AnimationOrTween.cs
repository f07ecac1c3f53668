// Stand-in for the NGUI plug-in's AnimationOrTween namespace, written from its callers in src/: the play direction.
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
