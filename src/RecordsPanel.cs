/*
 * Fills the end-of-run record labels. The four-argument overload also sets the reward text and
 * then delegates to the three-argument one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordsPanel : MonoBehaviour
{
    public Text distanceText;
    public Text killedText;
    public Text spawnedText;
    public Text rewardText;

    public void Set(int meters, int killedAnaimals, int spawnedAnimals)
    {
        distanceText.text = meters + " meters";
        killedText.text = killedAnaimals + " killed";
        spawnedText.text = spawnedAnimals + " allies";
    }

    public void Set(int meters, int killedAnaimals, int spawnedAnimals, int reward)
    {
        rewardText.text = reward.ToString();
        Set(meters, killedAnaimals, spawnedAnimals);
    }
}
