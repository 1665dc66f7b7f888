/*
 * Passive stat whose value is clamped between 0 and maxValue. Act adds the regeneration rate for
 * each tick, and every change is reported through ValueChanged. For the player, the change is also
 * shown on statBar. UpdateLevel recomputes maxValue from the base value, the per-level bonus and
 * the multiplier. Cloud data overwrites those tuning numbers.
 */
using System;
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.All, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f, preferredRefresh = PassiveAbility.RefreshType.Update)]
public abstract class StatAbility : PassiveAbility
{
	public Action<StatAbility, float> ValueChanged;
	
	[Header("Stat")]
	public StatBar statBar;
	public float baseStats = 100;
	public float maxValue = 100;
	public float maxValueMultiplier = 1;
	public float perLevelBonus;
	public float baseRegeneration;
	public float perLevelRegenerationBonus;

	[SerializeField]
	private float value;
	
	public float Regeneration => baseRegeneration + perLevelRegenerationBonus * level;

	public float Value
	{
		get => value;
		set
		{
			// Writes made while inactive are dropped, with no clamp and no event.
			if (!active)
			{
				return;
			}

			float offset = this.value;
			this.value = Mathf.Clamp(value, 0, maxValue);
			if (playerAbility)
			{
				statBar.fillAmount = this.value / maxValue;
			}

			// Old value minus new, so a loss is positive: 80 to 70 reports 10.
			offset -= this.value;
			ValueChanged?.Invoke(this, offset);
		}
	}

	public override void AbilityAwake()
	{
		// Set on the field directly, since the setter ignores writes before the ability is active.
		value = maxValue;
		base.AbilityAwake();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		Value = maxValue;
	}

	public override void Act()
	{
		base.Act();
		Value += Regeneration * refreshTime;
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		if (playerAbility && statBar != null)
		{
			statBar.FillRaw(1);
		}
	}

	public override void UpdateLevel()
	{
		base.UpdateLevel();
		maxValue = (baseStats + perLevelBonus * level) * maxValueMultiplier;
	}

	public virtual void UpdateToMaxValue()
	{
		Value = maxValue;
	}

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		baseStats = data.baseLevel;
		perLevelBonus = data.perLevelBonus;
		baseRegeneration = data.regeneration;
		perLevelRegenerationBonus = data.perLevelRegenerationBonus;
	}
}
