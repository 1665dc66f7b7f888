// Stand-in for UnityEngine.AnimationClip (engine): a named clip with a length in seconds.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// Unity reads the length from the curves; here whoever makes the clip sets it.
		public float length { get; set; } = 1f;
	}
}
