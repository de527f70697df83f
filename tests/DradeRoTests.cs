/*
 * Checks both paths of DradeRo.Logging. With a logger set, each writeLogLine overload forwards to
 * it and passes the missing argument as null. With no logger, each call writes to Trace output.
 * The logger is cleared in finally, so later tests see none.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using DradeRo;
using Xunit;

namespace Tests
{
    public class DradeRoTests
    {
        private class RecordingLogger : Logger
        {
            public ArrayList lines = new ArrayList();
            /// <summary>
            /// Each call is recorded as a pair of the line and the exception.
            /// </summary>
            public void writeLogLine(string line, Exception ex) { lines.Add(new object[] { line, ex }); }
        }

        [Fact]
        public void LoggingPassesEitherArgumentAsNull()
        {
            Exception ex = new InvalidOperationException("boom");
            RecordingLogger logger = new RecordingLogger();
            Logging.setLogger(logger);
            try
            {
                Logging.writeLogLine("line");
                Logging.writeLogLine(ex);
                Assert.Contains(logger.lines.ToArray(), e => "line".Equals(((object[])e)[0]) && ((object[])e)[1] == null);
                Assert.Contains(logger.lines.ToArray(), e => ((object[])e)[0] == null && ((object[])e)[1] == ex);
            }
            finally
            {
                Logging.setLogger(null);
            }

            // Without a logger each call writes what it has to trace output and ends the line.
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                Logging.writeLogLine("only a line");
                Logging.writeLogLine(ex);
                // Passing both arguments as null must not throw, and only the two lines above are
                // checked in the output.
                Logging.writeLogLine(null, null);
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("only a line\n", output.ToString());
            Assert.Contains(ex.ToString() + "\n", output.ToString());
        }
    }
}
