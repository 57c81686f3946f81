using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// Windows interop window message sink
/// </summary>
sealed class CommandHandler : NativeWindow, IDisposable {
    #region Public event handlers

    internal delegate void Callback(object sender, CommandArgs e);
    Callback handlers;
    protected string windowClassName = "CC01CF0A-7FAB-4298-93D8-B1F9F3979DEC";

    internal CommandHandler(string name) {
        windowClassName = name;
        CreateHiddenWindow();
    }

    internal CommandHandler() {
        CreateHiddenWindow();
    }
    #endregion

    #region Public members

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddHandler(Callback handler) {
        handlers += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveHandler(Callback handler) {
        handlers -= handler;
    }

    #endregion

    #region Public interface 

    internal void CreateHiddenWindow() {
        CreateParams cp = new CreateParams();
        cp.Width = 0;
        cp.Height = 0;
        cp.X = 0;
        cp.Y = 0;
        cp.Style = unchecked((int)(0x40000000));
        cp.Caption = Guid.NewGuid().ToString();
        cp.Parent = NativeMethods.GetDesktopWindow();

        CreateHandle(cp);
    }

    internal static void Broadcast(string className, string sender, string message) {
        using (BroadcastPayload payload = new BroadcastPayload(sender, message)) {
            NativeMethods.CopyDataStruct data = payload.ToNative();
            PropertyWindowFinder finder = new PropertyWindowFinder(BuildMessageKey(className, sender));
            WindowEnumerator enumerator = new WindowEnumerator(new WindowEnumerator.WindowCallback(finder.CheckProperty));
            var windows = enumerator.GetChildWindows(NativeMethods.GetDesktopWindow());
            IntPtr retval;
            foreach(IntPtr window in windows) {
                retval = IntPtr.Zero;
                NativeMethods.SendMessageTimeout(window, 0x4a, 0, ref data, NativeMethods.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out retval);
            }

        }
    }

    internal static void BroadcastMessage(string sender, string message) {
        Broadcast("CC01CF0A-7FAB-4298-93D8-B1F9F3979DEC", sender, message);
    }

    internal void BroadcastInstance(string sender, string message) {
        Broadcast(windowClassName, sender, message);
    }

    internal void SetProperty(string name) {
        NativeMethods.SetProp(Handle, BuildMessageKey(windowClassName, name), (int)Handle);
    }


    internal void RemoveProperty(string name) {
        NativeMethods.RemoveProp(Handle, BuildMessageKey(windowClassName, name));
    }

    public void Dispose() {
        ReleaseHandle();
    }
    #endregion

    #region Windows message loop

    protected override void WndProc(ref Message message) {
        base.WndProc(ref message);
        if (message.Msg == 0x4a) {
            if (handlers == null) {
                return;
            }
            BroadcastPayload retval = BroadcastPayload.FromNative(message.LParam);
            handlers(this, new CommandArgs(retval));
        }
    }

    #endregion

    #region Static helper functions
    protected static string BuildMessageKey(string service, string name) {
        return String.Format(StringDecoder.Decode(-1375307448), service, name);
    }
    #endregion

    #region CommandArgs

    internal sealed class CommandArgs : EventArgs {
        protected BroadcastPayload payload;
        internal CommandArgs(BroadcastPayload copyDataStruct) {
            payload = copyDataStruct;
        }

        internal BroadcastPayload Payload() {
            return payload;
        }
    }

    #endregion

    #region BroadcastPayload 

    private sealed class StringOnlyBinder : System.Runtime.Serialization.SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            throw new System.Runtime.Serialization.SerializationException("Unexpected type in message data.");
        }
    }

    internal struct BroadcastPayload : IDisposable {
        private string sender;
        private string message;
        private NativeMethods.CopyDataStruct copyDataStruct;

        internal BroadcastPayload(string name, string message) {
            copyDataStruct = new NativeMethods.CopyDataStruct();
            this.sender = name;
            this.message = message;
        }

        private BroadcastPayload(IntPtr lParam) {
            this.copyDataStruct = (NativeMethods.CopyDataStruct)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.CopyDataStruct));
            byte[] memBytes = new byte[this.copyDataStruct.dataSize];
            System.Runtime.InteropServices.Marshal.Copy(this.copyDataStruct.dataPointer, memBytes, 0, this.copyDataStruct.dataSize);
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(memBytes);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binForm.Binder = new StringOnlyBinder();
            string msgString = (string)binForm.Deserialize(memStream);
            if (!String.IsNullOrEmpty(msgString) && msgString.Contains(StringDecoder.Decode(-1375326018))) {
                string[] splitString = msgString.Split(new char[] { ':' }, 2);
                this.sender = splitString[0];
                this.message = splitString[1];
            } else {
                this.sender = String.Empty;
                this.message = msgString;
            }
        }

        internal string Sender() {
            return sender;
        }


        internal string Message() {
            return message;
        }


        internal NativeMethods.CopyDataStruct ToNative() {
            string data = String.Format(StringDecoder.Decode(-1375307478), sender, message);

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream memStream = new System.IO.MemoryStream();

            bin.Serialize(memStream, data);
            memStream.Flush();

            int lenghtOfMessage = (int)memStream.Length;
            byte[] buff = new byte[lenghtOfMessage];
            memStream.Seek(0, System.IO.SeekOrigin.Begin);
            memStream.Read(buff, 0, lenghtOfMessage);
            memStream.Close();

            IntPtr msgPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(lenghtOfMessage);
            System.Runtime.InteropServices.Marshal.Copy(buff, 0, msgPtr, lenghtOfMessage);

            copyDataStruct.dataId = IntPtr.Zero;
            copyDataStruct.dataSize = lenghtOfMessage;
            copyDataStruct.dataPointer = msgPtr;

            return copyDataStruct;
        }

        internal static BroadcastPayload FromNative(IntPtr lParam) {
            return new BroadcastPayload(lParam);
        }

        public void Dispose() {
            if (copyDataStruct.dataPointer != IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(copyDataStruct.dataPointer);
                copyDataStruct.dataPointer = IntPtr.Zero;
                copyDataStruct.dataId = IntPtr.Zero;
                copyDataStruct.dataSize = 0;
            }

        }
    }

    #endregion

    #region PropertyWindowFinder

    private sealed class PropertyWindowFinder {
        private string service;

        internal PropertyWindowFinder(string service) {
            this.service = service;
        }

        internal void CheckProperty(IntPtr window, ref bool contntue) {
            if (NativeMethods.GetProp(window, service) == 0) {
                contntue = false;
            }
        }
    }
    #endregion

    internal static class NativeMethods {
        #region Win32 Declarations 

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        internal static extern IntPtr GetDesktopWindow();

        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern Int32 SendMessageTimeout(IntPtr hWnd, int msg, int wParam, ref CopyDataStruct lParam, SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

        // method signatures for accessing prop values for windows
        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern Int32 GetProp(IntPtr hWnd, String name);

        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern Int32 SetProp(IntPtr hWnd, String name, Int32 data);

        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern Int32 RemoveProp(IntPtr hWnd, String name);


        internal struct CopyDataStruct {
            internal IntPtr dataId;

            internal int dataSize;

            internal IntPtr dataPointer;
        }

        internal enum SendMessageTimeoutFlags : uint {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        #endregion
    }
}
