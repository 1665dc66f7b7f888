// Stand-in for UnityEngine.AudioClip (engine): a named clip with a length; holds no samples.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}
}
