using System.Collections.Generic;
using System.IO;

/// <summary>
/// Lets one process at a time hold a name: a lock on a file named after it in the temp folder,
/// held until the process ends.
/// </summary>
internal static class SingleInstanceGuard
{
    private static readonly Dictionary<string, FileStream> held = new Dictionary<string, FileStream>();

    internal static bool TryAcquire(string name)
    {
        lock (held)
        {
            if (held.ContainsKey(name))
            {
                return false;
            }
            FileStream stream = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                stream.Lock(0, 1);
            }
            catch (IOException)
            {
                stream.Dispose();
                return false;
            }
            held.Add(name, stream);
            return true;
        }
    }
}
