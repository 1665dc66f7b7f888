/*
 * Damage drains health. At zero the object gets a free Rigidbody, is launched and is destroyed
 * after 60 seconds; later hits only launch it again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Breakeable : MonoBehaviour {
	int meshIndex;
	public float mass = 100;
	public float breakForceMultiplier = 1;
	public float health=1;
	Rigidbody rb;
	void Awake()
	{
		rb = GetComponent<Rigidbody>();
	}
	public void Break(Vector3 force, float damage)
	{
		if (health > 0)
		{
			health -= damage;
			if (health<=0)
			{
                if(rb == null)
                {
                    rb = gameObject.AddComponent<Rigidbody>();
                    rb.mass = mass;
                }
                rb.constraints = RigidbodyConstraints.None;
				// Velocity is force times the multiplier divided by mass; for example, force 500,
				// multiplier 1 and mass 100 give 5.
				rb.velocity = force*breakForceMultiplier/mass;
				Destroy(gameObject, 60);
			}
		}
		else
		{
			rb.velocity = force*breakForceMultiplier/mass;
		}
	}


}
