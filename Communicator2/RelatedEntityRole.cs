/*
 * Holds the display texts and codes of one related entity role. ToString returns the long display
 * form, so list controls show that text.
 */
namespace Communicator2
{
	/// <summary>
	/// Summary description for RelatedEntityRole.
	/// </summary>
	public class RelatedEntityRole
	{
		public string shortDisplayForm;
		public string displayForm;
		public string typeCode;
		public string functionCode;

		public RelatedEntityRole(string shortDisplayForm_, string displayForm_, string typeCode_, string functionCode_)
		{
			shortDisplayForm = shortDisplayForm_;
			displayForm = displayForm_;
			typeCode = typeCode_;
			functionCode =  functionCode_;
		}

		/// <summary>
		/// This overload leaves functionCode null.
		/// </summary>
		public RelatedEntityRole(string shortDisplayForm_, string displayForm_, string typeCode_)
		{
			shortDisplayForm = shortDisplayForm_;
			displayForm = displayForm_;
			typeCode = typeCode_;
		}

		public override string ToString ()
		{
			return displayForm;
		}
	}
}
