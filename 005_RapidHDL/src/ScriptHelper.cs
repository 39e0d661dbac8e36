/*
 * Writes indented text lines into a file under the hardware's output path and builds strings for
 * Verilog output. NewFile opens the writer that WriteLine, BlankLine and CloseFile share, so it
 * must come first. Each NewFile replaces the writer, so close one file before opening the next.
 */
namespace RapidHDL
{
    using System;
    using System.IO;

    internal class ScriptHelper
    {
        private RapidHardware oRapidHardware;

        private TextWriter oTextWriter;

        public ScriptHelper(RapidHardware poRapidHardware)
        {
            oRapidHardware = poRapidHardware;
        }

        public void NewFile(string psFileName)
        {
            string sSourcePath;

            sSourcePath = oRapidHardware.Settings.OutputPath;
            this.oTextWriter = TextFile.OpenFileReWrite(sSourcePath, psFileName);
        }

        public void WriteLine(string psValue)
        {
            this.WriteLine(psValue, 0);
        }
        
        public void WriteLine(string psValue, int piIndent)
        {
            // Each indent level is five spaces, so indent 2 prefixes ten spaces.
            this.oTextWriter.WriteLine(new String(' ', piIndent * 5) + psValue);
        }

        public string BuildString(string psResult, string psValue, int piIndent)
        {
            return psResult + "\n" + new String(' ', piIndent * 5) + psValue;
        }

        public string RemoveStringEnding(string psInput, int piRemove)
        {
            // Removing as many characters as the string holds, or more, gives an empty string
            // rather than a Substring exception.
            if (psInput.Length <= piRemove)
                return "";
            else
                return psInput.Substring(0, psInput.Length - piRemove);
        }

        public void BlankLine()
        {
            this.WriteLine("");
        }

        /// <summary>
        /// Builds a string specifying a Verilog vector
        /// </summary>
        /// <param name="psName"></param>
        /// <param name="piWidth"></param>
        public string VerilogVector(string psName, int piWidth)
        {
            // Width 8 gives "[7:0] name", and width 1 gives the bare name with no range.
            if (piWidth == 1)
                return psName;
            else
                return "[" + (piWidth - 1) + ":0] " + psName;
        }

        public void CloseFile()
        {
            this.oTextWriter.Close();
        }

    }


}
