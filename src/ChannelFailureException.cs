using System;

/// <summary>
/// Raised with a message describing the channel failure.
/// </summary>
[Serializable]
internal class ChannelFailureException : ChannelException
{
    internal ChannelFailureException(string message) : base(message) { }
}
