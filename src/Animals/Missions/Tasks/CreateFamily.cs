/*
 * Adds one progress step each time the player's ParentAbility reports grown children, however many
 * children are in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Create family")]
	public class CreateFamily : Task, IActivatable
	{
		public void Activate()
		{
			// Player.Instance and its ParentAbility must exist at activation.
			Player.Instance.GetAbility<ParentAbility>().ChildsGrown += OnChildsGrown;
		}

		private void OnChildsGrown(ParentAbility arg1, List<ChildAbility> arg2)
		{
			AddProgress();
		}

		public void Deactivate()
		{
			if (Player.Instance.GetAbility<ParentAbility>().ChildsGrown != null)
			{
				Player.Instance.GetAbility<ParentAbility>().ChildsGrown -= OnChildsGrown;
			}
		}
	}
}
