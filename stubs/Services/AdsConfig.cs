// Stand-in for AdsConfig (the maker's ads remote config): delays by key from a fixed table; there is no cloud config.
using System.Collections.Generic;

public static class AdsConfig
{
	public const float DefaultDelay = 30f;

	static readonly Dictionary<string, float> delays = new Dictionary<string, float>
	{
		{ "playerDamaged", 30f },
	};

	// fromCloud would prefer the cloud value; without cloud config the table answers either way.
	public static float GetDelay(string key, bool fromCloud)
	{
		return key != null && delays.TryGetValue(key, out var delay) ? delay : DefaultDelay;
	}
}
