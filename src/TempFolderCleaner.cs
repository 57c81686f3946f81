/*
 * Owns a folder path, clearing its files when constructed and again at finalization, when it also
 * tries to remove the folder itself. Deletion happens only for paths whose upper-cased text starts
 * with the upper-cased value of an environment variable, and every failed delete is ignored.
 */
using System;
using System.IO;

#pragma warning disable CS1591

public sealed class TempFolderCleaner
{
  public string msPath;

	public TempFolderCleaner(string path)
	{
	  this.msPath = path;
		this.Cleanup(false);
	}

	internal static bool IsInTempFolder(string path)
	{
		return path.ToUpper().StartsWith(Environment.GetEnvironmentVariable(StringDecoder.Decode(-1375310191)).ToUpper());
	}

	internal static void ClearFolderFiles(string folder)
	{
		if (TempFolderCleaner.IsInTempFolder(folder) && Directory.Exists(folder))
		{
			// Only top-level files are listed, so subfolders and their contents stay.
			string[] files = Directory.GetFiles(folder);
			string[] array = files;
			for (int i = 0; i < array.Length; i++)
			{
				string path = array[i];
				try
				{
					File.Delete(path);
				}
				catch
				{
				}
			}
		}
	}

	internal void Cleanup(bool deleteFolder)
  {
    TempFolderCleaner.ClearFolderFiles(this.GetPath());
		if (deleteFolder && TempFolderCleaner.IsInTempFolder(this.GetPath()))
		{
			try
			{
				// Non-recursive, so a folder that still holds anything stays in place and the
				// error is swallowed.
				Directory.Delete(this.GetPath());
			}
			catch
			{
			}
		}
	}

	internal string GetPath()
	{
		return this.msPath;
	}

	~TempFolderCleaner()
  {
    this.Cleanup(true);
  }
}
