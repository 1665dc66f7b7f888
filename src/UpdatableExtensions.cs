/// <summary>
/// Registers updatables with the TimeManager, the one runner that calls them every frame; it is
/// created on first use and kept across scenes.
/// </summary>
public static class UpdatableExtensions
{
	// The runner the last registration went to. Once it is destroyed (the whole world is torn
	// down), removals are skipped, so OnDisable calls during teardown don't create a new runner.
	static TimeManager runner;

	public static void EnableUpdates(this IUpdatable updatable)
	{
		runner = TimeManager.Instance;
		TimeManager.AddUpdatable(updatable);
	}

	public static void DisableUpdates(this IUpdatable updatable)
	{
		if (runner != null)
			TimeManager.RemoveUpdatable(updatable);
	}

	public static void EnableFixedUpdates(this IFixedUpdatable updatable)
	{
		runner = TimeManager.Instance;
		TimeManager.AddFixedUpdatable(updatable);
	}

	public static void DisableFixedUpdates(this IFixedUpdatable updatable)
	{
		if (runner != null)
			TimeManager.RemoveFixedUpdatable(updatable);
	}
}
