// Stand-in for the maker's settings store: the value under a key is the text of the file at that
// key's path under the folder named by VCONF_ROOT, else "vconf" in the working directory.
using System;
using System.IO;

namespace Tizen.TV.System
{
    public static class Vconf
    {
        /// <summary>The stored value without its trailing newline, or null when there is none.</summary>
        public static string GetString(string key)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("VCONF_ROOT") ?? "vconf", key);
            return File.Exists(path) ? File.ReadAllText(path).TrimEnd('\n') : null;
        }
    }
}
