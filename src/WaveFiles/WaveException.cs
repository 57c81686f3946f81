using System;

namespace WaveFiles
{
    /// <summary>
    /// Exception class (standard exception with a single string constructor).
    /// </summary>
    public class WaveException : Exception
    {
        /// <summary> WaveException class constructor, just inherits</summary>
        /// <param name="message">String message to pass to the base constructor.</param>
        public WaveException(String message )
            : base( message )
        {
        }
    }
}
