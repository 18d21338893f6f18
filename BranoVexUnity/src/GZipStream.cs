/*
 * Wraps the runtime's System.IO.Compression.GZipStream as a forward-only stream. Reads, writes,
 * Flush and Dispose pass straight to the inner stream, while Length, Position, Seek and SetLength
 * throw NotSupportedException.
 */
using System.IO;

namespace BranoVex.IO.Compression
{
	/// <summary>
	/// How a GZipStream works: the settings archive is only unpacked.
	/// </summary>
	internal enum CompressionMode
	{
		Decompress
	}

	/// <summary>
	/// A gzip stream over another stream; hands on to the runtime's gzip implementation.
	/// </summary>
	internal class GZipStream : Stream
	{
		private readonly System.IO.Compression.GZipStream inner;

		public GZipStream (Stream stream, CompressionMode mode, bool leaveOpen)
		{
			// The inner stream always decompresses, whatever mode is passed. leaveOpen decides
			// whether the source stream survives disposal.
			inner = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress, leaveOpen);
		}

		public override bool CanRead { get { return inner.CanRead; } }
		/// <summary>
		/// Seeking is reported as unavailable to match Seek throwing. Stream.CopyTo needs only
		/// Read.
		/// </summary>
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return inner.CanWrite; } }
		public override long Length { get { throw new System.NotSupportedException(); } }

		public override long Position {
			get { throw new System.NotSupportedException(); }
			set { throw new System.NotSupportedException(); }
		}

		public override int Read (byte[] buffer, int offset, int count)
		{
			return inner.Read(buffer, offset, count);
		}

		public override void Write (byte[] buffer, int offset, int count)
		{
			inner.Write(buffer, offset, count);
		}

		public override void Flush ()
		{
			inner.Flush();
		}

		public override long Seek (long offset, SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		public override void SetLength (long value)
		{
			throw new System.NotSupportedException();
		}

		protected override void Dispose (bool disposing)
		{
			// Disposing the inner stream releases its decompression state. The source stream is
			// closed with it only when leaveOpen was false.
			if(disposing) {
				inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
