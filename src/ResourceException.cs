/*
 * Exception whose message is the warning id formatted with ResourceUtils.WarningCodeFormat.
 */
using System;
using WiiMouseUtils;

[Serializable]
internal sealed class ResourceException : ChannelException
{
    internal ResourceException(int warningId) : base(String.Format(ResourceUtils.WarningCodeFormat, warningId))
    {
    }
}
