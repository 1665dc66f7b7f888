/*
 * Sets an animal's size, abilities and look from an ordered list of ages, and advances through
 * that list. Grow steps the selected index forward, wrapping to the first age after the last. It
 * then calls Set(), which reads ages[selected] and applies it through Set(Age), spawns the growth
 * effect and raises Grew. Set(Age) switches abilities on and off by type name, using this ability
 * as the deactivator key, so it can release the keys set by the previous age. AbilityAwake must
 * run first, since Set(Age) uses the renderer arrays it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Рост", "Grow", PrefixAttribute.PrefixType.Show)]
public class AgeAbility : CustomizeAbillity
{
    public Action<AgeAbility> Grew;
    public Action<AgeAbility> AgeChanged;
    public List<Age> ages;
    public Age currentAge;

    private GameObject growUpParticles;

    private Renderer[] allRenderers;
    private List<Renderer> renderers;

    public override void AbilityAwake()
    {
        base.AbilityAwake();

        totalObjects = ages.Count;

        // Passing true also collects renderers on inactive children, so the fallback material pass
        // in Set(Age) reaches parts that are hidden at awake time.
        allRenderers = animal.GetComponentsInChildren<Renderer>(true);
        renderers = new List<Renderer>(allRenderers.Length);
    }

    public void Set(Age age)
    {
        // IndexOf gives -1 when the age is not in the list, and a later Grow steps on from that
        // value.
        selected = ages.IndexOf(age);
        animal.animalTransform.localScale = Vector3.one * age.Scale;

        List<Ability> deactivateAbilities = new List<Ability>();
        foreach (var abilityTypesToDeactivate in age.AbilitiesTypesToDeactivate)
        {
            var abilityType = Type.GetType(abilityTypesToDeactivate);
            var ability = animal.GetAbility(abilityType);
            if (ability != null)
            {
                deactivateAbilities.Add(ability);
            }
        }

        List<ActiveAbility> activeAbilities = new List<ActiveAbility>();
        foreach (var abilitiesTypesToActivate in age.AbilitiesTypesToActivate)
        {
            var abilityType = Type.GetType(abilitiesTypesToActivate);
            var ability = animal.GetAbility(abilityType) as ActiveAbility;
            if (ability != null)
            {
                activeAbilities.Add(ability);
            }
        }

        // Only abilities that the old age deactivated and the new one does not are released. For
        // example, if the old age deactivated A and B and the new age deactivates B and C, A loses
        // this deactivator here, and B and C get it in the loop below.
        if (currentAge != null)
        {
            List<Ability> prevDeactivateAbilities = new List<Ability>();
            foreach (var abilityTypesToDeactivate in currentAge.AbilitiesTypesToDeactivate)
            {
                var abilityType = Type.GetType(abilityTypesToDeactivate);
                var ability = animal.GetAbility(abilityType);
                if (ability != null)
                {
                    prevDeactivateAbilities.Add(ability);
                }
            }

            foreach (Ability ability in deactivateAbilities)
            {
                prevDeactivateAbilities.Remove(ability);
            }

            foreach (var ability in prevDeactivateAbilities)
            {
                ability.RemoveDeactivator(this);
            }
        }

        foreach (Ability ability in deactivateAbilities)
        {
            ability.AddDeactivator(this);
        }


        List<CustomizeAbillity> customisationAbilities = GetAbilities<CustomizeAbillity>();

        // An age with its own material holds every other customization ability deactivated, so
        // they cannot repaint the model over it.
        if (age.UniqueMaterial != null)
        {
            foreach (CustomizeAbillity customisationAbility in customisationAbilities)
            {
                if (customisationAbility != this)
                {
                    customisationAbility.AddDeactivator(this);
                }
            }

            List<CustomizeMaterialAbility> materialAbilities = GetAbilities<CustomizeMaterialAbility>();
            int materialCount = 0;
            if (materialAbilities.Count > 0)
            {
                foreach (var materialAbility in materialAbilities)
                {
                    materialCount += materialAbility.renderers.Length;
                    foreach (Renderer rend in materialAbility.renderers)
                    {
                        rend.sharedMaterial = age.UniqueMaterial;
                    }
                }
            }
            // Without material abilities, or when they hold no renderers, the material goes on
            // every mesh and skinned mesh renderer found at awake. Other renderer kinds, such as
            // particles, keep their materials.
            if (materialAbilities.Count == 0 || materialCount == 0)
            {
                renderers.Clear();
                for (int i = 0; i < allRenderers.Length; i++)
                {
                    if (allRenderers[i] is MeshRenderer || allRenderers[i] is SkinnedMeshRenderer)
                    {
                        renderers.Add(allRenderers[i]);
                    }
                }
                foreach (var rend in renderers)
                {
                    rend.sharedMaterial = age.UniqueMaterial;
                }
            }
        }
        else
        {
            // Leaving a material age releases the other customization abilities, and SetCustom has
            // each one reapply its own look.
            foreach (CustomizeAbillity ability in customisationAbilities)
            {
                if (ability != this)
                {
                    ability.RemoveDeactivator(this);
                    ability.SetCustom();
                }
            }
        }
        // currentAge is updated before AgeChanged fires, so handlers read the new age, and the
        // next Set(Age) compares against it.
        currentAge = age;

        if (AgeChanged != null)
        {
            AgeChanged(this);
        }
    }

    protected override void Set()
    {
        var age = ages[selected];
        Set(age);

    }

    /// <summary>
    /// With three ages, a selected index of 2 becomes 3, which reaches totalObjects, so it wraps to
    /// 0.
    /// </summary>
    public void Grow()
    {
        selected++;

        if (selected >= totalObjects)
        {
            selected = 0;
        }

        Set();

        SpawnGrowParticles();

        if (Grew != null)
        {
            Grew(this);
        }
    }

    public void SpawnGrowParticles()
    {
        // A new effect is created only when no earlier one is alive (Unity's == null also treats a
        // destroyed object as null). It is parented to the animal, so it follows the animal while
        // it plays.
        if (growUpParticles == null && GamePrefabs.Prefabs.childGrowUpParticles != null) growUpParticles = Instantiate(GamePrefabs.Prefabs.childGrowUpParticles, animal.animalTransform.position, GamePrefabs.Prefabs.childGrowUpParticles.transform.rotation, animal.animalTransform);

    }

    /// <summary>
    /// The one multiplier is applied to attack damage, to the speed of every move ability that is
    /// already initialized, and to maximum health. Attack and health have their field overwritten,
    /// while move abilities receive a multiplier keyed by this ability.
    /// </summary>
    protected void ApplyStatsMultiplier(float multiplier)
    {
        AttackAbility attack = GetAbility<AttackAbility>();
        if (attack != null)
        {
            attack.damageMultiplier = multiplier;
        }

        foreach (BaseMoveAbility moveAbility in GetAbilities<BaseMoveAbility>())
        {
            if (moveAbility.initialized)
            {
                moveAbility.AddMultiplier(this, multiplier);
            }
        }

        Health health = GetAbility<Health>();
        if (health != null)
        {
            health.maxValueMultiplier = multiplier;
        }
    }
}
