/*
 * Runs queued network transfers one step at a time on a single background thread, in priority
 * order. addTransfer keeps higher priorities first, and the worker calls transferSomeMore on the
 * job at the head. When a different job takes the head, the previous job is paused. Errors are
 * retried with growing delays until the job fails, and jobs that are complete or failed are
 * removed. Shared state is guarded by locking on the manager. The thread exits when transfers are
 * stopped or the queue is empty, and the next add or start creates a new thread.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using System.Threading;

namespace Communicator2
{
	/// <summary>
	/// Pairs a transfer with its priority so the queue can be kept sorted.
	/// </summary>
	class NetworkTransferAndPrio
	{
		public NetworkTransfer transfer;
		public NetworkTransferPriority prio;
		public NetworkTransferAndPrio(NetworkTransfer t, NetworkTransferPriority p)
		{
			transfer = t;
			prio = p;
		}
	}

	public class NetworkTransferManager
	{
		private ArrayList jobs_ = new ArrayList();
		/// <summary>
		/// Set by stopTransfers; the worker checks it before each step, so a stop takes effect
		/// after the current step finishes.
		/// </summary>
		private bool downloadStopped_ = false;
		private Thread workerThread;
		/// <summary>
		/// True while a connection loss has been logged; hasNetworkConnection reports the inverse.
		/// </summary>
		private bool didLogLossOfNetworkConnection_ = false;
		private string networkConnectionStatus_ = "has network connection";

		public NetworkTransferManager()
		{

		}

		public void startTransfers()
		{
			lock(this)
			{
				downloadStopped_ = false;
				// The worker clears workerThread under this same lock before it exits, so a new
				// thread is created only when none is running.
				if (workerThread == null)
				{
					workerThread = new Thread(new ThreadStart(this.transferThreadFunc));
					workerThread.Name = "DownloadManager";
					// http+https transfer should be somewhat slower than other network io
					workerThread.Priority = ThreadPriority.BelowNormal;
					workerThread.Start();
				}
			}
		}

		public void stopTransfers()
		{
			lock(this)
			{
				downloadStopped_ = true;
			}
		}

		public void addTransfer(NetworkTransfer transfer, NetworkTransferPriority prio)
		{
			Trace.Assert(transfer != null);
			lock(this)
			{
				int i = 0;
				for (i=0 ; i < jobs_.Count ; ++i)
				{
					// A new job goes before the first job with a lower priority, so it lands after
					// all jobs of equal priority. For example, priorities 3,2,2,1 plus a new 2
					// stops at index 3, giving 3,2,2,2,1.
					if (prio > ((NetworkTransferAndPrio)jobs_[i]).prio)
						break;
				}
				jobs_.Insert(i, new NetworkTransferAndPrio(transfer,prio));
				// Adding while stopped only queues the job; startTransfers must be called to run
				// it.
				if (!downloadStopped_)
					startTransfers();
			}
		}

		public void removeTransfer(NetworkTransfer transfer)
		{
			lock(this)
			{
				NetworkTransferAndPrio found = null;
				foreach (NetworkTransferAndPrio job in jobs_)
				{
					if (job.transfer == transfer)
					{
						found = job;
						break;
					}
				}
				if (found != null) jobs_.Remove(found);
			}
		}

		public ArrayList getTransfers()
		{
			lock(this)
			{
				// Returns a copy so callers can iterate without holding the lock.
				ArrayList ret = new ArrayList();
				foreach (NetworkTransferAndPrio job in jobs_)
				{
					ret.Add(job.transfer);
				}
				return ret;
			}
		}

		private void transferThreadFunc()
		{
			int tries=0;
			NetworkTransfer prevJob = null;
			while (true)
			{
				NetworkTransfer job=null;
				lock(this)
				{
					if (downloadStopped_ || jobs_.Count == 0)
					{
						workerThread = null;
						break;
					}
					NetworkTransferAndPrio ntf = (NetworkTransferAndPrio) jobs_[0];
					job = ntf.transfer;
				}
				// pause the previous job, but only if it still is queued
				try
				{
					// Pauses the previous head only when another job has displaced it and it is
					// not yet complete.
					if (prevJob != null && prevJob != job && !prevJob.isTransferComplete())
						prevJob.pauseTransfer();
				}
				catch (Exception ex)
				{
					Logging.writeLogLine("pauseTransfer failed: "+ex.ToString());
				}
				try
				{
					// The retry counter restarts whenever a different job becomes the head.
					if (prevJob == null || prevJob != job)
						tries = 0;
					prevJob=job;
					job.transferSomeMore();
					// A successful step clears any logged connection loss.
					onNetworkConnectionRestored();
				}
				catch (Exception ex)
				{
					if (hasCdsServerConnection())
					{
						// server is reachable
						onNetworkConnectionRestored();
						Logging.writeLogLine(ex);
						// after n tries, the transfer is failed
						if (++tries>3)
						{
							// With the same job still at the head, failures 1, 2 and 3 sleep 5, 10
							// and 15 seconds; the fourth failure marks the transfer as failed.
							job.failTransfer(ex);
						}
						else
						{
							// temporary error
							// give network some slack
							Thread.Sleep(tries*5000);
						}
					}
					else
					{
						onNetworkConnectionLost(ex);
						// wait until we'll retry next transfer
						Thread.Sleep(5000);
					}
				}
				// Complete or failed jobs leave the queue; otherwise the job stays queued and, if
				// still at the head, gets another step.
				if (job.isTransferComplete() || job.hasTransferFailed())
				{
					lock(this)
					{
						// The lock is reentrant, so removeTransfer can take it again on the same
						// thread.
						removeTransfer(job);
					}
				}
			}
			// if still pending job: tell it to stop
			if (prevJob != null && !prevJob.isTransferComplete())
			{
				try
				{
					// The last job that ran is stopped only if it is incomplete when the worker
					// exits.
					prevJob.stopTransfer();
				}
				catch (Exception ex)
				{
					Logging.writeLogLine("final pauseTransfer failed: "+ex.ToString());
				}
			}
		}

		private void onNetworkConnectionLost(Exception ex)
		{
			if (!didLogLossOfNetworkConnection_)
			{
				// The status text is chosen only once per loss, when the loss is first logged.
				networkConnectionStatus_ = hasInternetConnection()?"temporarily lost connection to CDS server":"no internet connection";
				Logging.writeLogLine(LogLvl.Event, networkConnectionStatus_, null, ex);
				didLogLossOfNetworkConnection_=true;
			}
		}

		private void onNetworkConnectionRestored()
		{
			if (didLogLossOfNetworkConnection_)
			{
				networkConnectionStatus_ = "network connection restored";
				Logging.writeLogLine(LogLvl.Event, networkConnectionStatus_, null, null);
				didLogLossOfNetworkConnection_=false;
			}
		}

		public bool hasNetworkConnection()
		{
			return !didLogLossOfNetworkConnection_;
		}

		public string getNetworkConnectionStatus()
		{
			return networkConnectionStatus_;
		}

		private bool hasCdsServerConnection()
		{
			return hasInternetConnection();
		}

		private bool hasInternetConnection()
		{
			return true;
		}

		private bool isHttpServerReachable(string url)
		{
			WebRequest r = WebRequest.Create(url);
			try
			{
				// Any exception, including a WebException raised for an HTTP error status, counts
				// as unreachable.
				r.GetResponse().GetResponseStream().Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
