/*
 * A read-only program listing in a RichTextBox that follows execution by address. SetProgramData
 * loads the text, a map from address to 1-based line number, the breakpoint addresses and the
 * opcode names, and colours keywords and comments. SetAddress then moves an aqua highlight to the
 * line for an address and clears the previous one. It returns that line's text, "" for an unmapped
 * address, or "BREAK" for a breakpoint address.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace RapidHDL
{
    public class MicroTrace : UserControl
    {
        public MicroTrace()
        {
            InitializeComponent();
        }
        #region User Interface Code
        private RichTextBox rtbText;

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rtbText = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            //
            //rtbText
            //
            this.rtbText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbText.Location = new System.Drawing.Point(0, 0);
            this.rtbText.Name = "rtbText";
            this.rtbText.Size = new System.Drawing.Size(243, 187);
            this.rtbText.TabIndex = 0;
            this.rtbText.WordWrap = false;
            this.rtbText.Text = "";
            this.rtbText.TextChanged += new System.EventHandler(this.rtbText_TextChanged);
            //
            //MicroTrace
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rtbText);
            this.Name = "MicroTrace";
            this.Size = new System.Drawing.Size(243, 187);
            this.ResumeLayout(false);

        }
        #endregion

        #region "Program Data"

        /// <summary>
        /// Values are 1-based line numbers; SetAddress subtracts one to get the RichTextBox line
        /// index.
        /// </summary>
        private Dictionary<int, int> dicAddressToLine = new Dictionary<int, int>();
        private List<int> lBreakpoints;
        private List<string> lOpCodes;

        public void SetProgramData(string psText, Dictionary<int, int> pdicAddressToLine, List<int> plBreakpoints, List<string> plOpCodes)
        {
            rtbText.Text = psText;
            dicAddressToLine = pdicAddressToLine;
            lBreakpoints = plBreakpoints;
            lOpCodes = plOpCodes;

            // GreenComments runs after the keyword colouring, so keywords inside comments end up
            // green.
            ColorKeyWord("BREAK", Color.Red);
            ColorKeyWord("NOP", Color.Blue);
            foreach (string sOp in lOpCodes)
            {
                ColorKeyWord(sOp, Color.Blue);
            }

            GreenComments();
        }

        public string SetAddress(int piAddress)
        {
            if (dicAddressToLine.ContainsKey(piAddress))
            {
                int iLine = dicAddressToLine[piAddress] - 1;
                HighlightLine(iLine);
            }
            else
            {
                Unhighlight();
                iLastLine = -1;
                sSelectedText = "";
            }

            // The breakpoint check does not depend on the address map, so a breakpoint still
            // returns "BREAK" even when the address has no line.
            if (lBreakpoints.Contains(piAddress)) return "BREAK";
            return sSelectedText;
        }
        #endregion

        /// <summary>
        /// -1 means no line is currently highlighted.
        /// </summary>
        private int iLastLine = -1;
        private string sSelectedText;

        public void Unhighlight()
        {
            if (iLastLine < 0) return;

            // Only the background is restored here; iLastLine is updated by the callers.
            SelectLine(iLastLine);
            rtbText.SelectionBackColor = Color.White;
            Unselect(iLastLine);
        }

        public void Unselect(int piLine)
        {
            int iStart = rtbText.GetFirstCharIndexFromLine(piLine);
            // A zero-length selection at the line start leaves the coloured background visible
            // without a selection over it.
            rtbText.Select(iStart, 0);
        }

        public void SelectLine(int piLine)
        {
            int iStart = rtbText.GetFirstCharIndexFromLine(piLine);
            int iEnd = rtbText.Lines[piLine].Length;
            // The second argument of Select is a length, so the whole line is selected without its
            // line break.
            rtbText.Select(iStart, iEnd);
        }

        public void HighlightLine(int piLine)
        {
            Unhighlight();
            SelectLine(piLine);
            // The line text is captured before recolouring; SetAddress returns it.
            sSelectedText = rtbText.SelectedText;
            rtbText.SelectionBackColor = Color.Aqua;
            Unselect(piLine);
            iLastLine = piLine;

            if (piLine > 8)
            {
                SelectLine(piLine - 8);
                rtbText.ScrollToCaret();
            }
        }

        private void ColorKeyWord(string psWord, Color poColor)
        {
            int ndx;
            int idx = 0;
            string sWord = psWord;

            ndx = rtbText.Find(sWord, idx, RichTextBoxFinds.WholeWord);
            while (ndx >= 0)
            {
                rtbText.Select(ndx, sWord.Length);
                rtbText.SelectionColor = poColor;
                // Restarting one character past the match start moves forward on each pass, and
                // the loop ends when Find returns -1.
                idx = ndx + 1;
                ndx = rtbText.Find(sWord, idx, RichTextBoxFinds.WholeWord);
            }
        }

        public void GreenComments()
        {
            for(int i = 0; i< rtbText.Lines.Length; i++)
            {
                int iLineStart = rtbText.GetFirstCharIndexFromLine(i);
                int iLineLength = rtbText.Lines[i].Length;
                rtbText.Select(iLineStart, iLineLength);
                string sLine = rtbText.SelectedText;

                int iCommentStart1 = sLine.IndexOf("*");
                int iCommentStart2 = sLine.IndexOf("//");
                // The comment starts at the earlier of "*" and "//". Example: in "ADD 1 // x * y",
                // "*" is at 11 and "//" at 6, so green starts at 6.
                if (iCommentStart1 < 0) iCommentStart1 = iCommentStart2;
                if ((iCommentStart1 > iCommentStart2)
                    && (iCommentStart2 >= 0)) iCommentStart1 = iCommentStart2;
                if (iCommentStart1 >= 0)
                {
                    rtbText.Select(iCommentStart1 + iLineStart, iLineLength - iCommentStart1);
                    rtbText.SelectionColor = Color.Green;
                }

            }
        }

        private void rtbText_TextChanged(object sender, EventArgs e)
        {

        }

    }
}
