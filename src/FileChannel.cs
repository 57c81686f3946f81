using System.Threading;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// One client connection on a pipe server; holds at most one pending request and one worker thread.
/// </summary>
internal sealed class FileChannel
{
    protected PipeServer Host;
    protected int ChannelId;
    protected SafeFileHandle FileHandle;
    protected BackgroundFileChannel Request;
    protected Thread Worker;

    internal FileChannel(PipeServer host, int channelId, SafeFileHandle fileHandle) { Host = host; ChannelId = channelId; FileHandle = fileHandle; Request = null; Worker = null; }
    /// <summary>
    /// Returns false when no worker is set; afterwards the slot is empty, so SetWorker can accept a
    /// new thread.
    /// </summary>
    internal bool StopWorker() { if (Worker != null) { Worker.Abort(); Worker = null; return true; } return false; }
    internal void WriteBuffer(byte[] buffer, int count) { Host.SendBytes(this, buffer, count); }
    /// <summary>
    /// The channel argument is ignored; text always goes out for this channel.
    /// </summary>
    internal void SendCommand(FileChannel channel, string text) { Host.SendText(this, text); }
    internal int GetChannelId() { return ChannelId; }
    internal SafeFileHandle GetFileHandle() { return FileHandle; }
    internal BackgroundFileChannel GetRequest() { return Request; }
    /// <summary>
    /// Only an empty slot accepts a request; a second call throws.
    /// </summary>
    internal void SetRequest(BackgroundFileChannel request) { if (Request == null) { Request = request; return; } throw new DefaultProfileIndex(); }
    internal Thread GetWorker() { return Worker; }
    internal void SetWorker(Thread worker) { if (Worker == null) { Worker = worker; return; } throw new ThreadAlreadySetException(); }
}
