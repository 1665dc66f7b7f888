// Stand-in for UnityEngine.AudioSource (engine): nothing is heard; isPlaying follows Play and the clip length.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		// Sound runs in real time, whatever Time.timeScale is.
		static float Now => Time.unscaledTime;
		float ClipDuration => clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f);

		public bool isPlaying
		{
			get
			{
				if (!playing)
					return false;
				if (!loop && Now - startedAt >= ClipDuration)
					playing = false;
				return playing;
			}
		}

		public void Play()
		{
			playing = clip != null;
			startedAt = Now;
		}
	}
}
