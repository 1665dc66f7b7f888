// Angry animal: the survival variant of the project, a build setting (GameManagerSettings.isAngryAnimal),
// started here with the environment variable ANGRY_ANIMAL=1. Its scene counts the records (distance
// walked, kills, allies) on the HUD's records panel and shows them with the reward on the lose panel.
using System;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Angry(GameScene s)
		{
			if (Environment.GetEnvironmentVariable("ANGRY_ANIMAL") != "1")
				return;
			s.gameManager.settings.isAngryAnimal = true;
			Add<RecordsCounter>(Root("RecordsCounter"));
		}
	}
}
