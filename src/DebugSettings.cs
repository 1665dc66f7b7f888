using UnityEngine;

/// <summary>
/// Debug-only switches. Cheats are the build's cheats (BuildConfig.cheats), on only in a debug
/// build.
/// </summary>
public static class DebugSettings
{
	public static bool cheats
	{
		get { return GameLogic.BuildConfig.cheats && Debug.isDebugBuild; }
	}
}
