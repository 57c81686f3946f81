/*
 * A channel exception for an unsupported extension type, with the type formatted into its message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WiimoteLib;
[Serializable()]
sealed class UnsupportedExtensionException : ChannelException
{
	internal UnsupportedExtensionException(ExtensionType extensionType) : base(string.Format(StringDecoder.Decode(-1375314515), extensionType))
	{
	}
}
