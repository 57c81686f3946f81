    /// <summary>
    /// Layers typed messages over a pipe client: each outgoing message is a 4-byte type id followed
    /// by a payload, and the size handed to the base grows by 4 to fit that header. Incoming data
    /// goes from OnDataReceived to DispatchReceived, where the TypeIdRegistry either rebuilds a
    /// registered object for the object listeners or, for longer unrecognized messages, the id and
    /// stripped payload go to the raw listeners. When a sync target is set, both kinds of listener
    /// run on its thread through Control.Invoke; otherwise they run on the calling thread. Outgoing
    /// objects are looked up in the same registry, turned into bytes by StructMarshaler and written
    /// by SendRaw.
    /// </summary>
    internal sealed class MessageChannel : PipeClient {
        internal delegate void ObjectReceivedHandler(MessageChannel p0, System.Type p1, object p2);

        internal delegate void RawReceivedHandler(MessageChannel p0, uint p1, byte[] p2);

        private ObjectReceivedHandler objectReceived;
        private RawReceivedHandler rawReceived;
        protected TypeIdRegistry Serializer = new TypeIdRegistry();

        /// <summary>
        /// Adds 4 bytes to the requested size to fit the type id header that SendRaw prepends.
        /// </summary>
        internal MessageChannel(string name, int size, System.Windows.Forms.Control target) : base(name, size + 4, target) {
            return;
        }
        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance for each add and remove, so concurrent
        /// subscriptions cannot interleave their updates of the delegate field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void AddObjectListener(ObjectReceivedHandler handler) {
            this.objectReceived += handler;
            return;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void RemoveObjectListener(ObjectReceivedHandler handler) {
            this.objectReceived -= handler;
            return;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void AddRawListener(RawReceivedHandler handler) {
            this.rawReceived += handler;
            return;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void RemoveRawListener(RawReceivedHandler handler) {
            this.rawReceived -= handler;
            return;
        }
        protected void OnObjectReceived(System.Type type, object obj) {
            if (this.objectReceived != null) {
                // With a sync target, Control.Invoke runs the listeners on that control's thread
                // and blocks the receiving thread until they finish; an exception thrown by a
                // listener propagates back here.
                if (this.syncTarget != null) {
                    System.Windows.Forms.Control control = this.syncTarget;
                    ObjectReceivedHandler value = new ObjectReceivedHandler(this.objectReceived.Invoke);
                    object[] objArray = new object[] {this, type, obj};
                    control.Invoke(value, objArray);
                    return;
                }
                else {
                    this.objectReceived.Invoke(this, type, obj);
                    return;
                }
            }
            return;
        }
        protected void OnRawReceived(uint typeId, byte[] data) {
            if (this.rawReceived != null) {
                if (this.syncTarget != null) {
                    System.Windows.Forms.Control control = this.syncTarget;
                    RawReceivedHandler value = new RawReceivedHandler(this.rawReceived.Invoke);
                    object[] objArray = new object[] {this, typeId, data};
                    control.Invoke(value, objArray);
                    return;
                }
                else {
                    this.rawReceived.Invoke(this, typeId, data);
                    return;
                }
            }
            return;
        }
        protected override void OnDataReceived(byte[] data, int length) {
            this.DispatchReceived(data, length);
            // Listeners are dispatched before the base class handles the same buffer.
            base.OnDataReceived(data, length);
            return;
        }
        protected void Log(string message) {
            return;
        }
        protected void DispatchReceived(byte[] data, int length) {
            // Nothing is decoded when no listener of either kind is registered.
            if (this.objectReceived != null || this.rawReceived != null) {
                object value;
                System.Type type;
                uint typeId;
                // A successful deserialize goes only to the object listeners; raw listeners are
                // not called for it.
                if (this.Serializer.TryDeserialize(data, length, out value, out type, out typeId)) {
                    this.Log(StringDecoder.Decode(-1375306187) + type.ToString());
                    this.OnObjectReceived(type, value);
                    return;
                }
                // Unrecognized messages reach raw listeners only when they are longer than the
                // 4-byte id, using the typeId that TryDeserialize reported; shorter ones are only
                // logged.
                if (length > 4) {
                    this.Log(StringDecoder.Decode(-1375306187) + typeId.ToString());
                    this.OnRawReceived(typeId, TypeIdRegistry.StripHeader(data, length));
                    return;
                }
                this.Log(StringDecoder.Decode(-1375306170));
            }
            return;
        }
        internal void Send(object obj) {
            this.Log(StringDecoder.Decode(-1375306139) + obj.GetType().ToString());
            uint value;
            // Only types the registry knows get an id; any other object makes Send throw before
            // anything is sent.
            if (this.Serializer.TryGetId(obj, out value)) {
                byte[] buffer = StructMarshaler.StructToBytes(obj);
                this.SendRaw(value, buffer, buffer.Length);
                return;
            }
            throw new System.Exception(StringDecoder.Decode(-1375306126));
        }
        /// <summary>
        /// Sends the 4-byte id from BitConverter, in machine byte order, followed by the first
        /// length bytes of data.
        /// </summary>
        internal bool SendRaw(uint typeId, byte[] data, int length) {
            // Returns false without sending when not connected.
            if (this.IsConnected()) {
                byte[] buffer = System.BitConverter.GetBytes(typeId);
                // Array.Resize allocates a shorter copy bound to the local parameter, so the
                // caller's array is untouched; a length at or above data.Length sends the whole
                // array.
                if (data != null && length < data.Length) {
                    System.Array.Resize(ref data, length);
                }
                // Header and payload go as two parts in one TrySend call, and its result is
                // returned as is.
                return this.pipeReader.TrySend(new byte[][] {buffer, data});
            }
            return false;
        }
        internal override bool Send(byte[] data, int length) {
            // Plain byte sends always use type id 0.
            return this.SendRaw(0, data, length);
        }
        internal override bool SendText(string text) {
            // ASCIIEncoding replaces each non-ASCII character with '?', one byte per character, so
            // the byte count equals the string length.
            System.Text.ASCIIEncoding codificacion = new System.Text.ASCIIEncoding();
            byte[] buffer = codificacion.GetBytes(text);
            // Text longer than BufferSize throws instead of returning false.
            if (buffer.Length > this.BufferSize()) {
                throw new PipeCommFailureException();
            }
            return this.SendRaw(0, buffer, buffer.Length);
        }
        /// <summary>
        /// Returns the registry instance that both sending and receiving use.
        /// </summary>
        internal TypeIdRegistry GetSerializer() {
            return this.Serializer;
        }
    }
