// The world part of the host's `screen`: each active animal's name, position, health, skin and age,
// and the rest of the world down to the sounds that play.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
	static class World
	{
		public static void Print(StringBuilder sb)
		{
			var inv = CultureInfo.InvariantCulture;
			foreach (var animal in Object.FindObjectsOfType<Animal>())
			{
				var p = animal.animalTransform != null ? animal.animalTransform.position : animal.transform.position;
				var health = animal.GetAbility<Health>();
				sb.Append("  ").Append(animal.name).Append(" at (").Append(p.x.ToString("0.0", inv)).Append(", ")
					.Append(p.y.ToString("0.0", inv)).Append(", ").Append(p.z.ToString("0.0", inv)).Append(")");
				if (health != null)
					sb.Append(" health ").Append(health.Value.ToString("0", inv)).Append("/").Append(health.maxValue.ToString("0", inv));
				var skin = animal.GetAbility<CustomizeMaterialAbility>();
				if (skin != null && skin.renderers != null && skin.renderers.Length > 0 && skin.renderers[0].sharedMaterial != null)
					sb.Append(" skin ").Append(skin.renderers[0].sharedMaterial.name);
				var age = animal.GetAbility<AgeAbility>();
				if (age != null && age.currentAge != null)
					sb.Append(" age ").Append(age.currentAge.name).Append(" size ").Append(animal.animalTransform.localScale.x.ToString("0.00", inv));
				// A remote player's nickname shown over it.
				var nick = animal.GetComponentInChildren<Canvas>()?.GetComponentInChildren<UnityEngine.UI.Text>();
				if (nick != null)
					sb.Append(" name \"").Append(nick.text).Append("\"");
				// A bot led by tactics: the one it follows now, and how fed it is.
				var tactic = animal.GetAbilities<Animals.Abilities.AI.TacticsAbility>().Find(t => t.active);
				if (tactic != null)
					sb.Append(" tactic ").Append(tactic.GetType().Name.Replace("TacticsAbility", "")).Append(" satiety ").Append(animal.GetAbility<Satiety>()?.Value.ToString("0", inv));
				// An ally, and whether it is in the player's group.
				var ally = animal.GetAbility<AllyAbility>();
				if (ally != null && ally.isAlly)
					sb.Append(Player.Instance?.GetAbility<GetAllysAbility>()?.allies?.Contains(ally) == true ? " ally in pack" : " ally");
				sb.AppendLine();
			}
			// Where the view is: the main camera's position and heading.
			var camera = Camera.main;
			if (camera != null)
				sb.AppendLine("  camera at " + camera.transform.position + " facing " + camera.transform.eulerAngles.y.ToString("0", inv));
			// Things that can be broken, and whether they are.
			foreach (var thing in Object.FindObjectsOfType<Breakeable>())
				if (thing.GetComponent<Animal>() == null)
					sb.Append("  ").Append(thing.name).AppendLine(thing.health > 0 ? " whole" : " broken");
			// Food lying about, and how much of it is eaten.
			foreach (var food in Object.FindObjectsOfType<Food>())
				if (food.GetComponent<Animal>() == null)
					sb.Append("  ").Append(food.name).Append(" food eaten ").Append(food.progress.ToString("0.00", inv)).Append(" at ").AppendLine(food.transform.position.ToString());
			// Each home, and how much food was brought to it.
			foreach (var home in Object.FindObjectsOfType<Home>())
				sb.Append("  ").Append(home.name).Append(" with ").Append(home.foodList.Count).AppendLine(" food brought");
			// The open map: where its camera looks, how far it sees, and the legend's marks on it.
			var map = MapController.Instance;
			if (map != null && map.isActiveAndEnabled)
			{
				var c = map.mapCamera;
				sb.Append("  map view at (").Append(c.transform.position.x.ToString("0.0", inv)).Append(", ").Append(c.transform.position.z.ToString("0.0", inv))
					.Append(") size ").AppendLine(c.orthographicSize.ToString("0.0", inv));
				var marks = MapLegendController.Instance == null ? null : (System.Collections.Generic.List<MapLegendController.MapObject>)typeof(MapLegendController)
					.GetField("mapObjectsList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MapLegendController.Instance);
				if (marks != null)
					foreach (var m in marks)
						if (m.mapMark != null)
							sb.Append("  map mark ").Append(m.objectType).Append(" at (").Append(m.mapMark.position.x.ToString("0.0", inv)).Append(", ")
								.Append(m.mapMark.position.z.ToString("0.0", inv)).AppendLine(")");
			}
			// Spawn groups, and how many of their items are out.
			if (GamePrefabs.Instance != null)
				foreach (var group in GamePrefabs.Instance.items)
					if (group.spawned != null)
						sb.Append("  spawn group ").Append(group.name).Append(": ").Append(group.spawned.FindAll(i => i.go != null).Count).AppendLine(" out");
			// World pieces streamed in around the player (LocationManager's container).
			var location = GameObject.Find("Location");
			if (location != null)
				for (int i = 0; i < location.transform.childCount; i++)
					sb.Append("  piece ").Append(location.transform.GetChild(i).name).Append(" at ").AppendLine(location.transform.GetChild(i).position.ToString());
			// What is heard: each playing clip and its volume.
			foreach (var source in Object.FindObjectsOfType<AudioSource>())
				if (source.isPlaying)
					sb.Append("  playing ").Append(source.clip.name).Append(" volume ").AppendLine(source.volume.ToString("0.00", inv));
		}
	}
}
