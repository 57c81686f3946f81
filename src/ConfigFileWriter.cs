/*
 * Writes the localized text as ASCII to a file beside the executable, only when that file doesn't
 * exist yet, so an existing file is left untouched.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using WiiMouseUtils;

#pragma warning disable CS1591

internal static class ConfigFileWriter
{
  internal static void EnsureConfigFile()
  {
  	if (!File.Exists(Application.ExecutablePath + StringDecoder.Decode(-1375293950)))
  	{
  		File.WriteAllText(Application.ExecutablePath + StringDecoder.Decode(-1375293950), LocalizedResources.GetText(), Encoding.ASCII);
  	}
  }
}
