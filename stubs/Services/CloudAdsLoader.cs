// Stand-in for CloudAdsLoader (the maker's remote-config SDK): there is nothing to download, so loading is done at once
// and each listener is called once with true as it is added.
using System;

public static class CloudAdsLoader
{
	public static void AddOnLoadListener(Action<bool> listener)
	{
		listener?.Invoke(true);
	}

	// Nothing is pending, so there is nothing to take back.
	public static void RemoveOnLoadListener(Action<bool> listener)
	{
	}
}
