/*
 * Ally charge bar that is reset to empty after base start; SpawnAlliesAbility reads it and empties
 * it on use.
 */
using UnityEngine;

[Prefix("Бар союзников", "Для AngryAnimals")]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class SpawnAllies : StatAbility
{
    public override void AbilityStart()
    {
        base.AbilityStart();
        Value = 0;
    }
}
