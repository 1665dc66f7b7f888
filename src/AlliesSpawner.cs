/*
 * Holds a parent Animal, a spawn count (default 1) and a progress value; it has no behavior.
 */
using UnityEngine;

public class AlliesSpawner : MonoBehaviour
{
    public Animal parentAnimal;
    public int spawnCount = 1;
    public float currentProgress;
}
