    /// <summary>
    /// Event argument holding a single cancel flag: it starts false, and the Cancel property reads
    /// and writes that one stored value.
    /// </summary>
    internal sealed class CancelArgs : System.EventArgs {

        protected bool CancelRequested;
        public CancelArgs() {
            this.CancelRequested = false;
            return;
        }
        public bool Cancel {
            get {
                return this.CancelRequested;
            }
            set {
                this.CancelRequested = value;
                return;
            }
        }

    }
