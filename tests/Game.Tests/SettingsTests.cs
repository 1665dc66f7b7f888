/*
 * Drives the game through text commands and single frames to check that the sound and music
 * sliders set the global volumes, that those volumes carry over a restart through saved
 * preferences, and that menu music, game music and attack sounds play at them. ToMenu brings a
 * test from the start to the menu, naming the player only on a first run. Restart then waits for
 * the saved name, resets the engine and the static volumes, reloads the preferences and scene 0,
 * so a later ToMenu must pass firstRun false.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : TestWorld
	{
		// From the start to the menu with a named player.
		static void ToMenu(bool firstRun = true)
		{
			// Ten frames let the start scene come up before the nickname prompt is typed into.
			Engine.RunFrames(10);
			if (firstRun)
			{
				Commands.Run("type NicknameInput Bobby");
				Commands.Run("click OK");
				Engine.RunFrames(2);
			}
		}

		// Another run of the program on the same GAME_DATA, once the name is saved (on a worker
		// thread): the volumes start again at 1.
		void Restart()
		{
			var saves = Path.Combine(dataPath, "saves");
			// SpinUntil polls for up to 5000 ms, stepping one frame per poll, until a save file
			// holds the quoted name; resetting before the worker thread writes it would leave the
			// next run with no saved name.
			Assert.True(SpinWait.SpinUntil(() => { Engine.RunFrames(1); return Directory.GetFiles(saves).Any(f => File.ReadAllText(f).Contains("\"Bobby\"")); }, 5000));
			Engine.Reset();
			// The static volumes outlive Engine.Reset, so they go back to 1 by hand; after that,
			// any other value can only come from the reloaded preferences.
			SoundManager.globalSoundsVolume = 1;
			SoundManager.globalMusicVolume = 1;
			PlayerPrefs.ReloadFromDisk();
			Scenes.Register();
			SceneManager.LoadScene(0);
		}

		static AudioSource Music(string clip)
		{
			// Single throws unless exactly one source plays that clip, so each call also checks
			// that the music is not doubled.
			return Object.FindObjectsOfType<AudioSource>().Single(a => a.clip.name == clip);
		}

		[Fact]
		public void TheSlidersSetTheVolumesAndKeepThemAfterARestart()
		{
			ToMenu();
			Assert.Null(Commands.Run("click Settings"));
			// First run: nothing stored, both volumes are 1.
			var screen = Commands.Screen();
			Assert.Contains("SoundSlider slider=1.00", screen);
			Assert.Contains("MusicSlider slider=1.00", screen);
			Assert.Equal(1, SoundManager.globalSoundsVolume);
			Assert.Equal(1, Music("MenuMusic").volume);

			// The test treats a null result from a command as success.
			Assert.Null(Commands.Run("type SoundSlider 0.3"));
			Assert.Null(Commands.Run("type MusicSlider 0.55"));
			Assert.Equal(0.3f, SoundManager.globalSoundsVolume);
			Assert.Equal(0.55f, SoundManager.globalMusicVolume);
			// The playing menu music follows the slider at once, not only at the next scene.
			Assert.Equal(0.55f, Music("MenuMusic").volume);
			Assert.Null(Commands.Run("click CloseSettings"));
			Assert.DoesNotContain("SettingsPanel", Commands.Screen());

			Restart();
			ToMenu(firstRun: false);
			// Applied as the menu loads, before the settings are opened.
			Assert.Equal(0.3f, SoundManager.globalSoundsVolume);
			Assert.Equal(0.55f, Music("MenuMusic").volume);
			Assert.Null(Commands.Run("click Settings"));
			screen = Commands.Screen();
			// The screen shows slider values to two decimals, so the stored 0.3 reads as 0.30.
			Assert.Contains("SoundSlider slider=0.30", screen);
			Assert.Contains("MusicSlider slider=0.55", screen);
		}

		[Fact]
		public void TheGameMusicReplacesTheMenuMusicAtTheChosenVolume()
		{
			ToMenu();
			Commands.Run("click Settings");
			Commands.Run("type MusicSlider 0.4");
			Commands.Run("click CloseSettings");
			Commands.Run("click FreePlay");
			Engine.RunFrames(5);
			Assert.Equal("game", SceneManager.GetActiveScene().name);
			Assert.Equal(0.4f, Music("GameMusic").volume);
			// The menu music's source must be gone, not just stopped.
			Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "MenuMusic");
			Assert.True(Music("GameMusic").isPlaying);

			Commands.Run("click Next");
			Commands.Run("click Next");
			Commands.Run("click Pause");
			Commands.Run("click MainMenu");
			Engine.RunFrames(5);
			Assert.Equal(0.4f, Music("MenuMusic").volume);
			Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "GameMusic");
		}

		[Fact]
		public void AnAttacksSoundPlaysAtTheSoundsVolumeAndTheMusicAtItsOwn()
		{
			ToMenu();
			Commands.Run("click Settings");
			Commands.Run("type SoundSlider 0.3");
			Commands.Run("type MusicSlider 0.55");
			Commands.Run("click CloseSettings");
			Commands.Run("click FreePlay");
			Engine.RunFrames(5);
			Commands.Run("click Next");
			Commands.Run("click Next");
			Assert.Null(Commands.Run("click Attack"));
			Engine.RunFrames(1);
			var screen = Commands.Screen();
			// Both volumes are checked in the same frame: the attack sound at 0.30 and the music
			// at 0.55 do not affect each other.
			Assert.Contains("playing Attack volume 0.30", screen);
			Assert.Contains("playing GameMusic volume 0.55", screen);
			// A sound that doesn't loop is gone when its clip ends.
			Engine.RunFrames(60);
			Assert.DoesNotContain("playing Attack", Commands.Screen());
		}
	}
}
