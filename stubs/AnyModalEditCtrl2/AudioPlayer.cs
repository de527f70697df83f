// Stand-in for the ActiveX document editor's audio player (IAudioPlayer). It plays no sound: it
// reads the audio it is given to know its length, and its position, in milliseconds, advances
// with time and speed while it plays, backwards when rewinding. Silence is not detected, so the
// silence speed is only kept.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace AnyModalEditCtrl2Lib
{
	internal class AudioPlayer : IAudioPlayer {
		// Bytes a second of audio that is not WAV (Speex, WMA): a plain 16 kbit/s.
		private const int OTHER_BYTES_PER_SECOND = 2000;

		/// <summary>
		/// One loaded stream: the main audio, or an addendum.
		/// </summary>
		private class Segment {
			internal MemoryStream header_ = new MemoryStream();
			internal long bytes_;
		}

		private ArrayList segments_ = new ArrayList();
		private bool streamingComplete_;
		private bool playing_;
		private double pos_;
		private DateTime updated_;
		private float speed_ = 1.0f;
		private bool rewind_;

		public float PlaybackVolume { get; set; } = 1.0f;
		public float SilenceSpeed { get; set; } = 1.0f;

		public float PlaybackSpeed {
			get { return speed_; }
			set { lock(this) { update(); speed_ = value; } }
		}
		public bool RewindPlayback {
			get { return rewind_; }
			set { lock(this) { update(); rewind_ = value; } }
		}

		/// <summary>
		/// Milliseconds of the segment: downloaded, or as long as its WAV header says, until
		/// streaming is complete.
		/// </summary>
		private int length(Segment segment, bool downloaded) {
			byte[] header = segment.header_.ToArray();
			long bytes = segment.bytes_;
			long bytesPerSecond = OTHER_BYTES_PER_SECOND;
			long dataBytes = 0;
			if(header.Length>=12 && Encoding.ASCII.GetString(header, 0, 4)=="RIFF" && Encoding.ASCII.GetString(header, 8, 4)=="WAVE") {
				// Chunks follow: an id, a length, then the data, padded to an even length; "fmt "
				// has the byte rate at 8. A streamed WAV may give its data length as 0 or -1.
				for(int chunk=12; chunk+8<=header.Length; ) {
					string id = Encoding.ASCII.GetString(header, chunk, 4);
					int size = BitConverter.ToInt32(header, chunk+4);
					if(id=="data") {
						bytes -= chunk+8;
						dataBytes = Math.Max(0, size);
						break;
					}
					if(id=="fmt " && chunk+20<=header.Length) {
						bytesPerSecond = Math.Max(1, BitConverter.ToInt32(header, chunk+16));
					}
					if(size<0 || size>header.Length) {
						break;
					}
					chunk += 8+(size+1)/2*2;
				}
			}
			if(!downloaded && !streamingComplete_) {
				bytes = Math.Max(bytes, dataBytes);
			}
			return (int)(Math.Max(0, bytes)*1000/bytesPerSecond);
		}
		private int length(bool downloaded) {
			int sum = 0;
			foreach(Segment segment in segments_) {
				sum += length(segment, downloaded);
			}
			return sum;
		}
		/// <summary>
		/// Moves the position on by the time since the last update, and stops at either end of
		/// the downloaded audio.
		/// </summary>
		private void update() {
			DateTime now = DateTime.UtcNow;
			if(playing_) {
				pos_ += (now-updated_).TotalMilliseconds*speed_*(rewind_ ? -1 : 1);
				int end = length(true);
				if(rewind_ ? pos_<=0 : pos_>=end) {
					pos_ = Math.Max(0, Math.Min(pos_, end));
					playing_ = false;
				}
			}
			updated_ = now;
		}

		public void PlaybackStart() {
			lock(this) {
				update();
				playing_ = true;
			}
		}
		public void PlaybackStop() {
			lock(this) {
				update();
				playing_ = false;
			}
		}
		public bool IsPlaying() {
			lock(this) {
				update();
				return playing_;
			}
		}
		public int GetPlaybackPos() {
			lock(this) {
				update();
				return (int)pos_;
			}
		}
		public void SetPlaybackPos(int pos) {
			lock(this) {
				update();
				pos_ = Math.Max(0, Math.Min(pos, length(true)));
			}
		}
		/// <summary>
		/// No more audio comes: the length is now what was downloaded.
		/// </summary>
		public void AudioStreamingComplete() {
			lock(this) {
				streamingComplete_ = true;
			}
		}
		public int GetPlaybackLengthDownloaded() {
			lock(this) {
				return length(true);
			}
		}
		public int GetPlaybackLength() {
			lock(this) {
				return length(false);
			}
		}

		/// <summary>
		/// Replaces the audio with the stream's, which is read to its end in the background as
		/// it downloads.
		/// </summary>
		public void LoadAudioFromStream(object stream) {
			lock(this) {
				clear();
			}
			LoadAddendumAudioFromStream(stream);
		}
		/// <summary>
		/// Appends the stream's audio after the audio loaded so far.
		/// </summary>
		public void LoadAddendumAudioFromStream(object stream) {
			Segment segment = new Segment();
			lock(this) {
				segments_.Add(segment);
			}
			Thread reader = new Thread(delegate() {
				byte[] buffer = new byte[4096];
				try {
					for(int n; (n = Streams.read(stream, buffer))>0; ) {
						lock(this) {
							if(segment.header_.Length<buffer.Length) {
								segment.header_.Write(buffer, 0, n);
							}
							segment.bytes_ += n;
						}
					}
				} catch(Exception) {
					// A stream closed while it is read ends the reading.
				}
			});
			reader.IsBackground = true;
			reader.Start();
		}
		internal void clear() {
			lock(this) {
				segments_ = new ArrayList();
				streamingComplete_ = false;
				playing_ = false;
				pos_ = 0;
			}
		}
	}

	/// <summary>
	/// Reads and writes the streams handed to the editor: a COM IStream, as the client's
	/// ManagedIStream is, or a .NET Stream.
	/// </summary>
	internal class Streams {
		internal static int read(object stream, byte[] buffer) {
			ComTypes.IStream com = stream as ComTypes.IStream;
			if(com==null) {
				return ((Stream)stream).Read(buffer, 0, buffer.Length);
			}
			IntPtr count = Marshal.AllocHGlobal(4);
			try {
				Marshal.WriteInt32(count, 0);
				com.Read(buffer, buffer.Length, count);
				return Marshal.ReadInt32(count);
			} finally {
				Marshal.FreeHGlobal(count);
			}
		}
		internal static byte[] readAll(object stream) {
			MemoryStream result = new MemoryStream();
			byte[] buffer = new byte[4096];
			for(int n; (n = read(stream, buffer))>0; ) {
				result.Write(buffer, 0, n);
			}
			return result.ToArray();
		}
		internal static void write(object stream, byte[] data) {
			ComTypes.IStream com = stream as ComTypes.IStream;
			if(com==null) {
				((Stream)stream).Write(data, 0, data.Length);
				return;
			}
			IntPtr count = Marshal.AllocHGlobal(4);
			try {
				com.Write(data, data.Length, count);
			} finally {
				Marshal.FreeHGlobal(count);
			}
		}
	}
}
