/*
 * Asks for a nickname only when the player's user info has none. Initialize either hides the panel
 * and clears needToAssign, or sets the flag and checks the current value. SetNickname writes the
 * typed text to username, then continues the game in a scene whose name contains "game", or moves
 * to the next panel otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameLogic;

public class NicknamePanel : MonoBehaviour
{
    public Text nicknameText;
    public Button okButton;

    [System.NonSerialized] public bool needToAssign;

    UserInfo userInfo;

    [System.NonSerialized] bool initialized;

    public void Initialize()
    {
        if (!initialized)
        {
            userInfo = Player.Instance.GetUserInfo();
            var username = userInfo.username;
            // A null username, one without a value, or one holding null or empty text all count as
            // unset.
            if (username != null && username.HasValue && username.Value != null && !username.Value.Equals(string.Empty))
            {
                needToAssign = false;
                gameObject.SetActive(false);
                return;
            }
            needToAssign = true;
            CheckNickname(username != null ? username.Value : null);
        }
    }

    public void CheckNickname(string nickname)
    {
        // Only spaces are stripped before counting: "a b c" becomes "abc" with 3 characters and
        // enables OK.
        okButton.interactable = nickname == null ? false : nickname.Replace(" ", string.Empty).Length >= 3;
    }

    public void SetNickname()
    {
        userInfo.username.Value = nicknameText.text;
        if (SceneManager.GetActiveScene().name.Contains("game"))
            GameManager.Instance.SetGameState(GameManager.GameState.Game);
        else
            GameManager.Instance.ButtonNextPanel();
    }
}
