// Settings and sound: the menu's settings panel with the sound and music sliders, the music the
// game manager's settings name for the menu and the game, and the sounds of the abilities (named
// after them), of moving (Step) and of bodies (Hurt, Death), as blank clips of a second.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static AudioClip Music(string name)
		{
			return AudioClip.Create(name, 44100 * 120, 2, 44100, false);
		}

		static partial void SettingsMenu(MenuScene m)
		{
			m.gameManager.settings.inMenuMusic = Music("MenuMusic");
			var panel = Panel("SettingsPanel", m.canvas, false);
			// On an active object, so the stored volumes are applied as the menu loads.
			Add<SettingsManager>(Root("SettingsManager"), settings =>
			{
				settings.soundSlider = Panel("SoundSlider", panel.transform).AddComponent<Slider>();
				settings.musicSlider = Panel("MusicSlider", panel.transform).AddComponent<Slider>();
				settings.licensesText = Text("Licenses", panel.transform);
			});
			Button("CloseSettings", panel.transform, () => panel.SetActive(false));
			Button("Settings", m.canvas.Find("SelectModePanel"), () => panel.SetActive(true));
		}

		static partial void Settings(GameScene s)
		{
			s.gameManager.settings.inGameMusic = Music("GameMusic");
			static AudioClip Sound(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
			foreach (var ability in Object.FindObjectsOfType<ActiveAbility>(true))
				ability.actionSounds = new List<AudioClip> { Sound(ability.GetType().Name.Replace("Ability", "")) };
			foreach (var move in Object.FindObjectsOfType<BaseMoveAbility>(true))
				move.moveSound = Sound("Step");
			foreach (var health in Object.FindObjectsOfType<Health>(true))
			{
				health.attackedSound = Sound("Hurt");
				health.deathSound = Sound("Death");
			}
		}
	}
}
