// Stand-in for UnityEngine.Animator (engine): keeps its parameters; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, UnscaledTime = 2 }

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
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
		public void SetInteger(string name, int value) => ints[name] = value;
		public void SetTrigger(string name) => triggers.Add(name);

		/// <summary>
		/// No state machine runs here, unlike Unity. The name stays empty, and normalizedTime is
		/// the seconds since the first query times speed, as if every state lasted one second.
		/// </summary>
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
