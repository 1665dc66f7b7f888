// Stand-in for AnalyticsPack.IExtEvent (the maker's analytics SDK): a module that adds its parameters to events.
namespace AnalyticsPack
{
	public interface IExtEvent
	{
	}
}
