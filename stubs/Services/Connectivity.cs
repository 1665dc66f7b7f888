// Stand-in for Connectivity (the maker's network SDK): connected unless a test sets Connectivity.Network.Connected = false.
public static class Connectivity
{
	public static readonly NetworkState Network = new NetworkState();
}

// The one connection flag behind Connectivity.Network and GameCore.GameNetwork.Network.
public class NetworkState
{
	public bool Connected { get; set; } = true;

	public bool IsConnected()
	{
		return Connected;
	}
}
