/*
 * Statically batches this object and its children when it wakes.
 */
using UnityEngine;

public class AwakeBatch : MonoBehaviour 
{
	void Awake()
	{
		StaticBatchingUtility.Combine(this.gameObject);
	}		
}
