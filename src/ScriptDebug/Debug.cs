using System;
using System.Text;

namespace ScriptDebug
{
    /// <summary>
    /// Provides some debugging facilities for scripts
    /// </summary>
    public static class Debug
    {
        /// <summary> Global debug string, in sync with the debug console with the debug strings</summary>
        private static StringBuilder s_lfDebugOut = new StringBuilder();

        /// <summary> Number of lines in the debug StringBuilder object </summary>
        private static int s_nDebugLines = 1;

        /// <summary> Synchronization object for the Debug static class</summary>
        private static object s_lfSyncObj = new object();


        /// <summary>
        /// Writes the debug values to the console, simply a shortcut.
        /// </summary>
        /// <param name="objs">Array of objects to write</param>
        [MethodTemplate("Debug", "Writes objects to the global debug console", new String[] { "objs" }, new String[] { "The objects to write to the console" })]
        public static void Write(params Object[] objs)
        {
            // The lock keeps appends from different threads from interleaving within one call. A
            // null element throws NullReferenceException after the earlier elements are already
            // appended. Write never changes the line count.
            lock (s_lfSyncObj)
            {
                foreach (Object obj in objs)
                {
                    s_lfDebugOut.Append(obj.ToString());
                }
            }   
        }


        /// <summary>
        /// Writes the debug values to the console, followed by a new line
        /// </summary>
        /// <param name="objs">Array of objects to write</param>
        [MethodTemplate("Debug", "Writes objects to the global debug console followed by a new line", new String[] { "objs" }, new String[] { "The objects to write to the console" })]
        public static void WriteLine(params Object[] objs)
        {
            lock (s_lfSyncObj)
            {
                foreach (Object obj in objs)
                {
                    s_lfDebugOut.Append(obj.ToString());
                }

                s_lfDebugOut.AppendLine();

                // Only WriteLine calls are counted; newlines inside the written objects are not.
                // If a ToString call throws, neither the newline nor the count is added.
                s_nDebugLines++;
            }
        }

        /// <summary> Clears the debug string buffer</summary>
        internal static void ClearBuffer()
        {
            lock (s_lfSyncObj)
            {
                // Setting Length to 0 empties the text but keeps the allocated capacity.
                s_lfDebugOut.Length = 0;
                s_nDebugLines = 0;
            }
        }

        /// <summary> Returns the number of lines int he debug string buffer </summary>
        /// <returns>Number of lines</returns>
        internal static int GetLineCount()
        {
            return s_nDebugLines;
        }

        /// <summary>
        /// Returns the stored debug string, clears it 
        /// </summary>
        /// <returns>The stored debug string in this instance</returns>
        internal static String TakeContents()
        {
            String sTemp;

            lock (s_lfSyncObj)
            {
                sTemp = s_lfDebugOut.ToString();

                // Monitor locks are reentrant, so ClearBuffer can take the same lock here. Reading
                // and clearing under one lock means no write can land between them and be lost.
                Debug.ClearBuffer();
            }

            return sTemp;
        }
    }
}
