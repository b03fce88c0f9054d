using System;
using System.IO;

namespace RalreLia.Shared.Assets
{
    /// <summary>
    /// Read-only pass-through over another stream that reports the running count of bytes read
    /// after every read, so an upload can show its progress. The inner stream is not disposed.
    /// </summary>
    public class ChunkedStream : Stream
    {
        private readonly Stream _inner;
        private readonly Action<long> _progress;
        private long _transferred;

        public ChunkedStream(Stream inner, Action<long> progress)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _progress = progress;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = _inner.Read(buffer, offset, count);
            if (read > 0)
            {
                _transferred += read;
                _progress?.Invoke(_transferred);
            }

            return read;
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => _inner.Length;

        public override long Position
        {
            get => _inner.Position;
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
