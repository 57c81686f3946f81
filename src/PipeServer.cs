#region

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;

#endregion

/// <summary>
/// Provides communication between multiple clients and a single server through a named pipe.
/// </summary>
internal class PipeServer
{
    #region Delegates

    /// <summary>
    /// Handlers run on the SyncControl's UI thread when one was given, otherwise on the pipe worker
    /// thread.
    /// </summary>
    internal delegate void ClientDisconnectedHandler(PipeServer Sender, FileChannel Pipe);

    internal delegate void DataReceivedHandler(PipeServer Sender, FileChannel Pipe, byte[] Message, int Length);

    internal delegate void ClientConnectedHandler(PipeServer Sender, FileChannel Pipe);

    #endregion

    #region Private members

    private DataReceivedHandler dataReceived;

    private ClientConnectedHandler clientConnected;

    private ClientDisconnectedHandler clientDisconnected;

    #endregion

    #region Protected members

    /// <summary>
    /// Contains the size of the buffer used to communicate with the clients.
    /// </summary>
    protected int BufferSize;

    /// <summary>
    /// Contains the control used to invoke the events, or <c>null</c> if the calling thread should be used.
    /// </summary>
    protected Control SyncControl;

    /// <summary>
    /// Contains the name of the named pipe.
    /// </summary>
    protected string PipeName;

    /// <summary>
    /// Contains the thread waiting for connections.
    /// </summary>
    protected Thread listenThread;

    /// <summary>
    /// Contains the connected clients by their identifier.
    /// </summary>
    protected Dictionary<int, FileChannel> Clients;

    /// <summary>
    /// Contains a value indicating whether the component is waiting for connections from clients or not.
    /// </summary>
    protected bool listening;

    /// <summary>
    /// Contains the number for the next communication pipe.
    /// </summary>
    protected int nextId = 1;

    #endregion

    #region Constructors

    /// <summary>
    /// Four extra bytes are added to the requested size; e.g. 512 becomes a 516 byte pipe buffer,
    /// and SendText checks against this larger value.
    /// </summary>
    internal PipeServer(string pipeName, int bufferSize, Control syncControl)
    {
        PipeName = pipeName;
        BufferSize = bufferSize + 4;
        SyncControl = syncControl;
        Clients = new Dictionary<int, FileChannel>();
    }

    #endregion

    #region Event registration

    /// <summary>
    /// Synchronized so handlers can be added or removed from any thread without losing a concurrent
    /// change to the delegate.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddDataReceived(DataReceivedHandler Handler)
    {
        dataReceived += Handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveDataReceived(DataReceivedHandler Handler)
    {
        dataReceived -= Handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddClientConnected(ClientConnectedHandler Handler)
    {
        clientConnected += Handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveClientConnected(ClientConnectedHandler Handler)
    {
        clientConnected -= Handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddClientDisconnected(ClientDisconnectedHandler Handler)
    {
        clientDisconnected += Handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveClientDisconnected(ClientDisconnectedHandler Handler)
    {
        clientDisconnected -= Handler;
    }

    #endregion

    #region Destructor

    /// <summary>
    /// Releases the resources used by this object.
    /// </summary>
    ~PipeServer()
    {
        Stop();
    }

    #endregion

    #region Event raisers

    /// <summary>
    /// Notifies the registered handlers that a message was received from a client.
    /// </summary>
    /// <param name="Pipe">The client that sent the message.</param>
    /// <param name="Bytes">The message sent by the client.</param>
    /// <param name="Length">The length of the message sent by the client.</param>
    protected virtual void OnDataReceived(FileChannel Pipe, byte[] Bytes, int Length)
    {
        // Invoke blocks the worker until the UI thread has handled the message, so messages from
        // one client are handled in order.
        if (dataReceived != null)
        {
            if (SyncControl == null)
            {
                dataReceived(this, Pipe, Bytes, Length);
            }
            else
            {
                SyncControl.Invoke(dataReceived, this, Pipe, Bytes, Length);
            }
        }
    }

    /// <summary>
    /// Notifies the registered handlers that a client has connected.
    /// </summary>
    protected virtual void OnClientConnected(FileChannel Pipe)
    {
        if (clientConnected != null)
        {
            if (SyncControl == null)
            {
                clientConnected(this, Pipe);
            }
            else
            {
                SyncControl.Invoke(clientConnected, this, Pipe);
            }
        }
    }

    /// <summary>
    /// Notifies the registered handlers that the connection to a client has ended.
    /// </summary>
    protected virtual void OnClientDisconnected(FileChannel Pipe)
    {
        if (clientDisconnected != null)
        {
            if (SyncControl == null)
            {
                clientDisconnected(this, Pipe);
            }
            else
            {
                SyncControl.Invoke(clientDisconnected, this, Pipe);
            }
        }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Always returns true; the worker's own cleanup removes the client and raises the disconnect
    /// event.
    /// </summary>
    internal bool DisconnectClient(FileChannel Pipe)
    {
        Pipe.StopWorker();
        return true;
    }

    /// <summary>
    /// Starts waiting for client connections.
    /// </summary>
    /// <returns><c>false</c> if the server was already listening.</returns>
    internal bool Start2()
    {
        // Returns false without starting a second listener if one is already running.
        if (IsListening() == false)
        {
            listening = true;
            nextId = 1;
            listenThread = new Thread(delegate()
                                          {
                                              try
                                              {
                                                  // Each pass creates a fresh pipe instance and blocks
                                                  // until a client connects, so one instance serves
                                                  // one client; up to 255 instances may exist.
                                                  while (true)
                                                  {
                                                      SafeFileHandle Handle = NativeMemory.CreateNamedPipe(GetFullPipeName(), 0x40000003u /* PIPE_ACCESS_DUPLEX | FILE_FLAG_OVERLAPPED */, 0 /* PIPE_TYPE_BYTE | PIPE_READMODE_BYTE | PIPE_WAIT */, 255, (uint) BufferSize, (uint) BufferSize, 0, IntPtr.Zero);
                                                      if (Handle.IsInvalid)
                                                      {
                                                          // A failed pipe creation ends the listener, and the
                                                          // finally resets the listening flag so Start2 can be
                                                          // called again.
                                                          return;
                                                      }
                                                      try
                                                      {
                                                          int Result = NativeMemory.ConnectNamedPipe(Handle, IntPtr.Zero);
                                                          // A zero result without an already-connected client means
                                                          // the connect failed; the handle is dropped and the loop
                                                          // waits with a new instance.
                                                          if (Result == 0 && Marshal.GetLastWin32Error() != 535 /* ERROR_PIPE_CONNECTED */)
                                                          {
                                                              Handle.Close();
                                                              Handle.Dispose();
                                                          }
                                                          else
                                                          {
                                                              FileChannel NewPipe = new FileChannel(this, nextId, Handle);
                                                              // Ownership of the handle passes to the channel,
                                                              // which closes it when its worker ends.
                                                              Handle = null;
                                                              nextId = nextId + 1;
                                                              NewPipe.SetRequest(new BackgroundFileChannel(NewPipe.GetFileHandle(), BufferSize, true));
                                                              lock (Clients)
                                                              {
                                                                  // Clients is locked because worker threads remove
                                                                  // entries concurrently.
                                                                  Clients.Add(NewPipe.GetChannelId(), NewPipe);
                                                              }
                                                              NewPipe.SetWorker(new Thread(ServeClient));
                                                              NewPipe.GetWorker().Start(NewPipe);
                                                          }
                                                      }
                                                      catch
                                                      {
                                                          return;
                                                      }
                                                  }
                                              }
                                              finally
                                              {
                                                  // Runs on any exit, including the abort from Stop,
                                                  // so IsListening reports correctly afterwards.
                                                  listening = false;
                                              }
                                          });
            listenThread.Start();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes any active connection.
    /// </summary>
    internal bool Stop()
    {
        // Does nothing and returns false when the server is not listening.
        if (IsListening())
        {
            // Provoke a dummy connect to release the thread blocked waiting for a connection.
            List<FileChannel> Pipes;
            lock (Clients)
            {
                Pipes = new List<FileChannel>(Clients.Values);
                foreach (FileChannel Pipe in Pipes)
                {
                    Pipe.StopWorker();
                }
                listenThread.Abort();
                // Opening a client connection releases a listener still blocked in
                // ConnectNamedPipe.
                PipeExists();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Queues the byte data for the specified connection.
    /// </summary>
    internal virtual void SendBytes(FileChannel Pipe, byte[] Bytes, int Length)
    {
        lock (Clients)
        {
            Pipe.GetRequest().TrySend(new byte[][] {Bytes});
        }
    }

    /// <summary>
    /// Text is encoded as ASCII; a message longer than the pipe buffer throws instead of being
    /// sent.
    /// </summary>
    internal virtual void SendText(FileChannel Pipe, string Text)
    {
        ASCIIEncoding Encoding = new ASCIIEncoding();
        byte[] TextBytes = Encoding.GetBytes(Text);
        if (TextBytes.Length > GetBufferSize())
        {
            throw (new MessageTooLongException());
        }
        SendBytes(Pipe, TextBytes, TextBytes.Length);
    }

    /// <summary>
    /// The lock is held while queuing to every client, so no client joins or leaves mid-broadcast.
    /// </summary>
    internal virtual void Broadcast(byte[] Bytes, int Length)
    {
        lock (Clients)
        {
            foreach (FileChannel Pipe in Clients.Values)
            {
                SendBytes(Pipe, Bytes, Length);
            }
        }
    }

    internal virtual void BroadcastText(string Text)
    {
        ASCIIEncoding Encoding = new ASCIIEncoding();
        byte[] TextBytes = Encoding.GetBytes(Text);
        Broadcast(TextBytes, TextBytes.Length);
    }

    internal Dictionary<int, FileChannel> GetClients()
    {
        return Clients;
    }

    internal int GetBufferSize()
    {
        return BufferSize;
    }

    internal string GetPipeName()
    {
        return PipeName;
    }

    /// <summary>
    /// Names not starting with a backslash get the local pipe prefix; names that already start with
    /// one are used as given.
    /// </summary>
    internal string GetFullPipeName()
    {
        if (PipeName.Substring(0, 1) != "\\")
        {
            return "\\\\.\\Pipe\\" + PipeName;
        }
        return PipeName;
    }

    internal bool IsListening()
    {
        return listening;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Opens and closes a client connection to the pipe.
    /// </summary>
    /// <returns>A <c>Boolean</c> indicating whether the pipe could be opened.</returns>
    protected bool PipeExists()
    {
        // Returns false when not listening or when no pipe instance can be opened; the opened
        // handle is closed at once.
        if (IsListening())
        {
            SafeFileHandle Handle = NativeMemory.CreateFile(GetFullPipeName(), 0xC0000000u /* GENERIC_READ | GENERIC_WRITE */, 0, IntPtr.Zero, 3u /* OPEN_EXISTING */, 0x40000000u /* FILE_FLAG_OVERLAPPED */, IntPtr.Zero);
            if (Handle.IsInvalid)
            {
                Handle.Dispose();
                Handle = null;
                return false;
            }
            Handle.Close();
            Handle.Dispose();
            Handle = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Worker for one client: raises connected, reads until the connection ends, then cleans up and
    /// raises disconnected.
    /// </summary>
    protected void ServeClient(object ReaderThreadParam)
    {
        FileChannel StoreReaderThreadParam = (FileChannel) ReaderThreadParam;
        OnClientConnected(StoreReaderThreadParam);
        try
        {
            while (true)
            {
                byte[] receivedCommand;
                bool readSucceeded;
                try
                {
                    readSucceeded = StoreReaderThreadParam.GetRequest().TryReceive(out receivedCommand);
                }
                catch
                {
                    // Connection is probably closed.
                    break;
                }
                // A failed read ends the connection the same way as an exception.
                if (!readSucceeded)
                {
                    break;
                }
                OnDataReceived(StoreReaderThreadParam, receivedCommand, receivedCommand.Length);
            }
        }
        finally
        {
            // Request and handle are released before the disconnect event, and the client is
            // removed from Clients last.
            StoreReaderThreadParam.GetRequest().Stop();
            StoreReaderThreadParam.GetRequest().Dispose();
            StoreReaderThreadParam.GetFileHandle().Close();
            StoreReaderThreadParam.GetFileHandle().Dispose();
            OnClientDisconnected(StoreReaderThreadParam);
            lock (Clients)
            {
                Clients.Remove(StoreReaderThreadParam.GetChannelId());
            }
        }
    }

    #endregion
}
