using System;
using System.Text;
using System.IO;

namespace JRadarBrowser.Logic
{
    /// <summary>
    /// Statyczna klasa napisana w celu uproszczenia raportowania wyjątków.
    /// </summary>
    public static class ExceptionLogger
    {
        /// <summary>
        /// Loguje wyjątek i zrzuca jego informację do pliku.
        /// </summary>
        /// <param name="e">Instancja wyjątku do zarapostowania</param>
        public static void Log(Exception e)
        {
            StringBuilder strBuild = new StringBuilder();

            // Each entry starts with a blank line and a timestamp header, followed by type, quoted
            // message and stack trace.
            strBuild.Append("\r\n----- ");
            strBuild.Append(DateTime.Now.ToString());
            strBuild.Append(" -----\r\n");
            strBuild.Append(e.GetType().ToString());
            strBuild.Append("\r\n\"");
            strBuild.Append(e.Message);
            strBuild.Append("\"\r\n\r\n");
            strBuild.Append(e.StackTrace);

            // Relative path, so the log goes to the current working directory; the file is created
            // if missing and appended to otherwise.
            File.AppendAllText("error.log", strBuild.ToString());
        }
    }
}
