// Stand-in for the host's log (Torritix.TechHub.Sdk.Common.Utilities.Logging), which the host hands
// to the plug-in.
using System;
using System.IO;

namespace Torritix.TechHub.Sdk.Common.Utilities.Logging
{
    /// <summary>
    /// The host's log; each call returns the log so that calls chain.
    /// </summary>
    public interface IDtpLog
    {
        IDtpLog Error(string message);

        IDtpLog Debug(string message);

        IDtpLog Debug(Exception exception, string message);

        IDtpLog Trace(string message);
    }

    /// <summary>
    /// Writes each entry as a line "LEVEL: message" to the given writer.
    /// </summary>
    public class TextWriterLog : IDtpLog
    {
        private readonly TextWriter _writer;

        public TextWriterLog(TextWriter writer)
        {
            _writer = writer;
        }

        public IDtpLog Error(string message) => Write("ERROR", message);

        public IDtpLog Debug(string message) => Write("DEBUG", message);

        public IDtpLog Debug(Exception exception, string message) => Write("DEBUG", $"{message}: {exception.GetType().Name}: {exception.Message}");

        public IDtpLog Trace(string message) => Write("TRACE", message);

        private IDtpLog Write(string level, string message)
        {
            _writer.WriteLine($"{level}: {message}");
            return this;
        }
    }
}
