using System.Windows.Forms;

namespace RapidHDL
{
    /// <summary>
    /// Text pane of FSignals: shows a component's generated Verilog, a log file or the transcript.
    /// </summary>
    public class TextViewer : RichTextBox
    {
        public void LoadVerilog(ComponentVerilog poComponentVerilog)
        {
            LoadLogFile(poComponentVerilog.FileName);
        }

        public void LoadLogFile(string psFileName)
        {
            if (TextFile.FileExists(psFileName))
                Text = TextFile.ReadEntireFile(psFileName);
            else
                Text = "File " + psFileName + " does not exist.";
        }

        public void ShowTranscript(string psTranscript)
        {
            Text = psTranscript;
            SelectionStart = TextLength;
            ScrollToCaret();
        }
    }
}
