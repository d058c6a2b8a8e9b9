using System;

namespace CymeNia.Common.IO
{
    public sealed class BytesWrittenEventArgs : EventArgs
    {
        public long StreamPosition { get; }

        public BytesWrittenEventArgs(long streamPosition)
        {
            StreamPosition = streamPosition;
        }
    }
}
