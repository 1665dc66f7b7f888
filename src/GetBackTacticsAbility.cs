using UnityEngine;
using Animals;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class GetBackTacticsAbility : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
