using UnityEngine;
using UniRx;

using Animals.Abilities;

/// <summary>
/// Shows XP progress toward the next level and posts the level-up stat bonuses to the chat panel.
/// </summary>
public class XPToBarConnector : MonoBehaviour {
    
    public SimpleChatPanel simpleChatPanel;

    public TextValueBar valueBar;

    [TextArea]
    public string producerPridumalMessage;

    UserInfo userInfo;

    void Start()
    {
        userInfo = Player.Instance.GetUserInfo();

        userInfo.xp.Subscribe(OnXPChanged).AddTo(this);
        // Called explicitly so the bar is filled before any change arrives.
        OnXPChanged(userInfo.xp.Value);
        userInfo.level.Subscribe(OnLevelChanged).AddTo(this);
    }

    int prevXP = -1, prevLevel = -1;

    void OnXPChanged(int xp)
    {
        if (prevXP != xp) {
            var maxXP = Player.Instance.GetAbility<LevelAbility>().currentLevel.xpToNextLevel;
            // Level is shown one-based; e.g. 30 xp with 120 needed fills the bar to 0.25. The
            // current xp is read: a level-up resets it to zero while this change is still sent.
            valueBar.Set("Level " + (userInfo.level.Value + 1), (float)userInfo.xp.Value / maxXP);
            prevXP = xp;
        }
    }

    void OnLevelChanged(int level)
    {
        if (prevLevel != level) {
            prevLevel = level;
            var effect = Player.Instance.GetAbility<LevelAbility>().levelUpBonus;

            // Health, endurance and hunger bonuses are fractions of each stat's maximum before the
            // level's multiplier, which is already applied here; speed and attack fractions are
            // shown as percentages.
            int Bonus(float fraction, StatAbility stat) => Mathf.RoundToInt(fraction * stat.maxValue / stat.maxValueMultiplier);
            string s = "Health +" + Bonus(effect.health, Player.Instance.GetAbility<Health>());
            s += '\n' + "Endurance +" + Bonus(effect.endurance, Player.Instance.GetAbility<Endurance>());
            s += '\n' + "Hunger +" + Bonus(effect.hunger, Player.Instance.GetAbility<Satiety>());
    s += '\n' + "Speed +" + (int)(effect.speed * 100);
            s += '\n' + "Attack +" + (int)(effect.attack * 100);
            
            // Skips messages for the level value reported while the scene is loading.
            if(Time.timeSinceLevelLoad > 1f)
            {
                simpleChatPanel.AddMessage(producerPridumalMessage, 3);
                simpleChatPanel.AddMessage(s, 3);
            }
        }
    }
}
