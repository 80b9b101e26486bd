/*
 * Handles each performance event by sending its XML to a server and appending it as one UTF-8 line
 * to a log file, which stays open from construction until Dispose.
 */
using System.Text;
using System.IO;

namespace PelteMex.AppManager
{
    public class PerfEventLogger : IPerfEventHandler
    {
        private FileStream _fileStream;
        private StreamWriter _fileWriter;

        public PerfEventLogger(string fileName)
            : base()
        {
            // Append keeps earlier lines, and FileShare.Read lets others read the file while it is
            // open.
            _fileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read, 4096, FileOptions.WriteThrough);
            _fileWriter = new StreamWriter(_fileStream, Encoding.UTF8);
        }

        ~PerfEventLogger()
        {
            Dispose(false);
        }

        public override void HandleEvent(string eventXml)
        {
            // send event to server
            using (PerfEventServerManager sMngr = new PerfEventServerManager())
            {
                // send event to server
                sMngr.SendPerformanceEventToServer(eventXml);
            }

            // output to file
            _fileWriter.WriteLine(eventXml);
            // Flushing per line puts each event in the file before disposal.
            _fileWriter.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            // The writer and stream are closed only on explicit Dispose, not from the finalizer.
            if (disposing)
            {
                if (_fileWriter != null)
                {
                    _fileWriter.Close();
                    _fileWriter = null;
                }
                if (_fileStream != null)
                {
                    _fileStream.Close();
                    _fileStream = null;
                }
            }

            base.Dispose (disposing);
        }
    }
}
