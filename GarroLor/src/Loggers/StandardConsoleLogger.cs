/*
 * Writes a set of values to the console as one line, separated by ", ".
 */
using System;
using System.Linq;
using AngleSharp.Js;

namespace GarroLor.Loggers
{
    public class StandardConsoleLogger : IConsoleLogger
    {
        #region  IConsoleLogger Members

        public void Log(object[] values)
        {
            // Null entries become empty strings, so { "a", null, 3 } prints "a, , 3".
            var message = values.Select(m => (m ?? String.Empty).ToString());
            Console.WriteLine(String.Join(", ", message));
        }

        #endregion
    }
}
