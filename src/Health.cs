/*
 * Health stat that takes damage, reports it through the Damaged and Death events, and turns the
 * animal into a corpse when Value falls to zero or below. ApplyDamage is the single entry for
 * damage; it calls Die, which switches animators, deactivates every ability, reshapes colliders
 * and rigidbody, and ends the game for the player or schedules removal for anyone else. Resurrect
 * undoes the animator and deactivator part and refills Value.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "death")]
[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "die")]
[UsesAnimation("death", "", UsesAnimationAttribute.MoveType.All)]
[Prefix("Здоровье")]
public class Health : StatAbility
{
    [Header("Health")]
    public AudioClip attackedSound;

    public AudioClip deathSound;

    public float lastDamage;

    public bool triggerColliderOnDeath = true;

    GetAllysAbility getAllysAbility;

    public event Action<Health, string> Death;
    public event Action<Object, Health, string> Damaged;

    public override void AbilityStart()
    {
        base.AbilityStart();

        getAllysAbility = this.GetAbility<GetAllysAbility>();
    }

    public void Resurrect()
    {
        foreach (var animator in animal.animators)
        {
            animator.SetBool("dead", false);
            animator.SetTrigger("die");
        }

        foreach (var ability in animal.abilities)
        {
            // Removes the deactivator that Die added under this same key, so abilities held off by
            // other sources stay off.
            ability.RemoveDeactivator(this);
        }

        Value = maxValue;
    }

    public bool ApplyDamage(Object source, string message, float damage, bool isAttack = false, bool playSound = true)
    {
        // A stat already at exactly zero is treated as dead, so further hits neither re-raise
        // events nor call Die a second time.
        if (this.Value == 0)
        {
            return false;
        }

        Value -= damage;

        // Damaged fires before the death check, so listeners see every hit, including the killing
        // one, with Value already reduced.
        if (Damaged != null)
        {
            Damaged(source, this, message);
        }

        lastDamage = Time.realtimeSinceStartup;
        // Returns true only on the call whose damage brings Value to zero or below, which callers
        // use to detect a kill.
        if (Value <= 0)
        {
            Die(message);

            return true;
        }
        else if (playSound)
        {
            if (isAttack && attackedSound != null)
            {
                SoundManager.PlaySound(attackedSound, 1f, false, animal.animalTransform);
            }
        }

        return false;
    }

    private void Die(string source)
    {
        if (Death != null)
        {
            Death(this, source);
        }

        if (deathSound != null)
        {
            // The player's death sound is played without a transform, other animals' at their own
            // position.
            if (playerAbility)
            {
                SoundManager.PlaySound(deathSound, 1f, false, null);
            }
            else
            {
                SoundManager.PlaySound(deathSound, 1f, false, animal.animalTransform);
            }
        }

        foreach (var animator in animal.animators)
        {
            animator.SetBool("dead", true);
            animator.SetTrigger("die");
        }

        // Keyed by this Health, so Resurrect can lift exactly these deactivators.
        foreach (var ability in animal.abilities)
        {
            ability.AddDeactivator(this);
        }

        if (animal.cc != null)
        {
            animal.cc.enabled = false;

            // Non-player corpses get a capsule with the controller's height, center and radius to
            // replace the disabled controller's collision.
            if (!playerAbility)
            {
                var capsule = animal.gameObject.AddComponent<CapsuleCollider>();
                capsule.height = animal.cc.height;
                capsule.center = animal.cc.center;
                capsule.radius = animal.cc.radius;
            }
        }

        Rigidbody rigidbody = animal.GetComponent<Rigidbody>();

        // With triggerColliderOnDeath every non-controller collider becomes a trigger; otherwise
        // the rigidbody keeps only vertical movement so the body can still fall.
        if (triggerColliderOnDeath)
        {
            if (!playerAbility)
            {
                Destroy(rigidbody);
            }

            if (rigidbody != null)
            {
                rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            }

            var colliders = animal.GetComponents<Collider>();

            foreach (var coll in colliders)
            {
                if (!(coll is CharacterController))
                {
                    coll.isTrigger = true;
                }
            }
        }
        else if (rigidbody != null)
        {
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }

        if (playerAbility)
        {
            GameManager.Instance.Lose();
        }
        else
        {
            // Non-player corpses are handed to DestroyManager with a delay of 120, and any
            // Breakeable is broken with a zero vector and infinite force.
            DestroyManager.Destroy(animal.gameObject, 120, true, true);

            Breakeable breakeable = animal.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(Vector3.zero, float.PositiveInfinity);
            }
        }
    }
}
