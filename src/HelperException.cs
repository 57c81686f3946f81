/*
 * Exception subtype of ChannelFailureException whose constructor supplies a fixed message.
 */
using System;

[Serializable]
internal sealed class HelperException
  : ChannelFailureException
{
  internal HelperException()
    : base(StringDecoder.Decode(-1375296899))
  { }
}
