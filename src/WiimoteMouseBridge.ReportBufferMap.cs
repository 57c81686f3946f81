/*
 * Keys report buffers by buffer id and routes the session's chunk, allocation and cancel calls to
 * them. A chunk creates its buffer the first time its id is seen. Later chunks must repeat the
 * same total size, chunk size, kind and scale, or they are dropped. TryGetStream returns a stream
 * only for a known id whose chunks have all arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class ReportBufferMap : Dictionary<int, ReportBuffer>
    {
        public ReportBufferMap()
        {
        }


        protected ReportBuffer GetOrCreate(int id, int totalSize, int chunkSize, WiimoteInterop.ChannelType kind, float scale)
        {
            ReportBuffer   buffer;
            if ( !this.TryGetValue(id, out buffer) ) {
                buffer   = new ReportBuffer(id, totalSize, chunkSize, kind, scale);
                Add(id, buffer);
            }
            else if ( (buffer.GetScale() != scale) || (buffer.GetTotalSize() != totalSize) || (buffer.GetChunkSize() != chunkSize) || (buffer.GetKind() != kind) ) {
                return null;
            }
            return buffer;
        }

        internal unsafe void WriteChunk(int id, int totalSize, WiimoteInterop.ChannelType kind, float scale, int chunkSize, int index, byte* data)
        {
            ReportBuffer   buffer   = this.GetOrCreate(id, totalSize, chunkSize, kind, scale);
            if ( buffer != null ) {
                buffer.CopyChunk(index, data);
            }
        }

        internal void Allocate(int id, int totalSize, WiimoteInterop.ChannelType kind, float scale, IntPtr memory)
        {
            // When the id already exists, the existing buffer is kept and is not refilled from
            // memory.
            if ( this.ContainsKey(id) ) {
                using ( NativeMemory2 native = new NativeMemory2() ) {
                    native.Open(memory, (uint)totalSize);
                }
            }
            else {
                Add(id, new ReportBuffer(id, totalSize, kind, scale, memory));
            }
        }

        internal void Release(int id)
        {
            // Unknown ids are ignored.
            if ( this.ContainsKey(id) ) {
                Remove(id);
            }
        }

        internal Stream TryGetStream(int id, out WiimoteInterop.ChannelType kind, out float scale)
        {
            ReportBuffer   buffer;
            if ( TryGetValue(id, out buffer) ) {
                kind    = buffer.GetKind();
                scale   = buffer.GetScale();
                return buffer.GetStream();
            }
            // Not-found defaults are PCM8Bit, zero scale and a null stream. A known but incomplete
            // buffer also returns null, but with its real kind and scale.
            kind    = WiimoteInterop.ChannelType.PCM8Bit;
            scale   = 0;
            return null;
        }
    }
}
