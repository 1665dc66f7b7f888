/*
 * Four level-driven flight stats; on UpdateLevel each copies perLevelStats[level] into its current
 * value, so the array needs an entry for every reachable level, and the field initializers hold
 * only until the first update.
 */
using UnityEngine;


[Prefix("Скорость полета")]
public class FlightSpeedAbility : Ability
{
    public float[] perLevelStats;
    public float currentSpeed = 0.2f;

    public override void UpdateLevel()
    {
        // Speed and maneuverability set their value before base.UpdateLevel runs.
        currentSpeed = perLevelStats[level];

        base.UpdateLevel();
    }
}

[Prefix("Маневренность полета")]
public class FlightVectorAbility : Ability
{
    public float[] perLevelStats;
    public float currentVector = 45;

    public override void UpdateLevel()
    {
        currentVector = perLevelStats[level];

        base.UpdateLevel();
    }
}

[Prefix("Дистанция затяжного прыжка")]
public class FlightDistanceAbility : Ability
{
    public float[] perLevelStats;
    public float currentDistance = 0.25f;

    public override void UpdateLevel()
    {
        currentDistance = perLevelStats[level];
    }
}

[Prefix("Усталось прыжка", "Работает только с затяжным прыжком")]
public class FatigueAbility : Ability
{
    public float[] perLevelStats;
    public float currentFatigue = 100;

    public override void UpdateLevel()
    {
        currentFatigue = perLevelStats[level];
    }
}
