// Stand-in for AdsManager (the maker's ads SDK): interval ads can be held back; none is shown.
using UnityEngine;

public class AdsManager
{
	public static readonly AdsManager Instance = new AdsManager();

	public void HoldIntervalAdsForSeconds(float seconds)
	{
		Debug.Log("AdsManager: interval ads held until " + (Time.unscaledTime + seconds) + " (" + seconds + " s)");
	}
}
