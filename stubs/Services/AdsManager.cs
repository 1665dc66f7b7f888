// Stand-in for AdsManager (the maker's ads SDK): interval ads can be held back; none is shown.
using UnityEngine;

public class AdsManager
{
	public static readonly AdsManager Instance = new AdsManager();

	// Interval ads are held until this unscaled time.
	public float HoldUntil { get; private set; }

	public void HoldIntervalAdsForSeconds(float seconds)
	{
		HoldUntil = Time.unscaledTime + seconds;
		Debug.Log("AdsManager: interval ads held until " + HoldUntil + " (" + seconds + " s)");
	}
}
