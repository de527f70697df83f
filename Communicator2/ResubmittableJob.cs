namespace Communicator2 {

	/// <summary>
	/// A job whose edited document may not have reached the server, as offered in the
	/// ResubmitDialog. isSelected starts true and says whether the user wants it submitted again.
	/// </summary>
	public class ResubmittableJob {
		public bool isSelected = true;
		private JobEdit job_;

		public ResubmittableJob(JobEdit job) {
			job_ = job;
		}

		public JobEdit getJobEdit() {
			return job_;
		}

		public override string ToString() {
			return job_.ToString() + " (" + job_.getState() + ")";
		}
	}
}
