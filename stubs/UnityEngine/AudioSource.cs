// Stand-in for UnityEngine.AudioSource (engine): nothing is heard; isPlaying follows Play/Stop/Pause and the clip length.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float startedAt, pausedAfter, oneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }

		// Sound runs in real time, whatever Time.timeScale is.
		static float Now => Time.unscaledTime;
		float ClipDuration => clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f);

		public bool isPlaying
		{
			get
			{
				if (Now < oneShotEnd)
					return true;
				if (!playing || paused)
					return false;
				if (!loop && Now - startedAt >= ClipDuration)
					playing = false;
				return playing;
			}
		}

		public void Play()
		{
			playing = clip != null;
			paused = false;
			startedAt = Now;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f));
		}

		public void Stop()
		{
			playing = paused = false;
			oneShotEnd = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (!isPlaying || paused)
				return;
			paused = true;
			pausedAfter = Now - startedAt;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			paused = false;
			startedAt = Now - pausedAfter;
		}
	}
}
