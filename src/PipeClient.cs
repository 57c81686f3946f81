/*
 * Connects to a named pipe, hands the handle to a BackgroundFileChannel on a dedicated thread, and
 * reports the connect, each received message and the disconnect through three handler lists.
 * Connect opens the handle and starts ReadLoop. The client counts as connected once ReadLoop has
 * stored the channel in pipeReader while readerThread is set. Send and SendText write through that
 * same channel. Stop, or the finalizer, aborts the thread, whose finally block releases the
 * channel and the handle.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Client of a Windows named pipe with one background reader thread; handlers are raised on that
/// thread, or marshalled to syncTarget when one is given.
/// </summary>
internal class PipeClient
{
    internal delegate void   ConnectedHandler(PipeClient sender);
    internal delegate void   DisconnectedHandler(PipeClient sender);
    internal delegate void   DataReceivedHandler(PipeClient sender, byte[] bytes, int nBytesReceived);

    private   DataReceivedHandler _eventMessageReceived = null;
    private   ConnectedHandler    _eventValidateConnection = null;
    private   DisconnectedHandler _eventInvalidateConnection = null;
    protected int		     bufferSize;
    protected Control	     syncTarget;

    protected string		 pipeName;

    protected BackgroundFileChannel pipeReader;
    protected SafeFileHandle    pipeHandle;
    protected Thread		    readerThread;

    internal PipeClient(string tagName, int maxLength, Control messengerControl)
    {
        // The send limit is maxLength plus four bytes. For example, maxLength 100 lets Send accept
        // up to 104 bytes.
        bufferSize   = maxLength + 4;
        // GetPipePath adds the pipe prefix unless the name already starts with a backslash.
        pipeName = tagName;  // Name should not yet be qualified with the system prefix!
        syncTarget = messengerControl;
    }

    /// <summary>
    /// Synchronized locks the instance, so the handler lists change one at a time across threads.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddDataReceived(DataReceivedHandler handler)
    {
        _eventMessageReceived += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveDataReceived(DataReceivedHandler handler)
    {
        _eventMessageReceived -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddConnected(ConnectedHandler handler)
    {
        _eventValidateConnection += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveConnected(ConnectedHandler handler)
    {
        _eventValidateConnection -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddDisconnected(DisconnectedHandler handler)
    {
        _eventInvalidateConnection += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveDisconnected(DisconnectedHandler handler)
    {
        _eventInvalidateConnection -= handler;
    }

    ~PipeClient()
    {
        Stop();
    }

    protected virtual void OnDataReceived(byte[] msg, int nBytesRead) {
        if (_eventMessageReceived != null) {
            // Control.Invoke runs the handlers on the control's thread and blocks the reader
            // thread until they return, so no further data is read meanwhile.
            if(syncTarget != null)
                syncTarget.Invoke(_eventMessageReceived, new object[] {this, msg, nBytesRead});
            else
                _eventMessageReceived(this, msg, nBytesRead);
        }
    }

    protected virtual void OnConnected() {
        if (_eventValidateConnection != null) {
            if(syncTarget != null)
                syncTarget.Invoke(_eventValidateConnection, new object[] {this});
            else
                _eventValidateConnection(this);
        }
    }

    protected virtual void OnDisconnected() {
        if (_eventInvalidateConnection != null) {
            if(syncTarget != null)
                syncTarget.Invoke(_eventInvalidateConnection, new object[] {this});
            else
                _eventInvalidateConnection(this);
        }
    }


    protected void ReadLoop()
    {
        // Works on local copies so that cleanup releases this loop's own objects even if the
        // fields are replaced.
        SafeFileHandle handle = pipeHandle;
        BackgroundFileChannel reader = null;
        try
        {
            // and we enter a read loop from the handle to which we can attach at most one reader.
            pipeReader = reader = new BackgroundFileChannel(handle, bufferSize, true);
            // This is raised after pipeReader is set, so IsConnected is already true inside the
            // connected handlers.
            OnConnected();
            try
            {
                byte[] bytes;
                bool bSuccess = false;
                while(true)
                {
                    try
                    {
                        bSuccess  = pipeReader.TryReceive(out bytes);
                    }
                    catch {
                        // if we get an error here, we should stop waiting.
                        break;
                    }
                    // A false result or an exception from TryReceive ends the loop. OnDisconnected
                    // then runs in the finally block even if a handler threw.
                    if(!bSuccess) break;
                    OnDataReceived(bytes, bytes.Length);
                }
            }
            finally
            {
                OnDisconnected();
            }
        }
        finally
        {
            reader.Stop();
            reader.Dispose();
            // Each field is cleared only if it still holds this loop's object, so values set by a
            // later connection are not wiped.
            Interlocked.CompareExchange(ref pipeReader, null, reader);
            handle.Close();
            handle.Dispose();
            Interlocked.CompareExchange(ref pipeHandle, null, handle);
            Interlocked.CompareExchange(ref readerThread, null, Thread.CurrentThread);
        }
    }

    internal bool Stop()
    {
        if(IsConnected())
        {
            // Aborting raises ThreadAbortException in ReadLoop, whose finally blocks then raise
            // the disconnect and release the channel and the handle.
            readerThread.Abort();
            readerThread = null;
            return true;
        }
        return false;
    }

    internal bool Connect(bool waitForConnection)
    {
        if(!this.IsConnected())
        {
            pipeHandle = NativeMemory.CreateFile(GetPipePath(), 0xC0000000u, 0u, IntPtr.Zero, 3u, 0x40000000u, IntPtr.Zero);
            // On failure the invalid handle is disposed and the field is cleared, leaving the
            // client unconnected.
            if(pipeHandle.IsInvalid)
            {
                pipeHandle.Dispose();
                pipeHandle= null;
                return false;
            }
            readerThread = new Thread(ReadLoop);
            readerThread.Start();
            if(waitForConnection)
            {
                // Polls every 100 ms until ReadLoop has set pipeReader, or until the thread has
                // already ended and cleared readerThread.
                while(!IsConnected() && (readerThread != null))
                    Thread.Sleep(100);
                return (IsConnected());
            }
            return true;
        }
        // When already connected, returns true without opening another handle.
        return true;
    }

    internal virtual bool Send(byte[] bytes, int nBytes)
    {
        if (IsConnected())
        {
            // Lengths above BufferSize throw. A shorter nBytes copies the first nBytes bytes into
            // a new array through Array.Resize, leaving the caller's array unchanged.
            if (nBytes > BufferSize())
            {
                throw new PipeCommFailureException();
            }
            if (nBytes < bytes.Length)
            {
                Array.Resize(ref bytes, nBytes);
            }
            return pipeReader.TrySend(new byte[][] { bytes });
        }
        return false;
    }

    internal virtual bool SendText(string message)
    {
        // ASCIIEncoding replaces each character outside ASCII with '?', so the byte count equals
        // the string length.
        System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
        byte[] bytes = enc.GetBytes(message);
        return Send(bytes, bytes.Length);
    }

    internal int BufferSize()
    {
        return bufferSize;
    }

    internal bool IsConnected()
    {
        return pipeReader != null && readerThread != null;
    }

    internal string PipeName()
    {
        return pipeName;
    }

    internal string GetPipePath()
    {
        // A name starting with a backslash is taken as a full path; otherwise "pipe" becomes
        // \\.\Pipe\pipe. An empty name makes Substring throw.
        if(this.pipeName.Substring(0, 1) == @"\")
            return pipeName;
        return @"\\.\Pipe\" + pipeName;
    }
}
