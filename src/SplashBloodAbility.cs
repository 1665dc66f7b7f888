/*
 * Spawns a random blood particle at the animal each time its Health reports damage, and only when
 * blood is enabled in GamePrefabs. Without blood the ability deactivates itself and never looks up
 * Health, so the null checks in the activate and deactivate hooks skip subscribing.
 */
using UnityEngine;

[Prefix("Всплески крови")]
[RequiredAbility(typeof(Health))]
public class SplashBloodAbility : Ability
{
    Health health;

    public override void AbilityStart()
    {
        if (GamePrefabs.Prefabs.useBlood)
        {
            health = this.GetAbility<Health>();
            health.Damaged += OnDamage;
        }
        else
        {
            AddDeactivator(this);
        }

        base.AbilityStart();
    }

    /// <summary>
    /// Re-subscribes on activation so bleeding resumes after a deactivation.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();

        if (health != null)
        {
            health.Damaged += OnDamage;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        if (health != null)
        {
            health.Damaged -= OnDamage;
        }
    }

    public void OnDamage(Object source, Health health, string message)
    {
        GameObject particle = Instantiate(GamePrefabs.Prefabs.bloodParticles.RandomItem(), animal.animalTransform.position, animal.animalTransform.rotation);
        // Each particle object is destroyed five seconds after it spawns.
        Destroy(particle, 5);
    }
}
