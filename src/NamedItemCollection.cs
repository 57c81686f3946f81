    /// <summary>
    /// Collects WiimoteHandle objects, one for each name that WiimoteHandle.EnumerateDevices
    /// reports to AddEntry during Populate. CountEntries builds a temporary collection, counts what
    /// enumeration produced, then closes every handle and empties the collection again.
    /// </summary>
    internal sealed class NamedItemCollection : System.Collections.ObjectModel.Collection<WiimoteHandle> {
        public NamedItemCollection() {
            return;
        }
        /// <summary>
        /// Returns true for every name, and that value is what EnumerateDevices receives back from
        /// the callback.
        /// </summary>
        private bool AddEntry(string name) {
            this.Add(new WiimoteHandle(name));
            return true;
        }
        internal static int CountEntries() {
            NamedItemCollection collection = new NamedItemCollection();
            try {
                collection.Populate();
            }
            catch {
            }
            int num = collection.Count;
            collection.ReleaseEntries();
            collection.Clear();
            return num;
        }
        internal void Populate() {
            WiimoteHandle.EnumerateDevices(new WiimoteHandle.DeviceFoundHandler(this.AddEntry));
            return;
        }
        internal void ReleaseEntries() {
            for (int i = 0; i < this.Count; ++i) {
                WiimoteHandle item = this[i];
                item.Close();
            }
            return;
        }
        internal bool ContainsName(string name) {
            for (int i = 0; i < this.Count; ++i) {
                WiimoteHandle item = this[i];
                // The == operator on strings is an exact, case-sensitive comparison.
                if (item.GetName() == name) {
                    return true;
                }
            }
            return false;
        }
    }
