// Missions: after exploring the area, each mission asks to eat two pieces of food, eat meat, bring
// food home, kill a rabbit and raise a family; the last one done pays its money and XP, and then
// tasks are drawn from the available ones the player's level allows. The HUD's Task button opens
// the full task panel (pausing the game) with the task and its progress; the mini panel (progress
// bar, and a time bar hidden while no time runs) shows with the alternative interface only.
using System.Collections.Generic;
using Animals.Missions;
using Animals.Missions.Tasks;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Missions(GameScene s)
		{
			T NewTask<T>(string description, int needed = 1, int minLevel = 0, System.Action<T> set = null) where T : Task
			{
				var task = ScriptableObject.CreateInstance<T>();
				task.name = description;
				Set(task, "description", description);
				task.neededProgress = needed;
				task.minLevel = minLevel;
				task.baseMoney = 20;
				task.baseExpa = 7;
				set?.Invoke(task);
				return task;
			}
			foreach (var mission in s.missions.GetComponentsInChildren<Mission>(true))
			{
				mission.presetTasks.AddRange(new Task[]
				{
					NewTask<EatFood>("Eat some food", 2),
					NewTask<EatFoodWithType>("Eat meat", set: t => t.foodType = EatFoodWithType.FoodType.Meat),
					NewTask<CollectFood>("Bring food home"),
					NewTask<KillAnimalByName>("Kill a rabbit", set: t => t.nameMask = "rabbit"),
					NewTask<CreateFamily>("Raise a family"),
				});
				mission.availableTasks = new List<Task>
				{
					NewTask<EatFoodWithType>("Eat plants", 3, set: t => t.foodType = EatFoodWithType.FoodType.PlantFood),
					NewTask<CollectFoodOfType>("Bring meat home", set: t => t.foodType = CollectFoodOfType.FoodType.Meat),
					NewTask<KillAnimalByName>("Kill a wolf", 1, 2, t => t.nameMask = "wolf"),
				};
			}

			// The small panel (progress and time bars) and the full one with the task's texts.
			StaticStatBar Bar(string name, Transform parent)
			{
				var go = Panel(name, parent);
				var fill = Image("Fill", go.transform, true);
				return Add<StaticStatBar>(go, b => b.bar = fill);
			}
			var controller = Add<TaskInterfaceController>(Root("TaskInterfaceController"));
			var mini = Panel("TaskMiniPanel", s.hud);
			controller.MiniPanel = mini;
			controller.ProgressTaskBar = Bar("TaskProgressBar", mini.transform);
			controller.TimeTaskBar = Bar("TaskTimeBar", mini.transform);
			Button("OpenTask", mini.transform, controller.OpenTaskPanel);
			var full = Panel("TaskPanel", s.canvas);
			controller.TaskPanel = full;
			controller.DescriptionTaskText = Text("TaskDescription", full.transform);
			controller.ProgressTaskText = Text("TaskProgress", full.transform);
			Button("CloseTask", full.transform, controller.CloseTaskPanel);
			Button("Task", s.hud, controller.OpenTaskPanel);
		}
	}
}
