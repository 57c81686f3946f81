using System;
using System.Runtime.Serialization;

/// <summary>
/// Exception raised by the program itself.
/// </summary>
[Serializable]
internal sealed class ProgramException : ApplicationException
{
    internal ProgramException()
    {
    }

    internal ProgramException(string message) : base(message)
    {
    }

    internal ProgramException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// This constructor is needed for deserialization of a [Serializable] exception.
    /// </summary>
    protected ProgramException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
