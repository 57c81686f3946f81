using System;

/// <summary>
/// Base of the exceptions a channel raises when one of its single slots is set twice.
/// </summary>
[Serializable]
internal class Descriptor : Exception
{
    internal Descriptor(string message) : base(message) { }
}
