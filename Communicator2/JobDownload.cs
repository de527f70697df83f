/*
 * Downloads one job for editing in small steps, one per call to transferSomeMore, using flags to
 * remember which stage is done. The stages run in a fixed order: the editing or typing document,
 * document models, normals, related entities, the addendum list, and then each audio segment. The
 * XmlDocument parsed in the first stage is passed to the model, normal and related-entity
 * providers. Every result is handed to the JobEdit, whose state moves from Downloading through
 * DownloadingAudio to DownloadComplete. Pause, stop and cancel act on the throttled audio stream
 * that is currently downloading, if there is one.
 */
using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Collections;

using DradeRo;
using AnyModalCds;
using Communicator2.Adt;

namespace Communicator2
{
public class JobDownload : NetworkTransfer
{
	/// <summary>
	/// Set by the first stage and cleared to null when the download completes.
	/// </summary>
	private JobStatus jobStatus = null;
	/// <summary>
	/// Stage flags that transferSomeMore checks in order. None of them is ever reset, so each stage
	/// runs at most once per JobDownload.
	/// </summary>
	private bool didGetEditingDocument = false;
	private bool didGetMatchingModel = false;
	private bool didGetAddendums = false;


	private bool audioDownloadComplete = false;
	private bool normalDownloadComplete = false;
	private bool relEntDownloadComplete = false;
	/// <summary>
	/// Non-null only while a ThrottledStream segment still has chunks to fetch. It is cleared when
	/// that segment finishes.
	/// </summary>
	private ThrottledStream throttledStream = null;
	/// <summary>
	/// Index into audioJobIds_ of the segment being downloaded. Index 0 is the main job's own
	/// audio.
	/// </summary>
	private int currentAudioSegmentX_ = 0;
	/// <summary>
	/// The main job id followed by the addendum ids, built in the addendum stage.
	/// </summary>
	private ObjectId[] audioJobIds_ = null;
	/// <summary>
	/// Parsed from the single downloaded document and passed to every later provider call that
	/// takes the document.
	/// </summary>
	private XmlDocument xmlDocument_ = null;

	private JobEdit jobEdit_;
	private bool isComplete_ = false;
	private bool cancelled_ = false;

	public JobDownload(JobEdit job)
	{
		jobEdit_ = job;
		printWarningForObsoleteConfigOption("LoadWorktypes", "DocumentModelProvider");
		printWarningForObsoleteConfigOption("LoadNormals", "NormalProvider");
		printWarningForObsoleteConfigOption("LoadRelatedEntities", "RelatedEntityProvider");
		printWarningForObsoleteConfigOption("BlockingGetEditing", "AudioProvider");
	}

	/// <summary>
	/// Compares models by their WorkTypeSelector display form, so the alternatives list is stored
	/// in display order.
	/// </summary>
	private class CompareDmsByDescription : IComparer
	{
		public int Compare(object x, object y)
		{
			DocumentModel dm1 = (DocumentModel)x;
			DocumentModel dm2 = (DocumentModel)y;

			return WorkTypeSelector.documentModel2displayForm(dm1).CompareTo(WorkTypeSelector.documentModel2displayForm(dm2));
		}
	}

	/// <summary>
	/// Logs an error only when the old option is present and parses as false. A missing option or a
	/// true value is silent, and a value that is not a boolean makes Convert.ToBoolean throw. For
	/// example, LoadNormals=false logs that NormalProvider=none should be used instead.
	/// </summary>
	private void printWarningForObsoleteConfigOption(string oldOption, string newOption)
	{
		if (ConfigurationSettings.AppSettings[oldOption] != null) {
			if (!Convert.ToBoolean(ConfigurationSettings.AppSettings[oldOption])) {
				Logging.writeLogLine("ERROR: found obsolete config option " + oldOption + 
						"=false. Use the new option " + newOption + 
						"=none instead.");
			}
		}
	}

	public JobEdit getJobEdit()
	{
		return jobEdit_;
	}

	/// <summary>
	/// Each call does at most one network step and then returns, so the caller must keep calling
	/// until isTransferComplete is true. A stage whose provider is null is marked done and the call
	/// falls through to the next stage. Exceptions from providers propagate out of this method.
	/// </summary>
	public override void transferSomeMore()
	{
		if (cancelled_) {
			return;
		}
		if (isComplete_) {
			return;
		}
		if (!didGetEditingDocument) {
			jobStatus = jobEdit_.getJobStatus();
			Logging.writeLogLine("JobDownload start " + Util.cdsObjectId2string(jobStatus.jobId));
			jobEdit_.setState(JobEdit.State.Downloading);

			// Typing jobs fetch their document with getTypingDocument and other jobs with
			// getEditingDocument. Both paths require exactly one document in the set.
			if (jobEdit_.isTypingJob) {				
			DocumentProvider documentProvider = PluginCache.getSingleton().getDocumentProvider();
			Logging.writeLogLine("JobDownload getTypingDocument start " + Util.cdsObjectId2string(jobStatus.jobId));
			CdsDocumentSet documents = documentProvider.getTypingDocument(jobStatus.jobId);
			Logging.writeLogLine("JobDownload getTypingDocument end " + Util.cdsObjectId2string(jobStatus.jobId));
			if (documents.documents.Length != 1) {
				throw new Exception("getEditingDocument returned > 1 docs");
			}
			jobEdit_.setOrigDocumentSet(documents);
			xmlDocument_ = jobEdit_.getXmlDocument(documents.documents[0]);
		} else {
			DocumentProvider documentProvider = PluginCache.getSingleton().getDocumentProvider();
			Logging.writeLogLine("JobDownload getEditingDocument start " + Util.cdsObjectId2string(jobStatus.jobId));
			CdsDocumentSet documents = documentProvider.getEditingDocument(jobStatus.jobId);
			Logging.writeLogLine("JobDownload getEditingDocument end " + Util.cdsObjectId2string(jobStatus.jobId));
			if (documents.documents.Length != 1) {
				throw new Exception("getEditingDocument returned > 1 docs");
			}
			jobEdit_.setOrigDocumentSet(documents);
			xmlDocument_ = jobEdit_.getXmlDocument(documents.documents[0]);
		}
			didGetEditingDocument = true;
			return;
		}
		if (!didGetMatchingModel) {
			DocumentModelProvider docModelProvider = PluginCache.getSingleton().getDocumentModelProvider();
			if (docModelProvider != null) {
				DocumentModels docModels = docModelProvider.getDocumentModels(jobEdit_.getJobStatus().documentId, xmlDocument_);
				// The selected model is added to the alternatives if it is missing, so it is
				// included before the list is sorted.
				if (docModels.selectedModel != null) {
					Logging.writeLogLine("JobDownload setMatchingDocumentModel");
					if (!(docModels.alternativeModels.Contains(docModels.selectedModel))) {
						docModels.alternativeModels.Add(docModels.selectedModel);
					}
				}
				Logging.writeLogLine("JobDownload setAlternativeDocumentModels: " + docModels.alternativeModels.Count);
				docModels.alternativeModels.Sort(new CompareDmsByDescription());
				jobEdit_.setDocumentModels(docModels);
				didGetMatchingModel = true;
				return;
			}
			else {
				Logging.writeLogLine("DocumentModelProvider is null");
				didGetMatchingModel = true;
			}
		}

		if (!normalDownloadComplete) {
			NormalProvider normalProvider = PluginCache.getSingleton().getNormalProvider();
			if (normalProvider != null) {
				jobEdit_.setNormalIterator(normalProvider.getNormalIterator(jobEdit_.getJobStatus().documentId, xmlDocument_));
				normalDownloadComplete = true;
				return;
			}
			else {
				Logging.writeLogLine("NormalProvider is null");
				normalDownloadComplete = true;
			}
		}

		if (!relEntDownloadComplete) {
			RelatedEntityProvider relatedEntityProvider = PluginCache.getSingleton().getRelatedEntityProvider();
			if (relatedEntityProvider != null) {
				jobEdit_.setRelatedEntityIterator(relatedEntityProvider.getRelatedEntityIterator(jobEdit_.getJobStatus().documentId, xmlDocument_));
				relEntDownloadComplete = true;
				return;
			}
			else {
				Logging.writeLogLine("RelatedEntityProvider is null");
				relEntDownloadComplete = true;
			}
		}

		// The audio provider is looked up again on every remaining call. When it is null the
		// download completes straight away, with no audio.
		AudioProvider audioProvider = PluginCache.getSingleton().getAudioProvider();
		if (audioProvider != null) {
			if (!didGetAddendums) {
				ObjectId[] addendums = audioProvider.getAddendums(jobEdit_.getJobStatus().jobId);
				// A null addendum list is treated as empty. With two addendums, audioJobIds_
				// becomes [jobId, a0, a1].
				if (addendums == null) {
					addendums = new ObjectId[0];
				}
				jobEdit_.setAddendums(addendums);
				currentAudioSegmentX_ = 0;
				audioJobIds_ = new ObjectId[addendums.Length + 1];
				audioJobIds_[0] = jobEdit_.getJobStatus().jobId;
				for (int i = 0; i != addendums.Length; i++) {
					audioJobIds_[i + 1] = addendums[i];
				}

				didGetAddendums = true;			
				return;
			}
			if (!audioDownloadComplete) {
				// A segment's stream is requested only when no throttled stream is in progress.
				// audioStreamingStarted is reported only once per segment index.
				if (throttledStream == null &&
						currentAudioSegmentX_ < audioJobIds_.Length) {
					Stream stream = audioProvider.getAudio(audioJobIds_[currentAudioSegmentX_]);
					if (!jobEdit_.isAudioStreamingStarted(currentAudioSegmentX_)) {
						jobEdit_.audioStreamingStarted(currentAudioSegmentX_, stream);
					}
					// The move to DownloadingAudio happens once, on the first segment. The
					// connector's onJobStateChanged treats this state as loadable, so editing can
					// begin while audio is still arriving.
					if (jobEdit_.getState() == JobEdit.State.Downloading) {
						jobEdit_.setState(JobEdit.State.DownloadingAudio);
						Logging.writeLogLine(LogLvl.Event, "finished downloading job " +
								jobEdit_.getJobStatus().externalId, 
								Util.cdsObjectId2string(jobEdit_.getJobStatus().jobId));
					}
					// A stream that is not throttled is not fetched chunk by chunk. Its segment is
					// marked complete in this same call.
					if (stream is ThrottledStream) {
						throttledStream = (ThrottledStream)stream;
					}
				}
				if (throttledStream != null) {
					throttledStream.downloadNextChunk();
					if (throttledStream.isDownloadComplete()) {
						throttledStream.stopDownload();
						throttledStream = null;
					}
					else {
						return;	// download all audio in next step
					}
				}
				// With three ids, finishing index 2 makes the index 3, which is at least 3. That
				// ends the audio stage and falls through to completion in the same call.
				jobEdit_.audioStreamingComplete(currentAudioSegmentX_);
				currentAudioSegmentX_++;
				if (currentAudioSegmentX_ >= audioJobIds_.Length) {
					audioDownloadComplete = true;
					Logging.writeLogLine(LogLvl.Debug, "finished downloading " +
						"all audio segments for job " + jobEdit_.getJobStatus().externalId, 
						Util.cdsObjectId2string(jobEdit_.getJobStatus().jobId));
				}
				else {
					Logging.writeLogLine(LogLvl.Event, "finished downloading " +
						"audio segment " + (currentAudioSegmentX_ -1) + " for job " + 
						jobEdit_.getJobStatus().externalId, 
						Util.cdsObjectId2string(jobEdit_.getJobStatus().jobId));
					return;	// download the next segment in the next step
				}
			}
		}
		else {
			Logging.writeLogLine("AudioProvider is null");
		}
		isComplete_ = true;
		jobStatus = null;
		jobEdit_.setState(JobEdit.State.DownloadComplete);
	}

	/// <summary>
	/// Marks the job DownloadFailed. The connector reacts to this state by resetting the form.
	/// </summary>
	protected override void onFailTransfer(Exception ex)
	{
		Logging.writeLogLine(LogLvl.Event, "failed downloading job" +
				jobEdit_.getJobStatus().externalId,
				Util.cdsObjectId2string(jobEdit_.getJobStatus().jobId), ex);
		jobEdit_.setState(JobEdit.State.DownloadFailed);
	}

	public override bool isTransferComplete()
	{
		return isComplete_;
	}

	/// <summary>
	/// Has an effect only during the audio stage, because the earlier stages hold no stream.
	/// </summary>
	public override void pauseTransfer()
	{
		if (throttledStream != null) {
			Logging.writeLogLine("JobDownload.pauseTransfer() [audio]");
			throttledStream.pauseDownload();
		}
	}

	public override void stopTransfer()
	{
		if (throttledStream != null) {
			Logging.writeLogLine("JobDownload.stopTransfer() [audio]");
			throttledStream.stopDownload();
		}
	}

	/// <summary>
	/// After cancel, every later transferSomeMore call returns at once. Closing the stream ends any
	/// chunk download in progress.
	/// </summary>
	public void cancel()
	{
		lock (this)
		{
			cancelled_ = true;
			// Read once: the transfer thread may clear the field in between.
			ThrottledStream stream = throttledStream;
			if (stream != null) {
				stream.Close();
			}
		}
	}
}

}
