// Stand-in for GameCore.GameNetwork (the maker's network SDK): the same connection flag as Connectivity.Network.
namespace GameCore
{
	public static class GameNetwork
	{
		public static NetworkState Network => Connectivity.Network;
	}
}
