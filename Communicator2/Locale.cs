/*
 * GetText returns the given string unchanged, so no text is translated.
 */
namespace Communicator2
{
	class Locale
	{
		public static string GetText(string s)
		{
			return s;
		}
	}
}
