// The start: stands in for the Unity player. Loads scene 0, then runs the commands read from
// standard input (frames, click, axis, type, pointer, screen), one a line, to the end of input.
using System;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			Scenes.Register();
			SceneManager.LoadScene(0);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var output = Commands.Run(line);
				if (!string.IsNullOrEmpty(output))
					Console.WriteLine(output);
			}
		}
	}
}
