/*
 * Formats debug trace output by prefixing each message with the local time and writing it to
 * System.Diagnostics.Debug. The base class holds the timestamp format and helper. The derived
 * static methods format the caller's arguments, prepend the timestamp followed by a colon and two
 * spaces, and write the result. The If variants return early when the flag is false.
 */
using System;
using System.Diagnostics;

namespace TortaVex
{
    public abstract class OutputLog
    {
        /// <summary>
        /// The format uses 24-hour time, and the milliseconds follow a colon rather than a period.
        /// </summary>
        protected const string F = "yyyy-MM-dd HH:mm:ss:fff";

        protected static string Timestamp()
        {
            return DateTime.Now.ToString(F);
        }
    }

    public class DebugLog : OutputLog
    {
        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG is defined where it is
        /// called, so their argument expressions are not evaluated in other builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Write(string format, params object[] args)
        {
            string message = string.Format(format, args);

            string timestamp = Timestamp();
            string combinedMsg = string.Format("{0}:  {1}", timestamp, message);
            // Write adds no newline, so consecutive calls run together on one line.
            Debug.Write(combinedMsg);
        }

        [Conditional("DEBUG")]
        public static void WriteIf(bool flag, string format, params object[] args)
        {
            if (!flag)
                return;

            string message = string.Format(format, args);

            string timestamp = Timestamp();
            string combinedMsg = string.Format("{0}:  {1}", timestamp, message);
            Debug.Write(combinedMsg);
        }

        [Conditional("DEBUG")]
        public static void WriteLine(string format, params object[] args)
        {
            string message = string.Format(format, args);

            string timestamp = Timestamp();
            string combinedMsg = string.Format("{0}:  {1}", timestamp, message);
            Debug.WriteLine(combinedMsg);
        }

        [Conditional("DEBUG")]
        public static void WriteLineIf(bool flag, string format, params object[] args)
        {
            if (!flag)
                return;

            string message = string.Format(format, args);

            string timestamp = Timestamp();
            string combinedMsg = string.Format("{0}:  {1}", timestamp, message);
            Debug.WriteLine(combinedMsg);
        }
    }
}
