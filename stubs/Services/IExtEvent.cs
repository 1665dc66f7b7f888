// Stand-in for AnalyticsPack.IExtEvent (the maker's analytics SDK): a module that adds its parameters to events.
using System.Collections.Generic;

namespace AnalyticsPack
{
	public interface IExtEvent
	{
		Dictionary<string, string> GetAllParams();
	}
}
