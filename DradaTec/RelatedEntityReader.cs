using DradeRo;

namespace DradaTec
{
	/// <summary>
	/// Reads related entities one at a time.
	/// </summary>
	public interface RelatedEntityReader
	{
		RelatedEntityFields getEntity();

		void nextEntity();

		void close();
	}
}
