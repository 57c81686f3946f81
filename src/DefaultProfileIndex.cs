/// <summary>
/// Passes a decoded string to the Descriptor base constructor and adds nothing else.
/// </summary>
internal sealed class DefaultProfileIndex : Descriptor
{
    internal DefaultProfileIndex()
        : base(StringDecoder.Decode(-1375293766))
    {
    }
}
