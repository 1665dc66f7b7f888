using UnityEngine;

namespace GameCore
{
	/// <summary>
	/// Names and looks for the simulated online players.
	/// </summary>
	public static class NicknameGenerator
	{
		static readonly string[] adjectives =
		{
			"Wild", "Swift", "Dark", "Little", "Big", "Angry", "Lucky", "Silent", "Crazy", "Brave",
			"Sly", "Grey", "Red", "Hungry", "Old", "Shadow", "Storm", "Happy", "Lazy", "Iron"
		};

		static readonly string[] animals =
		{
			"Wolf", "Fox", "Bear", "Lynx", "Hawk", "Tiger", "Deer", "Boar", "Owl", "Raven",
			"Eagle", "Hare", "Panther", "Moose", "Badger", "Otter", "Falcon", "Jaguar", "Bison", "Cat"
		};

		/// <summary>
		/// An adjective and an animal, half of the time with a number, e.g. "SwiftFox" or
		/// "DarkWolf_27".
		/// </summary>
		public static string Generate()
		{
			string nickname = adjectives.RandomItem() + animals.RandomItem();
			if (Random.value < 0.5f)
				nickname += "_" + Random.Range(1, 1000);
			return nickname;
		}

		/// <summary>
		/// A skin index for a player of that level: one more skin becomes likely every 5 levels.
		/// An index past the last skin falls back to the first (CustomizeAbillity.SetCustom).
		/// </summary>
		public static int GenerateCustomize(int level)
		{
			return Random.Range(0, 1 + Mathf.Max(0, level) / 5);
		}
	}
}
