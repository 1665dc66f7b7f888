/*
 * Loads the saved profile into playerUserInfo on wake, creates a blank one when nothing was
 * loaded, and hands it to Player. In a scene whose name contains "game", a last position with
 * squared length at most 1 gets a generated position, a position beyond that is applied to the
 * player, and player death is forwarded to the room manager. The profile is then saved without
 * overwriting an existing entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UniRx;

public class UserInfosSaver : MonoBehaviour{

    public UserInfo playerUserInfo;

    void Awake()
    {
        Singleton<SaveManager>.Instance.LoadObject("UserInfosSaver", this);
        if (playerUserInfo == null)
            playerUserInfo = ScriptableObject.CreateInstance<UserInfo>();
        Player.Instance.SetUserInfo(playerUserInfo);
        if(SceneManager.GetActiveScene().name.Contains("game"))
        {
            if(Player.Instance.GetUserInfo().lastPosition.Value.sqrMagnitude <= 1)
            {
                Singleton<OnlineRoomManager>.Instance.GenerateUserPosition(playerUserInfo);
            }
            // Checked again after generation, so a freshly generated position is applied in the
            // same call.
            if(Player.Instance.GetUserInfo().lastPosition.Value.sqrMagnitude > 1)
            {
                Singleton<OnlineRoomManager>.Instance.SetUserPosition(Player.Instance);
            }

            var playerHealth = Player.Instance.GetAbility<Health>();
            playerHealth.Death += Singleton<OnlineRoomManager>.Instance.OnPlayerDeath;
        }


        Singleton<SaveManager>.Instance.SaveObject(this, overwrite: false);
    }

    public void Reset()
    {
        // A blank profile replaces the saved entry, so the next start loads it and saves it on.
        playerUserInfo = ScriptableObject.CreateInstance<UserInfo>();
        Singleton<SaveManager>.Instance.SaveObject(this);
    }
    
}
