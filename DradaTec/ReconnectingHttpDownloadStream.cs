/*
 * Downloads an HTTP resource into memory in chunks while a reader consumes it through a read-only
 * Stream, and can reconnect from the current offset after a pause. Each downloadNextChunk call
 * opens a request with a startByte parameter if no connection is open. It reads up to 4096 bytes,
 * appends them to the memory buffer and signals waiting readers. Read blocks until enough bytes
 * have arrived, the download is complete, or the stream was closed or stopped. Shared buffer state
 * is guarded by locking on the instance.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using DradeRo;

namespace DradaTec {
    public class ReconnectingHttpDownloadStream : ThrottledStream {
		AutoResetEvent moreDataArrivedSignal_=new AutoResetEvent(false);
		private string url_;
		private NetworkCredential credential_;
		private WebRequest downloadRequest_;
		private WebResponse downloadResponse_;
		private Stream downloadStream_;
		private byte [] buf=new byte[4096];
		/// <summary>
		/// Every downloaded byte is kept here. Position marks the write end, which equals the
		/// number of bytes downloaded so far.
		/// </summary>
		private MemoryStream memoryStream_=new MemoryStream(100000);
		private bool cancelled_;
		private bool isDownloadComplete_;
		/// <summary>
		/// The reader's offset within memoryStream_.
		/// </summary>
		private int bytesRead_;

		public ReconnectingHttpDownloadStream(string url, NetworkCredential credential) {
			url_=url;
			credential_=credential;
		}

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override bool CanWrite {
			get { return false; }
		}

		public override void Flush() {
		}

		public override long Length {
			// Reports only the bytes downloaded so far, not the resource's full size.
			get { return memoryStream_.Position; }
		}

		public override long Position {
			get { return bytesRead_; }
			set { bytesRead_=(int) value; }
		}

    public override int Read(byte [] buffer, int offset, int count) {
      int wanted=count;
      int available=0;

      while (true) {
        bool complete;
				lock(this) {
          // For example, 10000 bytes downloaded and 6000 already read gives 4000 available.
          available=(int) (memoryStream_.Position-bytesRead_);
          complete=isDownloadComplete_;
        }
        if ( complete || available>=wanted || cancelled_)
          break;

        // Released by each chunk write, by Close and by stopDownload.
        moreDataArrivedSignal_.WaitOne();
      }

			lock(this) {
        // After completion or cancellation this can be fewer than requested. Returning 0 tells the
        // caller there is no more data.
        int n=Math.Min(wanted, available);

        // GetBuffer returns the underlying array without a copy. Only indices below Position hold
        // data.
        byte [] bufr=memoryStream_.GetBuffer();

				Array.Copy(bufr, bytesRead_, buffer, offset, n);
				bytesRead_+=n;
				return n;
			}
     }

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException();
		}
		
		public override void SetLength(long value) {
            throw new NotSupportedException();
		}		

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException();
		}
		
		public override void Close() {
			lock(this) {
				cancelled_=true;
				moreDataArrivedSignal_.Set();
			}
			base.Close();
		}

		public override bool isDownloadComplete() {
			return isDownloadComplete_;
		}
		
		public int getBytesDownloaded() {
			int r;
			lock(this) {
				r=(int) memoryStream_.Position;
			}
			return r;
		}

		public override void downloadNextChunk() {
			if (downloadStream_==null) {
				// The resume point: after 8192 bytes, a reconnect asks for startByte=8192.
				int startByte=(int) memoryStream_.Position;

				string url=url_+"&startByte="+startByte;

				Logging.writeLogLine("starting http streaming from "+url);
				downloadRequest_=WebRequest.Create(url); 
				downloadRequest_.Credentials=credential_;
				downloadRequest_.PreAuthenticate=true;
				downloadResponse_=downloadRequest_.GetResponse();

				// Any status other than 200 aborts this chunk with an exception.
				if (downloadResponse_ is HttpWebResponse && ((HttpWebResponse) downloadResponse_).StatusCode!=HttpStatusCode.OK)
					throw new Exception("downloadResponse_.StatusCode!=OK");

				downloadStream_=downloadResponse_.GetResponseStream();
			}

			int readLength=0;
			try {
				readLength=downloadStream_.Read(buf, 0, buf.Length);
				// A single zero-byte read is retried once before it is taken as the end of data.
				if (readLength==0)
					readLength=downloadStream_.Read(buf, 0, buf.Length);
			} catch (Exception e) {
				lock(this) {
					// After cancellation, read errors are swallowed and no data is added.
					if (cancelled_)
						return;
				}
				// Dropping the connection makes the next downloadNextChunk call reconnect at the
				// current offset.
				pauseDownload();
				throw e;
			}

			if (readLength==0) {
				isDownloadComplete_=true;
				Logging.writeLogLine("completed http streaming from "+url_+": byteN="+memoryStream_.Length);
			}

			lock(this) {
				// On completion zero bytes are written, but the signal still wakes readers so they
				// see isDownloadComplete_.
				memoryStream_.Write(buf, 0, readLength);
				moreDataArrivedSignal_.Set(); // wake up reads
			}
		}
		
		public override void pauseDownload() {
			if (downloadStream_!=null) {
				// The request is aborted before the stream and response are closed.
				downloadRequest_.Abort();
				downloadStream_.Close();
				downloadResponse_.Close();
				downloadStream_=null;
				downloadResponse_=null;
				downloadRequest_=null;
        Logging.writeLogLine("pause http streaming from "+url_);
			}
		}

		public override void stopDownload() {
			pauseDownload();
			cancelled_=true;
			moreDataArrivedSignal_.Set();
		}
	}
}
