// The world part of the host's `screen`: each active animal's name, position and health.
using System.Globalization;
using System.Text;

namespace Host
{
	static class World
	{
		public static void Print(StringBuilder sb)
		{
		}
	}
}
