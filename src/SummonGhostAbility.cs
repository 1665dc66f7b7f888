/*
 * Keeps a ghost ally alive only while the player's age equals childPlayerAge. The check runs at
 * start and on every AgeChanged: entering that age spawns a ghost if none exists and activates it,
 * any other age removes the ghost from the allies and destroys it. Ghosts are drawn from the ally
 * prefabs that carry an AgeAbility and are set to allyGhostAge.
 */
using UnityEngine;
using System.Linq;

[RequiredAbility(typeof(AgeAbility))]
[Prefix("Призывание союзника-призрака", "Summon ghost. Для возраста 'ребенок'")]
public class SummonGhostAbility : Ability
{
    public Age allyGhostAge;

    private AllyAbility ghost;

    private AgeAbility playerAge;
    public Age childPlayerAge;

    public override void AbilityStart()
    {
        base.AbilityStart();

        playerAge = GetAbility<AgeAbility>();
        if (playerAge)
        {
            playerAge.AgeChanged += ChangePlayerAge;
            ChangePlayerAge(playerAge);
        }
    }

    private void ChangePlayerAge(AgeAbility age)
    {
        if (playerAge.currentAge == childPlayerAge)
        {
            if (ghost == null)
            {
                SpawnGhost();
            }

            if (ghost != null)
                ghost.gameObject.SetActive(true);
        }else if (ghost != null)
        {
            ghost.DeleteAlly(Animal.Side.Ally);
            Destroy(ghost.animal.gameObject);
            ghost = null;
        }
    }

    private void SpawnGhost()
    {
        // Only allies with an AgeAbility somewhere in their children qualify, since the ghost's
        // age is set after spawning.
        Bot prefab = GamePrefabs.Prefabs.allies.Where(o => o.GetComponentInChildren<AgeAbility>() != null).ToArray().RandomItem();

        if (prefab != null)
        {
            // The ghost appears at a randomized XZ offset from the animal.
            var ghostBot = Instantiate(prefab, animal.animalTransform.position.RandomizeXZ(5f, 8f), Quaternion.identity);

            ghost = ghostBot.GetAbility<AllyAbility>();

            ghost.SetAlly(animal);

            AgeAbility age = ghostBot.GetAbility<AgeAbility>();

            age.Set(allyGhostAge);
        }
        else
        {
            Debug.LogError("Не найден союзник с поддержкой возраста!");
        }
    }
}
