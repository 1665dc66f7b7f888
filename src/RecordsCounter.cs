/*
 * Measures how far the player travels by adding up the per-frame displacement. Each frame it sends
 * the distance, kill count and ally count to UIController. Instance is found lazily in the scene.
 */
using UnityEngine;

public class RecordsCounter : MonoBehaviour
{
    static RecordsCounter instance;
    public static RecordsCounter Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<RecordsCounter>();
            return instance;
        }
    }

    Vector3 prevPlayerPos;

    public float meters;

    public int killedAnimals;

    public float killedReward;

    public int allies;

    public int spawnedAnimals;

    void Start()
    {
        meters = 0;
        killedAnimals = 0;
        allies = 0;
        prevPlayerPos = Player.Instance.transform.position;
    }

    void Update()
    {
        var dist = Vector3.Distance(Player.Instance.transform.position, prevPlayerPos);
        // Summing each frame's step gives the length of the path, not the straight-line distance.
        // The cast below truncates it, so 12.9 is shown as 12.
        meters += dist;
        prevPlayerPos = Player.Instance.transform.position;

        UIController.Instance.UpdateRecords((int) meters, killedAnimals, allies);
    }
}
