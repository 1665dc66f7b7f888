/*
 * Heals over time: each Act adds regenSpeed × refreshTime to Health while Satiety is above 0.1, so
 * 0.5 with a 2 s refresh gives 1 per Act.
 */
using UnityEngine;

[Prefix("Регенерация", "Regeneration", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(Health))]
[TargetRefresh(refreshType = RefreshMask.UpdateOrTimer, refreshMax = 3, refreshMin = 0.01f, refreshTime = 2, preferredRefresh = PassiveAbility.RefreshType.TimedDelay)]
public class RegenerationAbility : PassiveAbility
{
    public float[] perLevelRegenerationSpeed;
    public float regenSpeed = 0.5f;
    private Health health;
    private Satiety satiety;
    public override void AbilityStart()
    {
        base.AbilityStart();
        health = this.GetAbility<Health>();
        satiety = this.GetAbility<Satiety>();
    }
    public override void Act()
    {
        base.Act();
        if (satiety.Value > 0.1f)
        {
            health.Value += regenSpeed * refreshTime;
        }
    }
    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // Indexed by level directly, so the array needs level + 1 entries.
        regenSpeed = perLevelRegenerationSpeed[level];
    }
}
