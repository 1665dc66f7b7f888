using UnityEngine;

public class ClickBehaviour : MonoBehaviour 
{
	public GameObject clickObject;
    public string clickFunction = "Click";

	// Use this for initialization
	void Start () 
	{
	}


	public void PerformClick()
	{
		// Broadcast reaches clickObject and all of its children; a receiver is required by
		// default, so a missing method logs an error.
		clickObject.BroadcastMessage(clickFunction);
	}


	// Update is called once per frame
	void Update () 
	{
	
	}
}
