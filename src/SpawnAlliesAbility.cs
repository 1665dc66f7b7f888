/*
 * Ally-spawning action: when the ally bar is full and the pack has room, Act empties the bar and
 * places an AlliesSpawner at the animal. While the owning animal stays inside its own spawner,
 * progress builds up and, on reaching 1, spawns allies whose health and attack are set from the
 * ally upgrade abilities. Leaving the spawner resets its progress, so the stay must be continuous.
 */
using UnityEngine;

[Prefix("Спаун союзников", "Только для AngryAnimals")]
[RequiredAbility(typeof(AllyAttackAbility), typeof(AllyHealthAbility), typeof(SizeOfPackAbility), typeof(SpawnAllies))]
public class SpawnAlliesAbility : ActiveAbility
{
    public AlliesSpawner spawnerPrefab;

    public Bot allyPrefab;

    private SpawnAllies spawnStat;

    private AllyAttackAbility allyAttackAbility;
    private AllyHealthAbility allyHealthAbility;
    private SizeOfPackAbility sizeOfPackAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();

        spawnStat = this.GetAbility<SpawnAllies>();

        animal.collisionCheckers.Add(this);

        allyAttackAbility = this.GetAbility<AllyAttackAbility>();
        allyHealthAbility = this.GetAbility<AllyHealthAbility>();
        sizeOfPackAbility = this.GetAbility<SizeOfPackAbility>();
    }

    protected override void OnActiveAbilityUpdate()
    {
        base.OnActiveAbilityUpdate();

        // Available only when the ally bar is full and fewer than MaxAllies are spawned.
        if (spawnStat.Value == spawnStat.maxValue && sizeOfPackAbility.spawned < sizeOfPackAbility.MaxAllies)
        {

            AddActivator(this);
        }
        else
        {
            RemoveActivator(this);
        }
    }

    public override void Act()
    {
        base.Act();

        spawnStat.Value = 0;

        AlliesSpawner spawner = Instantiate(spawnerPrefab, animal.animalTransform.position, animal.animalTransform.rotation);

        // Each spawner yields exactly one ally.
        spawner.spawnCount = 1;

        // Marks the spawner as this animal's, so other animals standing in it make no progress.
        spawner.parentAnimal = animal;

        UIController.Instance.ResetProgressBar(buttonSprite, 0f);
    }

    public override void AnimalOnTriggerStay(Collider col)
    {
        AlliesSpawner spawner = col.GetComponent<AlliesSpawner>();
        // The pack limit is checked here as well, so a spawner stops progressing once the pack
        // fills up.
        if (spawner != null && spawner.parentAnimal == animal && sizeOfPackAbility.spawned < sizeOfPackAbility.MaxAllies)
        {
            // Progress grows by 0.1 per second, so about ten seconds of standing in the spawner
            // produce an ally.
            spawner.currentProgress += Time.deltaTime * 0.1f;

            UIController.Instance.ShowProgress(buttonSprite, spawner.currentProgress, 3f, false);

            if (spawner.currentProgress >= 1f)
            {
                spawner.currentProgress = 0f;

                for (int i = 0; i < spawner.spawnCount; i++)
                {
                    Bot bot = Instantiate(allyPrefab, spawner.transform.position, Quaternion.identity);
                    AllyAbility ally = bot.GetAbility<AllyAbility>();
                    ally.SetAlly(animal);

                    sizeOfPackAbility.spawned++;

                    // Ally stats scale with the upgrade level: e.g. baseHealth 100, perLevelBonus
                    // 20 and level 3 give a maximum health of 160.
                    ally.GetAbility<Health>().maxValue = allyHealthAbility.baseHealth + allyHealthAbility.perLevelBonus * allyHealthAbility.level;
                    ally.GetAbility<AttackAbility>().damage = allyAttackAbility.baseAttack + allyAttackAbility.perLevelBonus * allyAttackAbility.level;
                }

                // The spawner is used up once its allies are created.
                Destroy(spawner.gameObject);
            }
        }
    }

    public override void AnimalOnTriggerExit(Collider col)
    {
        AlliesSpawner spawner = col.GetComponent<AlliesSpawner>();
        if (spawner != null && spawner.parentAnimal == animal)
        {
            // Progress is lost on leaving, so the next visit starts from zero.
            spawner.currentProgress = 0f;

            UIController.Instance.ShowProgress(buttonSprite, spawner.currentProgress, 3f, false);
        }
    }
}
