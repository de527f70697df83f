/*
 * Gives a plugin the resources of one open job: its ids, CDS XML, editor control and host,
 * document models, related entities and normals.
 */
using System.Xml;
using System.Windows.Forms;
using AnyModalCds;
using AnyModalEditCtrl2Lib;

namespace DradeRo
{
  /// <summary>
  /// Summary description for JobResources.
  /// </summary>
  public interface JobResources
  {
    ObjectId getJobId();
    ObjectId getDocumentId();
    XmlDocument getCdsDocument();
    ICdsEditorCtrl getEditCtrl();
    AxHost getAxHost();

    DocumentModels getDocumentModels();
    RelatedEntityIterator getRelatedEntityIterator();
    NormalIterator getNormalIterator();
  }
}
