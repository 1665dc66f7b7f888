/*
 * Keeps one move ability unblocked by adding this ability as a deactivator to the others. It also
 * tries to match the move type of the animal being chased. For a non-player animal, a move blocked
 * by another deactivator is kept in targetMove. Act retries that switch every tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[TargetRefresh(preferredRefresh = PassiveAbility.RefreshType.TimedDelay, refreshType = RefreshMask.All, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 0.5f),
Prefix("Смена типа передвижения", "Change move type. Необходима для переключения между несколькими способами передвижения. Лучше выключить, если включен только один способ.", PrefixAttribute.PrefixType.Show)]
public class ChangeMoveTypeAbility : PassiveAbility
{
	PathFindAbility pathFind;
	public Action<BaseMoveAbility> MoveTypeChanged;

	Transform prevTarget;
	internal Animal targetAnimal;
	internal BaseMoveAbility targetMove;
	internal BaseMoveAbility currentMove;

	List<BaseMoveAbility> moves;

	public override void AbilityAwake()
	{
		base.AbilityStart();
		pathFind = GetAbility<PathFindAbility>();
		moves = GetAbilities<BaseMoveAbility>();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		// Starts with the first move unblocked and the others blocked.
		ChangeMoveType(moves[0]);
	}

	public override void Act()
	{
		base.Act();
		if (targetMove != null)
		{
			ChangeMoveType(targetMove);
		}

		if (prevTarget != pathFind.target)
		{
			prevTarget = pathFind.target;

			if (prevTarget != null)
			{
				targetAnimal = pathFind.target.GetComponent<Animal>();
			}
		}

		if (targetAnimal != null)
		{
			var otherMoves = targetAnimal.GetAbilities<BaseMoveAbility>();
			if (otherMoves != null)
			{
				// Only the target's active moves count; the first one whose type this animal also
				// has wins, and unmatched ones are dropped one at a time.
				otherMoves.RemoveAll(o => !o.active);
				while (otherMoves.Count > 0 && moves.Count > 0)
				{
					var move = moves.Find(o => o.GetType() == otherMoves[0].GetType());
					if (move != null)
					{
						ChangeMoveType(move);
						break;
					}
					else otherMoves.RemoveAt(0);
				}
			}
		}
	}

	public void ChangeMoveType(BaseMoveAbility move)
	{
		// Any deactivator other than this one defers the switch for non-player animals.
		if (!playerAbility && move.deactivators.Exists(o => o != this))
		{
			targetMove = move;
		}
		else
		{
			targetMove = null;
			foreach (var item in moves)
			{
				if (item != move)
				{
					item.AddDeactivator(this);
				}
			}
			move.RemoveDeactivator(this);
		}
		// currentMove changes and the event fires even when the switch was deferred.
		currentMove = move;
		if (MoveTypeChanged != null)
			MoveTypeChanged(move);
	}
}
