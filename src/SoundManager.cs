using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds on their own AudioSource objects, following the emitter they are parented to, and
/// applies the global volumes from the settings. Created on first use and kept across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager instance;
	static float soundsVolume = 1;
	static float musicVolume = 1;
	static readonly List<Audio> sounds = new List<Audio>();
	static Audio music;

	static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("SoundManager").AddComponent<SoundManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public static float globalSoundsVolume
	{
		get { return soundsVolume; }
		set
		{
			soundsVolume = value;
			sounds.RemoveAll(s => s.source == null);
			foreach (var sound in sounds)
				sound.source.volume = sound.volume * soundsVolume;
		}
	}

	public static float globalMusicVolume
	{
		get { return musicVolume; }
		set
		{
			musicVolume = value;
			if (music != null && music.source != null)
				music.source.volume = music.volume * musicVolume;
		}
	}

	/// <summary>
	/// Without an emitter the sound sits on the SoundManager. A sound that doesn't loop is removed
	/// when the clip ends; a looping one plays until its Audio is stopped.
	/// </summary>
	public static Audio PlaySound(AudioClip clip, float volume, bool loop, Transform emitter)
	{
		if (clip == null) return null;
		var source = CreateSource(clip, volume * soundsVolume, loop, emitter != null ? emitter : Instance.transform);
		var sound = new Audio(source, volume);
		sounds.RemoveAll(s => s.source == null);
		sounds.Add(sound);
		if (!loop)
			Destroy(source.gameObject, clip.length);
		return sound;
	}

	/// <summary>
	/// Replaces the music that is playing; the same clip keeps playing on.
	/// </summary>
	public static void PlayMusic(AudioClip clip, float volume = 1)
	{
		if (music != null && music.source != null)
		{
			if (music.source.clip == clip) return;
			music.Stop();
		}
		music = null;
		if (clip == null) return;
		music = new Audio(CreateSource(clip, volume * musicVolume, true, Instance.transform), volume);
	}

	static AudioSource CreateSource(AudioClip clip, float volume, bool loop, Transform parent)
	{
		var go = new GameObject("Sound " + clip.name);
		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		var source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		source.Play();
		return source;
	}
}
