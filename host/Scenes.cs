// The scenes, built in code: what each Unity scene would hold, with the inspector values its
// scripts expect and buttons wired as the inspector would name them.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene(0, "Loading", Boot);
			Engine.RegisterScene(1, "Menu", Menu);
			Engine.RegisterScene(2, "game", Game);
		}

		static void Boot()
		{
			new GameObject("LoadingManager").AddComponent<LoadingManager>();
		}

		static void Menu()
		{
		}

		static void Game()
		{
		}
	}
}
