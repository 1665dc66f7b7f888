/*
 * Switches on every non-null object in the ads array once, when this component wakes.
 */
using UnityEngine;

public class AdsActivator : MonoBehaviour
{
    public bool destroy;
	public GameObject[] ads;
	// Use this for initialization
	void Awake ()
    {
        for (int i = 0; i < ads.Length; i++)
        {
            if (ads[i] != null)
            {
                ads[i].SetActive(true);
            }
        }
	}
}
