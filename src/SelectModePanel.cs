/*
 * Shows lockPanel every frame while Connectivity.Network reports no connection.
 */
using UnityEngine;

public class SelectModePanel : MonoBehaviour
{
    public GameObject lockPanel;

    void Update()
    {
        lockPanel.SetActive(!Connectivity.Network.IsConnected());
    }
}
