using UnityEngine;

/// <summary>
/// A computer-driven animal spawned by BotManager in one of its areas.
/// </summary>
public class Bot : Animal
{
	public enum BotType
	{
		Peaceful,
		Neutral,
		Agressive,
		Predator,
		Boss,
		Ally
	}

	[Header("Bot")]
	public bool mustLookOnTarget;

	// Set by BotManager when it spawns the bot.
	[System.NonSerialized]
	public BotManager.BotArea spawnArea;
	[System.NonSerialized]
	public Vector3 spawnPoint;

	protected override void Start()
	{
		base.Start();

		var botManager = BotManager.Instance;
		if (botManager != null && botManager.BotSpawned != null)
		{
			botManager.BotSpawned(this);
		}
	}

	private void OnDestroy()
	{
		// Frees the spawn point, so the area can spawn another bot there.
		if (spawnArea != null)
		{
			spawnArea.RemoveBot(this);
		}
	}
}
