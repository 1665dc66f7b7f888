// Stand-in for UnityEngine.AnimationCurve and Keyframe (engine): keys evaluated as Unity does (cubic Hermite, clamped ends).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get => list.ToArray();
			set
			{
				list = new List<Keyframe>(value ?? new Keyframe[0]);
				list.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (list.Count == 0)
				return 0f;
			if (time <= list[0].time)
				return list[0].value;
			if (time >= list[list.Count - 1].time)
				return list[list.Count - 1].value;

			int i = 1;
			while (list[i].time < time)
				i++;
			Keyframe a = list[i - 1], b = list[i];
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
				return a.value;

			float dt = b.time - a.time;
			float s = (time - a.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			// This is a plain cubic Hermite with no key weights. Unity's weighted tangents
			// (inWeight, outWeight) have no counterpart here, so a curve that relies on them
			// evaluates differently.
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}
}
