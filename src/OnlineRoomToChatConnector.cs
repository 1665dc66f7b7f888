/*
 * Posts a green rich-text chat message to the SimpleChatPanel when a user connects to the
 * OnlineRoomManager room.
 */
using UnityEngine;

public class OnlineRoomToChatConnector : MonoBehaviour
{
    public OnlineRoomManager onlineRoom;
    public SimpleChatPanel chatPanel;
    
    void Start ()
    {
    	onlineRoom.UserConnected += OnUserConnected;
    }

    void OnUserDisconnected(IUser user)
    {
        string message = "<color=\"red\">" + user.GetUserInfo().username.Value + " disconnected</color>";
        chatPanel.AddMessage(message, 3);
    }

    void OnUserConnected(IUser user)
    {
        // Joins within the first second after the level loads are not announced.
        if (Time.timeSinceLevelLoad > 1)
        {
            string message = "<color=\"green\">" + user.GetUserInfo().username.Value + " connected to the game</color>";
            chatPanel.AddMessage(message, 3);
        }
    }
}
