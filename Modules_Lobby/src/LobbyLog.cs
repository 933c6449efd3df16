/*
 * Writes a message as "[tag] msg" through CDebug at Log level.
 */
using ValleZo;

namespace Modules_Lobby
{
    public static class LobbyLog
    {
        public static void Log(string logTag, string msg)
        {
            CDebug.Log(DebugType.Log, string.Format("[{0}] {1}", logTag, msg));
        }
    }
}
