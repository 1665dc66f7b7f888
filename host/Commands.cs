// The host's commands: what a player's touches and eyes would do with the running game.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
	public static class Commands
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static string Run(string line)
		{
			var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return null;
			switch (parts[0])
			{
				case "frames":
					Engine.RunFrames(int.Parse(parts[1], Inv));
					return null;
				case "click":
					return Click(parts[1], parts.Length > 2 ? int.Parse(parts[2], Inv) : 1);
				case "axis":
					var value = float.Parse(parts[2], Inv);
					CrossPlatformInputManager.SetAxis(parts[1], value);
					Input.SetAxis(parts[1], value);
					Input.SetButton(parts[1], value != 0);
					return null;
				case "type":
					return Type(parts[1], parts.Length > 2 ? parts[2] : "");
				case "pointer":
					var rest = parts[2].Split(' ');
					var phase = rest[1] == "down" ? TouchPhase.Began : rest[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
					var at = new Vector3(float.Parse(parts[1], Inv), float.Parse(rest[0], Inv));
					// `pointer X Y PHASE 2`: a second finger beside the first, as for a pinch.
					if (rest.Length > 2 && rest[2] == "2") { Input.SetSecondTouch(at, phase); return null; }
					Input.SetPointer(at, phase);
					Pointer.Send(Input.mousePosition, phase);
					return null;
				case "network":
					Connectivity.Network.Connected = parts[1] == "on";
					return null;
				case "screen":
					return Screen();
				default:
					return "unknown command: " + parts[0];
			}
		}

		static GameObject FindActive(string name)
		{
			return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		}

		// `click NAME N` presses the N-th of the buttons named NAME (copies of one prefab share a name).
		static string Click(string name, int nth = 1)
		{
			var button = Engine.Objects.Where(o => o.activeInHierarchy && o.name == name)
				.Select(o => o.GetComponent<Button>()).Where(b => b != null && b.enabled).Skip(nth - 1).FirstOrDefault();
			if (button == null) return "no active button " + name;
			if (!Pressable(button)) return "button " + name + " can't be pressed";
			// As Unity's event system, an exception in a listener is logged and the game goes on.
			try { button.onClick.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static string Type(string name, string text)
		{
			// A slider named NAME is moved to the value TEXT.
			var slider = FindActive(name)?.GetComponent<Slider>();
			if (slider != null) { slider.value = float.Parse(text, Inv); return null; }
			var field = FindActive(name)?.GetComponent<InputField>();
			if (field == null) return "no active input field " + name;
			field.text = text;
			return null;
		}

		// Interactable and not under an overlay: a later sibling of it or of a parent that fills
		// their parent with a graphic takes the touch.
		static bool Pressable(Button button)
		{
			if (!button.IsInteractable()) return false;
			for (var t = button.transform; t.parent != null; t = t.parent)
				for (int i = t.GetSiblingIndex() + 1; i < t.parent.childCount; i++)
				{
					var over = t.parent.GetChild(i);
					var graphic = over.GetComponent<Graphic>();
					if (over.gameObject.activeInHierarchy && graphic != null && graphic.enabled && graphic.raycastTarget
						&& over is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one)
						return false;
				}
			return true;
		}

		public static string Screen()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
			sb.AppendLine("world:");
			World.Print(sb);
			sb.AppendLine("interface:");
			foreach (var canvas in Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Canvas>() != null && o.transform.parent == null))
				PrintUi(sb, canvas.transform, 1);
			return sb.ToString().TrimEnd();
		}

		static void PrintUi(StringBuilder sb, Transform t, int depth)
		{
			if (!t.gameObject.activeInHierarchy) return;
			var items = new StringBuilder();
			var text = t.GetComponent<Text>();
			if (text != null && text.enabled) items.Append(" text=\"" + text.text + "\"");
			var image = t.GetComponent<Image>();
			if (image != null && image.enabled && image.type == Image.Type.Filled) items.Append(" fill=" + image.fillAmount.ToString("0.00", Inv));
			var slider = t.GetComponent<Slider>();
			if (slider != null) items.Append(" slider=" + slider.value.ToString("0.00", Inv));
			var input = t.GetComponent<InputField>();
			if (input != null) items.Append(" input=\"" + input.text + "\"");
			var button = t.GetComponent<Button>();
			if (button != null) items.Append(Pressable(button) ? " [button]" : " [button, not pressable]");
			if (items.Length > 0 || t.childCount > 0)
				sb.AppendLine(new string(' ', depth * 2) + t.name + items);
			for (int i = 0; i < t.childCount; i++)
				PrintUi(sb, t.GetChild(i), depth + 1);
		}
	}
}
