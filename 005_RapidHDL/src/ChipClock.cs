/*
 * A WinForms control panel for a RapidHardware system. Assigning the RapidHardware property runs a
 * loopback IO test, sets the build button according to the settings, and resets the system. The
 * buttons reset the system, run a number of clock cycles, run scripts, toggle a free-running
 * clock, or rebuild the hardware. Each action ends in UpdateEvent, which refreshes the displays
 * with the clock paused. Once AttachMicro has supplied two signal names, a micro-stepper and a
 * timer-driven debugger become available. Both clock the design until the op signal reads "1",
 * then read the PC signal and ask an attached MicroTrace for the matching source line.
 */
using System;
using System.Windows.Forms;

namespace RapidHDL
{
    public class ChipClock : UserControl
    {
        #region User Interface Code

        private Button cmdReset;
        private Button cmdStep;
        private NumericUpDown txtCycles;
        private Label lblClock;
        private Button cmdStatus;
        private Button cmdBuildHardware;
        private System.Windows.Forms.Timer tmrBuild;
        private System.ComponentModel.IContainer components = null;

        private Button cmdScript;
        private Button cmdClock;
        private Button cmdRefresh;
        private Button cmdMicroStep;
        private Label lblMicroAddress;
        private Button cmdMicroDBG;
        private System.Windows.Forms.Timer tmrDBG;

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

			this.components = new System.ComponentModel.Container();
			this.cmdReset = new System.Windows.Forms.Button();
			this.cmdStep = new System.Windows.Forms.Button();
			this.txtCycles = new System.Windows.Forms.NumericUpDown();
			this.lblClock = new System.Windows.Forms.Label();
			this.cmdStatus = new System.Windows.Forms.Button();
			this.cmdBuildHardware = new System.Windows.Forms.Button();
			this.tmrBuild = new System.Windows.Forms.Timer(this.components);
			this.cmdScript = new System.Windows.Forms.Button();
			this.cmdClock = new System.Windows.Forms.Button();
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.cmdMicroStep = new System.Windows.Forms.Button();
			this.lblMicroAddress = new System.Windows.Forms.Label();
			this.cmdMicroDBG = new System.Windows.Forms.Button();
			this.tmrDBG = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtCycles)).BeginInit();
			this.SuspendLayout();
			//
			//cmdReset
			//
			this.cmdReset.Location = new System.Drawing.Point(0, 3);
			this.cmdReset.Name = "cmdReset";
			this.cmdReset.Size = new System.Drawing.Size(50, 20);
			this.cmdReset.TabIndex = 0;
			this.cmdReset.Text = "Reset";
			this.cmdReset.UseVisualStyleBackColor = true;
			this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
			//
			//cmdStep
			//
			this.cmdStep.Location = new System.Drawing.Point(56, 3);
			this.cmdStep.Name = "cmdStep";
			this.cmdStep.Size = new System.Drawing.Size(50, 20);
			this.cmdStep.TabIndex = 1;
			this.cmdStep.Text = "Step";
			this.cmdStep.UseVisualStyleBackColor = true;
			this.cmdStep.Click += new System.EventHandler(this.cmdStep_Click);
			//
			//txtCycles
			//
			this.txtCycles.Location = new System.Drawing.Point(112, 3);
			this.txtCycles.Name = "txtCycles";
			this.txtCycles.Size = new System.Drawing.Size(82, 20);
			this.txtCycles.TabIndex = 2;
			this.txtCycles.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			//
			//lblClock
			//
			this.lblClock.Location = new System.Drawing.Point(89, 27);
			this.lblClock.Name = "lblClock";
			this.lblClock.Size = new System.Drawing.Size(105, 18);
			this.lblClock.TabIndex = 3;
			this.lblClock.Text = "0";
			this.lblClock.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblClock.Click += new System.EventHandler(this.lblClock_Click);
			//
			//cmdStatus
			//
			this.cmdStatus.Location = new System.Drawing.Point(0, 27);
			this.cmdStatus.Name = "cmdStatus";
			this.cmdStatus.Size = new System.Drawing.Size(83, 20);
			this.cmdStatus.TabIndex = 4;
			this.cmdStatus.Text = "Status";
			this.cmdStatus.UseVisualStyleBackColor = true;
			this.cmdStatus.Click += new System.EventHandler(this.cmdStatus_Click);
			//
			//cmdBuildHardware
			//
			this.cmdBuildHardware.Location = new System.Drawing.Point(0, 53);
			this.cmdBuildHardware.Name = "cmdBuildHardware";
			this.cmdBuildHardware.Size = new System.Drawing.Size(202, 20);
			this.cmdBuildHardware.TabIndex = 5;
			this.cmdBuildHardware.Text = "Build Hardware";
			this.cmdBuildHardware.UseVisualStyleBackColor = true;
			this.cmdBuildHardware.Click += new System.EventHandler(this.cmdBuildHardware_Click);
			//
			//tmrBuild
			//
			this.tmrBuild.Interval = 1000;
			this.tmrBuild.Tick += new System.EventHandler(this.tmrBuild_Tick);
			//
			//cmdScript
			//
			this.cmdScript.Location = new System.Drawing.Point(213, 3);
			this.cmdScript.Name = "cmdScript";
			this.cmdScript.Size = new System.Drawing.Size(73, 22);
			this.cmdScript.TabIndex = 7;
			this.cmdScript.Text = "Script";
			this.cmdScript.UseVisualStyleBackColor = true;
			this.cmdScript.Click += new System.EventHandler(this.cmdScript_Click);
			//
			//cmdClock
			//
			this.cmdClock.Location = new System.Drawing.Point(213, 53);
			this.cmdClock.Name = "cmdClock";
			this.cmdClock.Size = new System.Drawing.Size(73, 20);
			this.cmdClock.TabIndex = 8;
			this.cmdClock.Text = "Clock - Off";
			this.cmdClock.UseVisualStyleBackColor = true;
			this.cmdClock.Click += new System.EventHandler(this.cmdClock_Click);
			//
			//cmdRefresh
			//
			this.cmdRefresh.Location = new System.Drawing.Point(213, 27);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.Size = new System.Drawing.Size(73, 21);
			this.cmdRefresh.TabIndex = 9;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.UseVisualStyleBackColor = true;
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			//
			//cmdMicroStep
			//
			this.cmdMicroStep.Location = new System.Drawing.Point(292, 3);
			this.cmdMicroStep.Name = "cmdMicroStep";
			this.cmdMicroStep.Size = new System.Drawing.Size(73, 22);
			this.cmdMicroStep.TabIndex = 10;
			this.cmdMicroStep.Text = "Micro Step";
			this.cmdMicroStep.UseVisualStyleBackColor = true;
			this.cmdMicroStep.Visible = false;
			this.cmdMicroStep.Click += new System.EventHandler(this.cmdMicroStep_Click);
			//
			//lblMicroAddress
			//
			this.lblMicroAddress.Location = new System.Drawing.Point(292, 27);
			this.lblMicroAddress.Name = "lblMicroAddress";
			this.lblMicroAddress.Size = new System.Drawing.Size(73, 18);
			this.lblMicroAddress.TabIndex = 11;
			this.lblMicroAddress.Text = "0";
			this.lblMicroAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblMicroAddress.Visible = false;
			//
			//cmdMicroDBG
			//
			this.cmdMicroDBG.Location = new System.Drawing.Point(292, 51);
			this.cmdMicroDBG.Name = "cmdMicroDBG";
			this.cmdMicroDBG.Size = new System.Drawing.Size(73, 22);
			this.cmdMicroDBG.TabIndex = 12;
			this.cmdMicroDBG.Text = "Micro DBG";
			this.cmdMicroDBG.UseVisualStyleBackColor = true;
			this.cmdMicroDBG.Visible = false;
			this.cmdMicroDBG.Click += new System.EventHandler(this.cmdMicroDBG_Click);
			//
			//tmrDBG
			//
			this.tmrDBG.Interval = 1;
			this.tmrDBG.Tick += new System.EventHandler(this.tmrDBG_Tick);
			//
			//ChipClock
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmdMicroDBG);
			this.Controls.Add(this.lblMicroAddress);
			this.Controls.Add(this.cmdMicroStep);
			this.Controls.Add(this.cmdRefresh);
			this.Controls.Add(this.cmdClock);
			this.Controls.Add(this.cmdScript);
			this.Controls.Add(this.cmdBuildHardware);
			this.Controls.Add(this.cmdStatus);
			this.Controls.Add(this.lblClock);
			this.Controls.Add(this.txtCycles);
			this.Controls.Add(this.cmdStep);
			this.Controls.Add(this.cmdReset);
			this.Name = "ChipClock";
			this.Size = new System.Drawing.Size(372, 76);
			this.Load += new System.EventHandler(this.ChipClock_Load);
			((System.ComponentModel.ISupportInitialize)(this.txtCycles)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion User Interface Code

        public ChipClock()
        {
            InitializeComponent();
        }

        private RapidHardware oRapidHardware;

        /// <summary>
        /// The setter returns before touching anything when given null. Otherwise the order is
        /// fixed: IO test, then build-button label, then reset. cmdReset_Click needs
        /// oRapidHardware, which is why it runs last.
        /// </summary>
        public RapidHardware RapidHardware
        {
            get { return oRapidHardware; }
            set
            {
                oRapidHardware = value;
                if (oRapidHardware == null) return;

                DoIOTest();

                if (oRapidHardware.Settings.RunFromXilinx)
                {
                    if (!oRapidHardware.Structure.FileChanged)
                    {
                        cmdBuildHardware.Text = "Build Hardware";
                    }
                    else
                    {
                        cmdBuildHardware.Text = "Build Hardware (Required!)";
                    }
                }
                else
                {
                    // When not running from Xilinx there is nothing to build, so the button is
                    // hidden rather than relabelled.
                    cmdBuildHardware.Visible = false;
                }
                cmdReset_Click(this, null);
            }
        }

#region  Publics For Demo Mode
        public delegate void UpdateHandler();
        /// <summary>
        /// Raised from UpdateEvent after the display refresh, while any running clock is paused.
        /// </summary>
        public event UpdateHandler Updated;
        
        public void AttachMicroTrace(MicroTrace poMicroTrace)
        {
            oMicroTrace = poMicroTrace;
        }        
        /// <summary>
        /// Set by AttachMicroTrace. It stays null if that method is never called; the handlers
        /// check for that before using it.
        /// </summary>
        private MicroTrace oMicroTrace = null;
        /// <summary>
        /// Text of the source line last returned by MicroTrace.SetAddress, or "BREAK". It is empty
        /// until the first step, and stepping checks whether it starts with WRITE or READ_.
        /// </summary>
        private string sCodeLine = "";
        private string sNextOpSignal = "";
        private string sPCSignal = "";
        /// <summary>
        /// This uses the RapidHardware property, so it must be called after that property is set.
        /// The micro-step and debug handlers read oPC and oOp, so they depend on this call having
        /// run.
        /// </summary>
        public void AttachMicro(string psNextOpSignal, string psPCSignal)
        {
            cmdMicroStep.Visible = true;
            cmdMicroDBG.Visible = true;
            lblMicroAddress.Visible = true;

            sNextOpSignal = psNextOpSignal;
            sPCSignal = psPCSignal;

            oPC = RapidHardware.SystemInterface.GetSignalView(sPCSignal);
            oOp = RapidHardware.SystemInterface.GetSignalView(sNextOpSignal);
        }

#endregion

        /// <summary>
        /// A running clock is stopped while the displays refresh and Updated handlers run, then
        /// restarted. The button label is taken from the clock state after the restart, not from
        /// the saved flag.
        /// </summary>
        private void UpdateEvent()
        {
            Boolean blnClockRunning = oRapidHardware.SystemInterface.SystemControl.IsClockRunning();
            if (blnClockRunning) oRapidHardware.SystemInterface.SystemControl.StopClock();
            oRapidHardware.DisplayManager.Refresh();
            if (Updated != null) Updated();
            if (blnClockRunning) oRapidHardware.SystemInterface.SystemControl.StartClock();
            if (oRapidHardware.SystemInterface.SystemControl.IsClockRunning())
            {
                cmdClock.Text = "Clock - On";
            }
            else
            {
                cmdClock.Text = "Clock - Off";
            }
        }

        private void cmdReset_Click(object sender, EventArgs e)
        {
            oRapidHardware.SystemInterface.SystemControl.Reset();
            // Signal sources get their default values only after the reset.
            oRapidHardware.SystemInterface.ApplySignalSourceDefaults();
            lblClock.Text = "0";
            UpdateEvent();
        }

        private void cmdStep_Click(object sender, EventArgs e)
        {
            // The NumericUpDown value is cast to int, so the default of 1 runs one cycle. The
            // label then shows the total count from SystemControl, not just this step.
            oRapidHardware.SystemInterface.SystemControl.Go((int)(txtCycles.Value));
            long lCycles = oRapidHardware.SystemInterface.SystemControl.ClockCycles();
            lblClock.Text = lCycles.ToString();
            UpdateEvent();
        }

        /// <summary>
        /// Loopback test: each value written to io_test_source must read back from .io_test. With
        /// 55, 0 and 10 in turn, the first mismatch logs its own transcript message and returns
        /// false.
        /// </summary>
        private Boolean IOTest()
        {
            SignalSource oSignal = RapidHardware.SystemInterface.GetSignalSource("io_test_source");
            SignalView oView = RapidHardware.SystemInterface.GetSignalView(".io_test");

            oSignal.ValueAsInt = 55;
            if (oView.ValueAsInt != 55)
            {
                RapidHardware.Transcript.AddTranscript("IO Test Failed");
                return false;
            }
            oSignal.ValueAsInt = 0;
            if (oView.ValueAsInt != 0)
            {
                RapidHardware.Transcript.AddTranscript("IO Test Failed - Test B");
                return false;
            }
            oSignal.ValueAsInt = 10;
            if (oView.ValueAsInt != 10)
            {
                RapidHardware.Transcript.AddTranscript("IO Test Failed - 10");
                return false;
            }
            RapidHardware.Transcript.AddTranscript("STARTUP IO Test Complete");
            return true;
        }

        private void DoIOTest()
        {
            if (IOTest())
            {
                cmdStatus.Text = "Status - OK";
            }
            else
            {
                cmdStatus.Text = "IO Error";
            }
        }

        private void cmdStatus_Click(object sender, EventArgs e)
        {
            DoIOTest();

            // The transcript shown includes the message from the IO test just rerun.
            MessageBox.Show(RapidHardware.Transcript.GetTranscript());
        }


        private void lblClock_Click(object sender, EventArgs e)
        {

        }

        private DateTime dStartTime;

        private void cmdBuildHardware_Click(object sender, EventArgs e)
        {
            dStartTime = System.DateTime.Now;
            tmrBuild.Enabled = true;

            // BuildHardware runs with tmrBuild enabled, so tmrBuild_Tick can show the elapsed time
            // while the build is in progress.
            Boolean blnBuilt = oRapidHardware.Structure.BuildHardware(false);

            tmrBuild.Enabled = false;
            if (blnBuilt)
            {
                cmdBuildHardware.Text = "Hardware Build Complete";
                // After a successful build the loopback test runs again and logs its result to the
                // transcript.
                IOTest();
            }
            else
            {
                cmdStatus.Text = "Hardware Error";
                cmdBuildHardware.Text = "Hardware Build Not Ready";
            }
        }

        private void tmrBuild_Tick(object sender, EventArgs e)
        {
            TimeSpan tsBuildTime = System.DateTime.Now - dStartTime;
            // Shows the minutes and seconds parts of the elapsed time without zero padding; for
            // example, 65 seconds shows "{1:5}".
            cmdBuildHardware.Text = "Building Hardware {" + tsBuildTime.Minutes.ToString() + ":" + tsBuildTime.Seconds.ToString() + "}";
        }

        private void cmdScript_Click(object sender, EventArgs e)
        {
            // Script output goes to the shared transcript. The cycle label is refreshed afterwards
            // because scripts advance the clock.
            oRapidHardware.HardwareScripts.DoScripts(true);

            RapidHardware.Transcript.AddTranscript(oRapidHardware.HardwareScripts.Transcript);

            long lCycles = oRapidHardware.SystemInterface.SystemControl.ClockCycles();
            lblClock.Text = lCycles.ToString();
            UpdateEvent();
        }

        private void cmdClock_Click(object sender, EventArgs e)
        {
            if (oRapidHardware.SystemInterface.SystemControl.IsClockRunning())
            {
                oRapidHardware.SystemInterface.SystemControl.StopClock();
            }
            else
            {
                oRapidHardware.SystemInterface.SystemControl.StartClock();
            }
            UpdateEvent();
        }

        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            UpdateEvent();
        }

        /// <summary>
        /// Gives outside callers the same refresh as the Refresh button.
        /// </summary>
        public void RefreshSignalViews()
        {
            UpdateEvent();
        }


        SignalView oPC;
        SignalView oOp;

        /// <summary>
        /// If the current line has more than five characters and starts with WRITE or READ_ in any
        /// case, 15 cycles run first. The clock then advances one cycle at a time until the op
        /// signal reads "1", takes one more cycle to move past it, and advances again to the next
        /// "1". The PC at that point picks the source line for the next step.
        /// </summary>
        private void cmdMicroStep_Click(object sender, EventArgs e)
        {
            if (sCodeLine.Length > 5)
            {
                string sOp = sCodeLine.Substring(0, 5).ToUpper();

                if (sOp == "WRITE" || sOp == "READ_")
                {
                    oRapidHardware.SystemInterface.SystemControl.Go(15);
                }
            }
            while (oOp.ValueAsString.Trim() != "1")
            {
                oRapidHardware.SystemInterface.SystemControl.Go(1);
            }
            oRapidHardware.SystemInterface.SystemControl.Go(1);
            while (oOp.ValueAsString.Trim() != "1")
            {
                oRapidHardware.SystemInterface.SystemControl.Go(1);
            }

            int iAddress = oPC.ValueAsInt;
            lblMicroAddress.Text = iAddress.ToString();

            if (oMicroTrace != null)
            {
                // The returned line text becomes sCodeLine, which drives the WRITE/READ_ check on
                // the next step.
                sCodeLine = oMicroTrace.SetAddress(iAddress);
            }
            UpdateEvent();
        }
        private void ChipClock_Load(object sender, EventArgs e)
        {

        }

        private void cmdMicroDBG_Click(object sender, EventArgs e)
        {
            if (oMicroTrace == null)
            {
                cmdMicroDBG.Visible = false;
                return;
            }
            // Each click toggles free-running debug; the timer fires every millisecond.
            tmrDBG.Enabled = !tmrDBG.Enabled;

            // Ticks do not refresh the display, so the refresh happens once when debugging stops.
            if (!tmrDBG.Enabled) UpdateEvent();
        }

        private void tmrDBG_Tick(object sender, EventArgs e)
        {
            // A tick can arrive after the timer has been disabled; this guard makes it do nothing.
            if(tmrDBG.Enabled == false) return;
            if (sCodeLine.Length > 5)
            {
                string sOp = sCodeLine.Substring(0, 5).ToUpper();

                if (sOp == "WRITE" || sOp == "READ_")
                {
                    oRapidHardware.SystemInterface.SystemControl.Go(15);
                }
            }
            while (oOp.ValueAsString.Trim() != "1")
            {
                oRapidHardware.SystemInterface.SystemControl.Go(1);
            }
            oRapidHardware.SystemInterface.SystemControl.Go(1);
            while (oOp.ValueAsString.Trim() != "1")
            {
                oRapidHardware.SystemInterface.SystemControl.Go(1);
            }

            int iAddress = oPC.ValueAsInt;
            sCodeLine = oMicroTrace.SetAddress(iAddress);
            // SetAddress returns "BREAK" when the PC address is a breakpoint, which stops the
            // timer and refreshes the display.
            if (sCodeLine == "BREAK")
            {
                tmrDBG.Enabled = false;
                UpdateEvent();
            }
        }

    }
}
