using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DradeRo;

namespace Communicator2 {

	/// <summary>
	/// Hands a .NET stream to the editor control as the COM IStream its stream methods take
	/// (snapshots, audio). Close and Dispose close the wrapped stream, but not a job download's
	/// audio stream (ThrottledStream): the job keeps that for its next load, and JobDownload ends it
	/// (when complete, or cancelled as the job leaves the list). Copying, regions, transactions and
	/// clones are not supported.
	/// </summary>
	public class ManagedIStream : IStream, IDisposable {
		private Stream stream_;
		// Each load reads a job download's stream from its start, at its own position.
		private long position_;

		public ManagedIStream(Stream s) {
			stream_ = s;
		}

		public void Close() {
			if (!(stream_ is ThrottledStream)) {
				stream_.Close();
			}
		}

		void IDisposable.Dispose() {
			Close();
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead) {
			if (stream_ is ThrottledStream) {
				stream_.Position = position_;
			}
			int read = stream_.Read(pv, 0, cb);
			position_ += read;
			if (pcbRead != IntPtr.Zero) {
				Marshal.WriteInt32(pcbRead, read);
			}
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten) {
			stream_.Write(pv, 0, cb);
			if (pcbWritten != IntPtr.Zero) {
				Marshal.WriteInt32(pcbWritten, cb);
			}
		}

		/// <summary>
		/// The COM origins STREAM_SEEK_SET, _CUR and _END are 0, 1 and 2, as in SeekOrigin.
		/// </summary>
		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) {
			long position = stream_.Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (plibNewPosition != IntPtr.Zero) {
				Marshal.WriteInt64(plibNewPosition, position);
			}
		}

		public void SetSize(long libNewSize) {
			stream_.SetLength(libNewSize);
		}

		public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) {
			throw new NotSupportedException("ManagedIStream.CopyTo");
		}

		public void Commit(int grfCommitFlags) {
			stream_.Flush();
		}

		public void Revert() {
		}

		public void LockRegion(long libOffset, long cb, int dwLockType) {
			throw new NotSupportedException("ManagedIStream.LockRegion");
		}

		public void UnlockRegion(long libOffset, long cb, int dwLockType) {
			throw new NotSupportedException("ManagedIStream.UnlockRegion");
		}

		public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) {
			pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
			pstatstg.type = 2; // STGTY_STREAM
			pstatstg.cbSize = stream_.CanSeek ? stream_.Length : 0;
		}

		public void Clone(out IStream ppstm) {
			throw new NotSupportedException("ManagedIStream.Clone");
		}
	}
}
