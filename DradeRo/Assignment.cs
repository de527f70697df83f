/*
 * Pairs a job status with a worker role and STAT flag.
 */
using AnyModalCds;

namespace DradeRo
{
  /// <summary>
  /// Summary description for Assignment.
  /// </summary>
  public class Assignment
  {
    public ObjectId jobId { get { return jobStatus.jobId; } }
    public bool isTypingJob { get { return role == "Transcriptionist"; } }

    public JobStatus jobStatus;
    public string role;
    public bool isSTAT;

    public Assignment(JobStatus status)
    {
      jobStatus = status;
      isSTAT = false;
      // New assignments start as non-STAT SREditor, so isTypingJob stays false until role is set
      // to Transcriptionist.
      role = "SREditor";
    }
  }

}
