/*
 * Sends trace output to a TextWriter supplied by the caller. It skips null or empty messages and
 * swallows any exception from the writer, so a failed write never reaches the code that traced.
 */
using System.IO;
using System.Diagnostics;

namespace PelteMex.AtlasCore.AppManager
{
    internal class TextWriterTraceListener : TraceListener
    {

        #region Constructors

        public TextWriterTraceListener(TextWriter textWriter)
        {
            _textWriter = textWriter;
        }

        #endregion

        #region Public Methods

        public override void Write(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            try
            {
                _textWriter.Write(message);
            }
            catch
            {
            }
        }

        public override void WriteLine(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            try
            {
                _textWriter.WriteLine(message);
            }
            catch
            {
            }
        }

        #endregion

        #region Private Data
        
        /// <summary>
        /// Set only in the constructor; a null writer fails inside the try blocks and is silently
        /// ignored.
        /// </summary>
        TextWriter _textWriter;
        #endregion
    }
}
