/*
 * Checks that a warning written by project code reaches the logger registered with CommonLogger: a
 * list-backed logger is set, a reload of an unknown table is asked for, and the expected warning
 * is looked for among the captured lines.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using Xunit;
using Zenlebex.Framework.Logging;

namespace Game.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Stores each call as its level word, a space, then the message.
        /// </summary>
        private class ListLogger : ICommonLogger
        {
            public List<string> Lines = new List<string>();

            public void Debug(object message) { lock (Lines) Lines.Add("Debug " + message); }
            public void Error(object message) { lock (Lines) Lines.Add("Error " + message); }
            public void Warn(object message) { lock (Lines) Lines.Add("Warn " + message); }
        }

        [Fact]
        public void ProjectLogLinesReachTheSetLogger()
        {
            ListLogger logger = new ListLogger();
            CommonLogger.SetLogger(logger);

            BaseData.ReloadAttribute("NoSuchTable");

            // Each add and this read lock the same list.
            lock (logger.Lines)
            {
                Assert.Contains("Warn [BaseData.ReloadAttribute] no loaded table named NoSuchTable", logger.Lines);
            }
        }
    }
}
