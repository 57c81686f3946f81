/*
 * Rebuilds one report payload as a byte array, either from numbered chunks written one at a time
 * or in one copy from native memory. The chunk count is the total size divided by the chunk size,
 * rounded up. The buffer is complete once received chunks equal that count, and only then does
 * GetStream return data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class ReportBuffer
    {
        protected int    Id;
        protected int    ChunkSize;
        protected int    ChunkCount;
        protected int    TotalSize;
        protected int    ChunksReceived;
        protected float  Scale;
        protected WiimoteInterop.ChannelType     Kind;

        protected byte[] Buffer;
        

        internal ReportBuffer(int id, int totalSize, int chunkSize, WiimoteInterop.ChannelType kind, float scale)
        {
            Id          = id;
            TotalSize   = totalSize;
            Buffer      = new byte[totalSize];
            Kind        = kind;
            ChunkSize   = chunkSize;
            // Rounds up: 1000 bytes in 300-byte chunks gives 3, then 3*300=900 is less than 1000,
            // so the count becomes 4.
            ChunkCount  = totalSize / ChunkSize;
            if ( (ChunkCount * ChunkSize) < totalSize ) {
                ChunkCount++;
            }
            Scale   = scale;
        }

        /// <summary>
        /// The memory-backed form counts as one chunk already received, so IsComplete is true at
        /// once.
        /// </summary>
        internal ReportBuffer(int id, int totalSize, WiimoteInterop.ChannelType kind, float scale, IntPtr memory)
        {
            Id          = id;
            TotalSize   = totalSize;
            Buffer      = new byte[totalSize];
            Kind        = kind;
            ChunkSize   = totalSize;
            ChunkCount  = 1;
            ChunksReceived   = 1;
            Scale       = scale;
            using ( NativeMemory2 native = new NativeMemory2() ) {
                native.Open(memory, (uint)TotalSize);
                native.CopyTo(memory, Buffer);
            }
        }


        /// <summary>
        /// The last chunk holds the remainder: with 1000 bytes in 300-byte chunks, index 3 gets
        /// 1000 % 300 = 100 bytes. An exact multiple gives a full-length last chunk instead.
        /// </summary>
        protected int GetChunkLength(int index)
        {
            int   length   = ChunkSize;
            if ( index == (ChunkCount - 1) ) {
                length   = TotalSize % ChunkSize;
                if ( length == 0 ) {
                    length   = ChunkSize;
                }
            }
            return length;
        }

        internal unsafe void CopyChunk(int index, byte* data)
        {
            // Indexes at or past ChunkCount are ignored. A repeated index is counted again, so
            // ChunksReceived counts calls, not distinct chunks.
            if ( index < ChunkCount ) {
                Marshal.Copy((IntPtr)data, Buffer, (index * ChunkSize), this.GetChunkLength(index));
                ChunksReceived++;
            }
        }

        /// <summary>
        /// Each call returns a new MemoryStream rewound to position 0; it returns null while chunks
        /// are still missing.
        /// </summary>
        internal Stream GetStream()
        {
            if ( this.IsComplete() ) {
                MemoryStream   stream   = new MemoryStream(TotalSize);
                stream.Write(Buffer, 0, TotalSize);
                stream.Position   = 0;
                return stream;
            }
            return null;
        }

        internal bool IsComplete()
        {
            return (ChunkCount == ChunksReceived);
        }

        internal WiimoteInterop.ChannelType GetKind()
        {
            return Kind;
        }

        internal float GetScale()
        {
            return Scale;
        }

        internal int GetTotalSize()
        {
            return TotalSize;
        }

        internal int GetChunkSize()
        {
            return ChunkSize;
        }
    }
}
