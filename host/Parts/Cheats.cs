// Cheats: in a debug build with BuildConfig.cheats on, ten alternating taps on the hidden left and
// right corners turn the cheats on; the Cheats button then opens the panel (pausing the game) with
// the log viewer, free money, the wipe of prefs and saves, the task buttons and the resurrection;
// from the next scene load a tap on a stat bar fills that stat.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Cheats(GameScene s)
		{
			// The stat bars get the Button the cheats switch on.
			foreach (var bar in s.stats.GetComponentsInChildren<StatBar>(true))
				bar.gameObject.AddComponent<Button>().enabled = false;

			// The tap corners stay in the scene; the cheats object is kept across loads, so they
			// reach it through Cheats.Instance.
			Button("CheatsTapLeft", s.canvas, () => global::Cheats.Instance?.TapEnableCheats(true));
			Button("CheatsTapRight", s.canvas, () => global::Cheats.Instance?.TapEnableCheats(false));

			var root = Canvas("CheatsCanvas");
			var cheats = root.AddComponent<global::Cheats>();
			cheats.collectLogs = true;
			cheats.showErrors = cheats.showAssert = cheats.showWarnings = cheats.showLogs = cheats.showExceptions = true;
			cheats.enableCheatsPanelButton = Button("Cheats", root.transform, () => cheats.OpenPanel(true)).GetComponent<Image>();
			var panel = Panel("CheatsPanel", root.transform, false);
			cheats.cheatsPanel = panel;
			var logPanel = Panel("LogPanel", panel.transform);
			cheats.logText = Text("LogText", logPanel.transform);
			cheats.logPanels = new[] { logPanel };
			Button("AddMoney", panel.transform, () => cheats.AddMoney(1000));
			Button("ClearPrefs", panel.transform, cheats.ClearPlayerPrefs);
			Button("CompleteTask", panel.transform, cheats.CompleteTask);
			Button("ProgressTask", panel.transform, cheats.ProgressTask);
			Button("Totem", panel.transform, cheats.Totem);
			Button("CloseCheats", panel.transform, () => cheats.OpenPanel(false));
		}
	}
}
