/*
 * A WinForms control that acts as a text console for a RapidHardware instance. Each typed command
 * goes to ProcessInput, runs against the hardware's system interface, is logged to the transcript,
 * and its result replaces the console text. AttachRapidHardware must be called before any command,
 * transcript display or hardware event, since they all go through the RapidHardware field. When
 * the hardware raises HardwareStarted, a loop-back IO test runs and then the whole transcript is
 * shown. Successful reset and clock commands raise AfterHardwareExecute and print every signal
 * source and view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RapidHDL
{
    public class ChipConsole : UserControl
    {

        /// <summary>
        /// Signal names IOTest looks up: a source to drive and a view to read back.
        /// </summary>
        private const string        IO_TEST_SOURCE          = "io_test_source";
        private const string        IO_TEST_VIEW            = ".io_test";

        private System.Windows.Forms.TextBox txtConsole;
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Label lblInstruction;
        
        /// <summary>
        /// Null until AttachRapidHardware sets it.
        /// </summary>
        private RapidHardware RapidHardware;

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
            this.txtConsole = new System.Windows.Forms.TextBox();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtConsole
            // 
            this.txtConsole.BackColor = System.Drawing.Color.Black;
            this.txtConsole.Font = new System.Drawing.Font("MS Mincho", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtConsole.ForeColor = System.Drawing.Color.White;
            this.txtConsole.Location = new System.Drawing.Point(3, 0);
            this.txtConsole.Multiline = true;
            this.txtConsole.Name = "txtConsole";
            this.txtConsole.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtConsole.Size = new System.Drawing.Size(497, 195);
            this.txtConsole.TabIndex = 1;
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(3, 201);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(186, 20);
            this.txtInput.TabIndex = 2;
            this.txtInput.TextChanged += new System.EventHandler(this.txtInput_TextChanged);
            this.txtInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInput_KeyDown);
            // 
            // lblInstruction
            // 
            this.lblInstruction.AutoSize = true;
            this.lblInstruction.Location = new System.Drawing.Point(201, 204);
            this.lblInstruction.Name = "lblInstruction";
            this.lblInstruction.Size = new System.Drawing.Size(173, 13);
            this.lblInstruction.TabIndex = 3;
            this.lblInstruction.Text = "g <clocks>, r = reset, d = display IO";
            // 
            // ChipConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblInstruction);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.txtConsole);
            this.Name = "ChipConsole";
            this.Size = new System.Drawing.Size(503, 233);
            this.Load += new System.EventHandler(this.ChipConsole_Load);
            this.Resize += new System.EventHandler(this.ChipConsole_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ChipConsole()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribing RapidHardwareEvent here is what lets HardwareStarted trigger the startup IO
        /// test.
        /// </summary>
        public void AttachRapidHardware(RapidHardware poRapidHardware)
        {
            RapidHardware = poRapidHardware;      
            RapidHardware.RapidHardwareEvent += new RapidHardware.RapidHardwareEventDelegate( RapidHardwareEvent );
        }       
       
        public void ShowTranscript()
        {
            SetConsoleText(RapidHardware.Transcript.GetTranscript()); 
        }

        #region IO Test
        
        /// <summary>
        /// Writes 55, then 0, then 10 to the source and reads the view straight back after each
        /// one, with no clock run in between. It stops at the first mismatch, and only a full pass
        /// logs the completion line. Results go to the transcript, not to the console.
        /// </summary>
        private void IOTest()
        {  
            SignalSource oSource = RapidHardware.SystemInterface.GetSignalSource(IO_TEST_SOURCE);
            SignalView oView = RapidHardware.SystemInterface.GetSignalView(IO_TEST_VIEW);
         

            oSource.ValueAsInt = 55;
            if( oView.ValueAsInt != 55 )
            {
                RapidHardware.Transcript.AddTranscript("IO Test Failed - 55");
            }
            else
            {
                oSource.ValueAsInt = 0;

                if( oView.ValueAsInt != 0 )
                {
                    RapidHardware.Transcript.AddTranscript("IO Test Failed - 0");
                }
                else
                {
                    oSource.ValueAsInt = 0x0A;
                    if( oView.ValueAsInt != 0x0A )
                    {
                        RapidHardware.Transcript.AddTranscript("IO Test Failed - 10");
                    }
                    else
                        RapidHardware.Transcript.AddTranscript("STARTUP IO Test Complete");
                }

            }
        }

        #endregion

        #region GUI Handling

        /// <summary>
        /// Keeps the input row 10 pixels above the bottom and gives the console the rest. For
        /// example, Height 233 with a 20-pixel input box puts the input at 203 and makes the
        /// console 193 high.
        /// </summary>
        private void ChipConsole_Resize(object sender, EventArgs e)
        {
            txtInput.Top = Height - txtInput.Height - 10;
            lblInstruction.Top = txtInput.Top;

            txtConsole.Top  = 0;
            txtConsole.Left = 0;
            txtConsole.Width = Width;
            txtConsole.Height = txtInput.Top - 10;
        }

        /// <summary>
        /// Collapsing CRLF to LF first and then expanding every LF keeps line endings from
        /// doubling: "a\r\nb\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc". Putting the caret at the
        /// end keeps the newest output in view.
        /// </summary>
        private void SetConsoleText( string psInput )
        {
            string sInput = psInput.Replace("\r\n", "\n");
            sInput = sInput.Replace( "\n", "\r\n");
           
            txtConsole.Text = sInput;
            txtConsole.SelectionStart = txtConsole.Text.Length;
            txtConsole.ScrollToCaret();
        }

        private void txtInput_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyValue 13 is Enter; any other key just edits the input.
            if (e.KeyValue != 13) return;
            
            // Commands are matched in lower case, so "G 10" works like "g 10".
            txtInput.Text = txtInput.Text.Trim().ToLower();
                        
            string sResult = ProcessInput( txtInput.Text );

            SetConsoleText( sResult );

            txtInput.Text = "";
        }

        /// <summary>
        /// Logs the error to the transcript and returns the same two-line text for the console.
        /// </summary>
        private string CommandFail(string psError, string psInput)
        {
            string sOutput = "Error -> '" + psInput + "'\n";
            sOutput += "Detail -> "  +  psError;
            
            RapidHardware.Transcript.AddTranscript( sOutput );
            
            return sOutput;
        }

        /// <summary>
        /// Logs the message, raises AfterHardwareExecute with it as the first parameter, and
        /// returns the signal listing followed by the message.
        /// </summary>
        private string CommandSuccess( string sValue )
        {
            RapidHardware.Transcript.AddTranscript(sValue);
            RapidHardware.SubmitHardwareEvent(RapidHardwareEventTypes.AfterHardwareExecute, sValue, null);
            return DisplayInterface() + "\n\n" + sValue;
        }

        /// <summary>
        /// Returns true for every event type; only HardwareStarted is acted on.
        /// </summary>
        private bool RapidHardwareEvent(RapidHardware poRapidHardware, RapidHardwareEventTypes pEventType, object oParam1, object oParam2)
        {
            switch( pEventType )
            {
                case RapidHardwareEventTypes.HardwareStarted:
                    IOTest();
                    ShowTranscript();
                    break;
            }          

            return true;
        }

        #endregion

        private string ProcessInput(string psInput)
        {
            // Each pass shrinks a run of spaces by about half, so up to 16 spaces become one: five
            // spaces go to 3, then 2, then 1.
            string sInput = psInput.Replace("  ", " ").Replace("  ", " ").Replace("  ", " ").Replace("  ", " ");
            string[] saInput = sInput.Split(' ');

            if (saInput.Length == 0) return CommandFail("Invalid Input", sInput );

            // Only "g" leaves the switch to read its clock count; every other case returns inside
            // it.
            switch (saInput[0])
            {
                case "g":
                    if (saInput.Length < 2) return CommandFail("No Clock Cycles Given", sInput);
                    break;

                case "r":
                    RapidHardware.SystemInterface.SystemControl.Reset();
                    return CommandSuccess("Reset");

                case "d":
                    return DisplayInterface();

                case "t":
                    return RapidHardware.Transcript.GetTranscript();

                default:
                    return CommandFail("Invalid Input", sInput);
            }

            // A non-numeric count is rejected before conversion; words after the count are
            // ignored.
            if (!Conversion.IsNumeric(saInput[1])) return CommandFail("Invalid Clock Cycles", sInput);

            int iTime = Conversion.StringToInt(saInput[1]);

            RapidHardware.SystemInterface.SystemControl.Go(iTime);

            // Reports the requested count and the FPGA interface's ClockCycles value, e.g.
            // "Clock(10) - 250".
            return CommandSuccess( "Clock(" + iTime.ToString() + ") - " + RapidHardware.FPGAInterface.ClockCycles.ToString() );
        }

        /// <summary>
        /// Lists every source and then every view, two entries per line. bAlt starts an indented
        /// new line for the first entry of each pair and puts a three-space gap before the second.
        /// Each entry is the name padded to 25 characters, the string value right-aligned in 14 and
        /// the integer value in 6.
        /// </summary>
        private string DisplayInterface()
        {
            bool bAlt = true;

            string sStr = "Inputs:";
            foreach( SignalSource oSignalSource in RapidHardware.SystemInterface.SignalSources.Values )
            {
                if (bAlt)
                {
                    sStr += "\n  ";
                }
                else
                {
                    sStr += "   ";
                }

                bAlt = !bAlt;
                sStr += oSignalSource.Name.PadRight(25, ' ') + oSignalSource.ValueAsString.PadLeft(14, ' ') + " " + oSignalSource.ValueAsInt.ToString().PadLeft(6, ' ');
            }

            sStr += "\n\nViews:";
            bAlt = true;
            foreach (SignalView oSignalView in RapidHardware.SystemInterface.SignalViews.Values)
            {
                if (bAlt)
                {
                    sStr += "\n  ";
                }
                else
                {
                    sStr += "   ";
                }

                bAlt = !bAlt;
                sStr += oSignalView.Name.PadRight(25, ' ') + oSignalView.ValueAsString.PadLeft(14, ' ') + " " + oSignalView.ValueAsInt.ToString().PadLeft(6, ' ');
            }

            return sStr;
        }

        private void txtInput_TextChanged(object sender, EventArgs e)
        {

        }

        private void ChipConsole_Load(object sender, EventArgs e)
        {

        }      
    }
}
