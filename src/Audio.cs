using UnityEngine;

/// <summary>
/// A sound started by SoundManager; volume is its own level before the global sounds volume.
/// </summary>
public class Audio
{
	public AudioSource source;
	public float volume;

	public Audio(AudioSource source, float volume)
	{
		this.source = source;
		this.volume = volume;
	}

	public bool IsPlaying
	{
		get { return source != null && source.isPlaying; }
	}

	public void Stop()
	{
		if (source != null)
			Object.Destroy(source.gameObject);
	}
}
