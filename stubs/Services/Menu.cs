// Stand-in for AnalyticsPack.Menu (the maker's analytics SDK): the menu the player is in, sent with events as its number.
namespace AnalyticsPack
{
	public enum Menu
	{
		MainMenu
	}
}
