// Stand-in for UnityEngine.Time (engine): every frame is 0.02 s of game time scaled by timeScale; unscaled and "real" time advance 0.02 s a frame.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 0.02f;

		static double s_Time, s_UnscaledTime, s_FixedTime, s_Realtime, s_LevelLoadTime;
		static float s_DeltaTime = FrameStep, s_UnscaledDeltaTime = FrameStep, s_FixedDeltaTime = FrameStep, s_TimeScale = 1f;
		static bool s_InFixedStep;
		static int s_FixedStepsThisFrame;

		// Inside FixedUpdate, time and deltaTime are the fixed ones, as in Unity.
		public static float time => (float)timeAsDouble;
		public static double timeAsDouble => s_InFixedStep ? s_FixedTime : s_Time;
		public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float unscaledTime => (float)s_UnscaledTime;
		public static float realtimeSinceStartup => (float)s_Realtime;
		public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
		public static int frameCount { get; private set; }

		public static float fixedDeltaTime
		{
			get => s_FixedDeltaTime;
			set { if (value > 0f) s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get => s_TimeScale;
			set => s_TimeScale = Math.Max(0f, value);
		}

		internal static void BeginFrame()
		{
			frameCount++;
			s_UnscaledDeltaTime = FrameStep;
			s_DeltaTime = FrameStep * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += FrameStep;
			s_Realtime += FrameStep;
			s_FixedStepsThisFrame = 0;
		}

		// Fixed steps follow scaled time: one a frame at timeScale 1, none while paused.
		internal static bool BeginFixedStep()
		{
			if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-6) return false;
			if (++s_FixedStepsThisFrame > 50)
			{
				s_FixedTime = s_Time;
				return false;
			}
			s_FixedTime += s_FixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedStep() => s_InFixedStep = false;

		internal static void LevelLoaded() => s_LevelLoadTime = s_Time;

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_FixedTime = s_Realtime = s_LevelLoadTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = s_FixedDeltaTime = FrameStep;
			s_TimeScale = 1f;
			s_InFixedStep = false;
			frameCount = 0;
		}
	}
}
