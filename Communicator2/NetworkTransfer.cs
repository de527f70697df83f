using System;

namespace Communicator2
{
	/// <summary>
	/// A network transfer
	/// </summary>
	public abstract class NetworkTransfer
	{
		private Exception ex_;

		#region basic methods

		public abstract void transferSomeMore();
		public abstract bool isTransferComplete();
		public bool hasTransferFailed()
		{
			return ex_ != null;
		}
		/// <summary>
		/// The hook runs before the exception is stored and receives it as passed, even if null.
		/// </summary>
		public void failTransfer(Exception ex)
		{
			onFailTransfer(ex);
			// we should always have an exception, but let's be prepared
			if (ex == null)
				ex = new Exception("failTransfer was called with null exception");
			// From here on hasTransferFailed returns true and the manager drops the transfer.
			ex_ = ex;
		}
		protected virtual void onFailTransfer(Exception ex)
		{
		}

		#endregion

		#region optional methods
		public virtual void pauseTransfer()
		{
		}
		/// <summary>
		/// Overrides that need more than pausing must replace this call.
		/// </summary>
		public virtual void stopTransfer()
		{
			// default: stopping a transfer occurs within pauseTransfer
			pauseTransfer();
		}
		#endregion
	}
}
