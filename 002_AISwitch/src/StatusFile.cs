/*
 * A snapshot of the last status read, in the same shape as `aiswitch json`, written to status.json
 * under Store.Home for readers that should not run a full status themselves.
 */
using System.IO;

namespace AISwitch
{
    internal static class StatusFile
    {
        public static string PathOf { get { return Path.Combine(Store.Home, "status.json"); } }

        public static void Write(AppStatus st, bool indent)
        {
            Store.WriteAtomic(PathOf, Json.Write(Cli.StatusJson(st), indent));
        }
    }
}
