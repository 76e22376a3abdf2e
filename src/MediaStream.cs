using lodatawinrt;
using SAP.Data.OData.Store;
using System;
using System.IO;
using Windows.Web.Http;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// Forward-only, read-only stream over a StreamResult. Seek, Length, Position, SetLength and
    /// Write all throw NotSupportedException.
    /// </summary>
    internal class MediaStream : Stream, IDisposable
    {
        private StreamResult result;
        private Response response;
        private bool hasMore;

        /// <summary>
        /// Disposing this stream closes both result and resp.
        /// </summary>
        public MediaStream(StreamResult result, Response resp)
        {
            this.result = result;
            this.response = resp;
            this.hasMore = true;
        }

        // First parameter is the byte buffer.
        // Second parameter is the byte buffer offset.
        // Third parameter is number of bytes (after offset) to read.
        // Method returns a count of bytes read into buffer (0 = none).
        // Notice that the count returned could be less than the count requested.
        // When you read a stream continually until 0 (zero) bytes are returned.
        // End-of-stream is indicated by using a Read() method. No more bytes available.
        public override int Read(byte[] buffer, int offset, int count)
        {
            // After a zero-byte chunk has been seen, later reads return 0 without calling the
            // StreamResult again.
            if (!this.hasMore) return 0;

            ulong bytesCopied = result.ReadNextChunk(buffer, offset, count);
            this.hasMore = bytesCopied != 0;
            return (int)bytesCopied;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long len)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
            // nop.
        }

        // The destructor will be called when the object is garbage collected...
        ~MediaStream()
        {
            Dispose(false);
        }

        // Add a Dispose() override method...
        protected override void Dispose(bool disposing)
        {
            // The finalizer passes false, so the StreamResult and Response are closed only through
            // an explicit Dispose.
            if (disposing)
            {
                if(result != null) {
                    result.Close();
                    response.Close();
                }
            }
        }
    }
}
