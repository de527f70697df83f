/*
 * Exposes a JobEdit, together with its ActiveX host and editor control, through the
 * DradeRo.JobResources interface. The getters delegate to JobEdit on each call rather than caching
 * results, and the document getters use only the first document of the original document set.
 */
using System.Windows.Forms;

namespace Communicator2
{
	public class JobResourcesFromJobEdit : DradeRo.JobResources
	{
		private JobEdit jobEdit_;
		private AxHost axHost_;
		private AnyModalEditCtrl2Lib.ICdsEditorCtrl editCtrl_;
		public JobResourcesFromJobEdit(JobEdit jobEdit, AxHost axHost, AnyModalEditCtrl2Lib.ICdsEditorCtrl editCtrl)
		{
			editCtrl_ = editCtrl;
			jobEdit_ = jobEdit;
			axHost_ = axHost;
		}

		public DradeRo.RelatedEntityIterator getRelatedEntityIterator()
		{
			return jobEdit_.getRelatedEntityIterator();
		}

		public AnyModalEditCtrl2Lib.ICdsEditorCtrl getEditCtrl()
		{
			return editCtrl_;
		}

		public AxHost getAxHost()
		{
			return axHost_;
		}

		public AnyModalCds.ObjectId getJobId()
		{
			return jobEdit_.getJobStatus().jobId;
		}

		public AnyModalCds.ObjectId getDocumentId()
		{
			// Requires the original document set to hold at least one document; with an empty set,
			// indexing element 0 throws.
			return jobEdit_.getOrigDocumentSet().documents[0].objectId;
		}

		public System.Xml.XmlDocument getCdsDocument()
		{
			return jobEdit_.getXmlDocument(jobEdit_.getOrigDocumentSet().documents[0]);
		}

		public DradeRo.NormalIterator getNormalIterator()
		{
			return jobEdit_.getNormalIterator();
		}

		public DradeRo.DocumentModels getDocumentModels()
		{
			return jobEdit_.getDocumentModels();
		}
	}
}
