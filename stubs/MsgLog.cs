// Stands in for the maker's shared assembly Lornevia.CommonAndInterfaces, which can't be had here:
// the message log, which sends each message to the host's status message sink.
using System;
using Lornevia.CommonAndInterfaces.Interop.StatusMessageManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.CommonAndInterfaces.Utility.Logging
{
    public static class MsgLog
    {
        private static IStatusMessageSink3 _sink;

        public static void Initialize(IStatusMessageSink3 sink)
        {
            _sink = sink;
        }

        public static void LogExMessage(string message, Exception ex, MessageType type, bool withExceptionMessage)
        {
            Log(withExceptionMessage && ex != null ? message + ex.Message : message, type);
        }

        public static void LogDebugMessage(string message)
        {
            Log(message, MessageType.Debug);
        }

        public static void LogWarningMessage(string message)
        {
            Log(message, MessageType.Warning);
        }

        /// <summary>Until Initialize hands it a sink, the log writes to the console.</summary>
        private static void Log(string message, MessageType type)
        {
            if (_sink != null)
                _sink.PostMessage(message, type);
            else
                Console.WriteLine(type + ": " + message);
        }
    }
}
