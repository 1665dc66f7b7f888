// Stand-in for UnityEngine.Animation (legacy, engine): clips by name, play/cross-fade/queue with timing; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public float length => clip != null ? clip.length : 0f;
		internal float Duration => length / Mathf.Max(Mathf.Abs(speed), 1e-6f);
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[NonSerialized] readonly Queue<AnimationState> queued = new Queue<AnimationState>();
		[NonSerialized] AnimationState playing;
		[NonSerialized] float playStart;

		// The default clip, as in the inspector; playing another clip does not change it.
		public AnimationClip clip
		{
			get => defaultClip;
			set
			{
				defaultClip = value;
				if (value != null && !states.ContainsKey(value.name))
					AddClip(value, value.name);
			}
		}
		AnimationClip defaultClip;

		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;

		public void AddClip(AnimationClip clip, string newName)
			=> states[newName] = new AnimationState { name = newName, clip = clip };

		public bool IsPlaying(string name) { Advance(); return playing != null && playing.name == name; }

		public bool Play(string animation)
		{
			var s = Find(animation);
			if (s == null)
				return false;
			queued.Clear();
			playing = s;
			playStart = Time.time;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored and the clip starts at once, where Unity blends into it over
		/// fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
		{
			var s = Find(animation);
			if (s == null)
				return null;
			Advance();
			if (playing == null)
			{
				playing = s;
				playStart = Time.time;
			}
			else
				queued.Enqueue(s);
			return s;
		}

		AnimationState Find(string name)
		{
			if (states.TryGetValue(name, out var s))
				return s;
			Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
			return null;
		}

		// Lets the time that has passed finish the playing clip and start the queued ones.
		void Advance()
		{
			while (playing != null && Time.time - playStart >= playing.Duration)
			{
				playStart += playing.Duration;
				playing = queued.Count > 0 ? queued.Dequeue() : null;
			}
		}
	}
}
