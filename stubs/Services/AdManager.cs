// Stand-in for AdvertisingPack.AdManager (the maker's ads SDK): no ad is ever shown, so OnImpression is never raised.
using System;

namespace AdvertisingPack
{
	public static class AdManager
	{
		public static readonly AdPlacement Interstitial = new AdPlacement();
	}

	public class AdPlacement
	{
		public event Action OnImpression;
	}
}
