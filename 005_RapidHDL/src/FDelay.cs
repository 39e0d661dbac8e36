/*
 * Shows a small fixed-size dialog with a caption, a message and a progress bar that fills over a
 * given time and then closes itself. After construction, SetupDelay sets the texts and starts the
 * timer. Each tick advances the shared counter iTicks, and the hundredth tick stops the timer and
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



namespace RapidHDL
{
    public class FDelay : Form
    {
        #region WINDOWS
        private IContainer components = null;

        private ProgressBar pbWait;
        private Label lblWait;
        private System.Windows.Forms.Timer tmrWait;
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
            this.pbWait = new System.Windows.Forms.ProgressBar();
            this.lblWait = new System.Windows.Forms.Label();
            this.tmrWait = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // pbWait
            // 
            this.pbWait.Location = new System.Drawing.Point(12, 42);
            this.pbWait.Name = "pbWait";
            this.pbWait.Size = new System.Drawing.Size(221, 21);
            this.pbWait.TabIndex = 0;
            this.pbWait.Click += new System.EventHandler(this.pbWait_Click);
            // 
            // lblWait
            // 
            this.lblWait.Location = new System.Drawing.Point(12, 9);
            this.lblWait.Name = "lblWait";
            this.lblWait.Size = new System.Drawing.Size(221, 26);
            this.lblWait.TabIndex = 1;
            this.lblWait.Text = "This is a really long long message to fit.";
            this.lblWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tmrWait
            // 
            this.tmrWait.Tick += new System.EventHandler(this.tmrWait_Tick);
            // 
            // FDelay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(245, 78);
            this.ControlBox = false;
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.pbWait);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FDelay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FDelay";
            this.Load += new System.EventHandler(this.FDelay_Load);
            this.ResumeLayout(false);

        }
        #endregion
        Int32 iTicks = 0;

        public FDelay()
        {
            InitializeComponent();
        }
        private void FDelay_Load(object sender, EventArgs e)
        {
        }

        public void SetupDelay(Double pdblSeconds, String psCaption, String psLabel)
        {
            this.Text = psCaption;
            lblWait.Text = psLabel;

            // Splits the delay into 100 ticks: 2.0 seconds gives (2.0 / 100) * 1000 = 20 ms per
            // tick, and the cast drops any fraction of a millisecond.
            tmrWait.Interval = (Int32)((pdblSeconds / 100.0) * 1000); // timer object requires whole miliseconds
            tmrWait.Enabled = true;
        }

        private void tmrWait_Tick(object sender, EventArgs e)
        {
            iTicks += 1;
            // Tick 100 closes the form instead of setting the bar, so the bar only shows 1 to 99,
            // within its default 0 to 100 range.
            if (iTicks >= 100)
            {
                tmrWait.Enabled = false;
                this.Close();
                return;
            }
            else
                pbWait.Value = iTicks;
        }

        private void pbWait_Click(object sender, EventArgs e)
        {

        }
    }


}
