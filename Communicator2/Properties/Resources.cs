/*
 * Loads each toolbar bitmap by name from the assembly's embedded resources through one shared
 * ResourceManager, fetching it again on every property read.
 */
using System.Drawing;
using System.Resources;

namespace Communicator2.Properties {

	/// <summary>
	/// The toolbar bitmaps of Resources.resx.
	/// </summary>
	internal class Resources {
		/// <summary>
		/// The base name must match the embedded resource's full name, namespace included, or every
		/// lookup throws MissingManifestResourceException.
		/// </summary>
		private static ResourceManager resourceManager_ = new ResourceManager("Communicator2.Properties.Resources", typeof(Resources).Assembly);

		private static Bitmap get(string name) {
			// A name not in the resources gives null, which the cast passes through, so a
			// misspelled name yields a null bitmap rather than an exception.
			return (Bitmap)resourceManager_.GetObject(name);
		}

		/// <summary>
		/// Each property's name is the resource name it loads; renaming one here but not in
		/// Resources.resx makes it return null.
		/// </summary>
		internal static Bitmap _1 { get { return get("_1"); } }
		internal static Bitmap bold { get { return get("bold"); } }
		internal static Bitmap bookmark { get { return get("bookmark"); } }
		internal static Bitmap decIndent { get { return get("decIndent"); } }
		internal static Bitmap flash { get { return get("flash"); } }
		internal static Bitmap fwd { get { return get("fwd"); } }
		internal static Bitmap header { get { return get("header"); } }
		internal static Bitmap incIndent { get { return get("incIndent"); } }
		internal static Bitmap italic { get { return get("italic"); } }
		internal static Bitmap list { get { return get("list"); } }
		internal static Bitmap muted { get { return get("muted"); } }
		internal static Bitmap notMuted { get { return get("notMuted"); } }
		internal static Bitmap play { get { return get("play"); } }
		internal static Bitmap prop { get { return get("prop"); } }
		internal static Bitmap rewindToBegin { get { return get("rewindToBegin"); } }
		internal static Bitmap rwd { get { return get("rwd"); } }
		internal static Bitmap spell { get { return get("spell"); } }
		internal static Bitmap stop { get { return get("stop"); } }
		internal static Bitmap underline { get { return get("underline"); } }
	}
}
