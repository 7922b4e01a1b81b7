/*
 * Writes a message to the Android log under a tag, choosing Info, Warn or Error from the message
 * type; by default the tag is ELSA-mobile and the level is Info.
 */
using Android.Util;

namespace ELSA.Tools
{
    enum MsgType { MSG, WARNING, ERROR }

    class Helper
    {
        public static void WriteDeviceLogging(string msg, string tag = "ELSA-mobile", MsgType type = MsgType.MSG)
        {
            switch (type)
            {
                case MsgType.MSG: Log.Info(tag, msg); break;
                case MsgType.WARNING: Log.Warn(tag, msg); break;
                case MsgType.ERROR: Log.Error(tag, msg); break;
            }
        }
    }
}
