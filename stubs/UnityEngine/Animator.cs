// Stand-in for UnityEngine.Animator (engine): keeps its parameters and the last played state; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animator : Behaviour
	{
		// Runtime state: a copy starts afresh, as in Unity.
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] string stateName = "";
		[NonSerialized] float stateStart = float.NaN;

		AnimatorUpdateMode mode;

		public float speed { get; set; } = 1f;

		public AnimatorUpdateMode updateMode
		{
			get => mode;
			set { float elapsed = Elapsed(); mode = value; stateStart = Clock() - elapsed; }
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) ? v : triggers.Contains(name);
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
		public void SetInteger(string name, int value) => ints[name] = value;
		public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
		public void SetTrigger(string name) => triggers.Add(name);
		public void ResetTrigger(string name) => triggers.Remove(name);

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			this.stateName = stateName;
			stateStart = Clock() - normalizedTime * AnimatorStateInfo.DefaultLength / Speed();
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
			=> Play(stateName, layer, normalizedTimeOffset);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
			=> new AnimatorStateInfo(stateName, Elapsed() * Speed() / AnimatorStateInfo.DefaultLength);

		float Speed() => speed == 0f ? 1e-6f : speed;
		float Clock() => mode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

		float Elapsed()
		{
			if (float.IsNaN(stateStart))
				stateStart = Clock();
			return Mathf.Max(0f, Clock() - stateStart);
		}
	}
}
