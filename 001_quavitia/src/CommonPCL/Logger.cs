/*
 * Writes log lines to standard error as a level letter (I, W or E), then "/CommonPCL: ", then the
 * message with newlines turned into spaces, so each entry stays on one line.
 */
using System;

namespace CommonPCL
{
    public static class Logger
    {
        public static void Info(string message)
        {
            Write("I", message);
        }

        public static void Warn(string message)
        {
            Write("W", message);
        }

        public static void Error(string message, Exception exception)
        {
            Write("E", message + " " + exception?.GetType().Name + ": " + exception?.Message);
        }

        static void Write(string level, string message)
        {
            Console.Error.WriteLine(level + "/CommonPCL: " + message.Replace('\n', ' '));
        }
    }
}
