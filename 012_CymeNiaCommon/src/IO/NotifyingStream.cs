using System;
using System.IO;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.IO
{
    /// <summary>
    /// Passes every call to the wrapped stream and raises BytesWritten after each write, with the
    /// position the write reached.
    /// </summary>
    public class NotifyingStream : Stream
    {
        private readonly Stream _stream;

        public event EventHandler<BytesWrittenEventArgs> BytesWritten;

        public NotifyingStream(Stream stream)
        {
            _stream = stream;
        }

        public override bool CanRead => _stream.CanRead;

        public override bool CanSeek => _stream.CanSeek;

        public override bool CanWrite => _stream.CanWrite;

        public override long Length => _stream.Length;

        public override long Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
            BytesWritten.RaiseEvent(this, new BytesWrittenEventArgs(_stream.Position));
        }
    }
}
