// Stand-in for the maker's plug-in logger: each line goes to standard error with the calling
// member's name.
using System;
using System.Runtime.CompilerServices;

namespace Tizen.TV.Service.SAFCommonPluginLog
{
    public static class PluginLogger
    {
        public static void I(string message, [CallerMemberName] string member = "") => Console.Error.WriteLine($"I {member}: {message}");

        public static void E(string message, [CallerMemberName] string member = "") => Console.Error.WriteLine($"E {member}: {message}");
    }
}
