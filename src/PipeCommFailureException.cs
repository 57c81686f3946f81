using System;

/// <summary>
/// Raised when a message is larger than the pipe client's buffer.
/// </summary>
internal sealed class PipeCommFailureException : System.IO.PipedComm.EPipedCommException
{
    internal PipeCommFailureException() : base("The message does not fit the pipe buffer.")
    {
    }
}
