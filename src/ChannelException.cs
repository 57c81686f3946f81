using System;

/// <summary>
/// Base of the exceptions raised with a fixed message.
/// </summary>
[Serializable]
internal class ChannelException : Exception
{
    internal ChannelException(string message) : base(message) { }
}
