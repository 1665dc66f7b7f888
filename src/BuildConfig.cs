namespace GameLogic
{
	/// <summary>
	/// Switches fixed when the game is built.
	/// </summary>
	public static class BuildConfig
	{
		// Builds the cheats panel in; set false for store builds.
		public static bool cheats = true;
	}
}
