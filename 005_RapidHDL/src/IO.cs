/*
 * A small Windows Forms control for one named hardware signal. Viewed signals get a Read button
 * and a value label; source signals get a text box and a Write button. AssignSignal sets the name
 * and mode, shows the matching controls and subscribes to the hardware's events. The AfterTest
 * event then looks up the SignalSource and SignalView by that name, and later hardware events
 * refresh the shown value. Dispose and reassignment both unsubscribe the handler.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RapidHDL
{
    public class IO : UserControl
    {
        private Button cmdWrite;
        private Button cmdRead;
        private Label lblSignalName;
        private TextBox txtInput;
        private string sSignalName = "";
        private bool bSource = false;
        private bool bView = false;
        private SignalSource oSource = null;
        private Label lblValue;
        private SignalView oView = null;

        private RapidHardware RapidHardware;

        private System.ComponentModel.IContainer components = null;

        public IO()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Removing a newly created delegate works because delegates compare equal by target
            // and method; after this, the hardware's event no longer refers to this control.
            if (disposing && (RapidHardware != null))
                RapidHardware.RapidHardwareEvent -= new RapidHardware.RapidHardwareEventDelegate(RapidHardwareEvent);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cmdWrite = new Button();
            this.cmdRead = new Button();
            this.lblSignalName = new Label();
            this.txtInput = new TextBox();
            this.lblValue = new Label();
            this.SuspendLayout();
            // 
            // cmdWrite
            // 
            this.cmdWrite.Location = new Point(3, 67);
            this.cmdWrite.Name = "cmdWrite";
            this.cmdWrite.Size = new Size(72, 21);
            this.cmdWrite.TabIndex = 1;
            this.cmdWrite.Text = "Write";
            this.cmdWrite.UseVisualStyleBackColor = true;
            this.cmdWrite.Click += new System.EventHandler(this.cmdWrite_Click);
            // 
            // cmdRead
            // 
            this.cmdRead.Location = new Point(3, 3);
            this.cmdRead.Name = "cmdRead";
            this.cmdRead.Size = new Size(72, 21);
            this.cmdRead.TabIndex = 4;
            this.cmdRead.Text = "Read";
            this.cmdRead.UseVisualStyleBackColor = true;
            this.cmdRead.Click += new System.EventHandler(this.cmdRead_Click);
            // 
            // lblSignalName
            // 
            this.lblSignalName.AutoSize = true;
            this.lblSignalName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSignalName.Location = new Point(101, 3);
            this.lblSignalName.Name = "lblSignalName";
            this.lblSignalName.Size = new Size(113, 13);
            this.lblSignalName.TabIndex = 0;
            this.lblSignalName.Text = "UnAssigned Signal";
            // 
            // txtInput
            // 
            this.txtInput.Location = new Point(109, 68);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new Size(105, 20);
            this.txtInput.TabIndex = 2;
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.lblValue.Location = new Point(12, 36);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new Size(35, 13);
            this.lblValue.TabIndex = 3;
            this.lblValue.Text = "label1";
            // 
            // IO
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.cmdRead);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.cmdWrite);
            this.Controls.Add(this.lblSignalName);
            this.Name = "IO";
            this.Size = new Size(258, 93);
            this.Load += new System.EventHandler(this.IO_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void IO_Load(object sender, System.EventArgs e)
        {
            
        }

        public void AssignSignal(RapidHardware poRapidHardware, string psSignalName, bool pbSource, bool pbView)
        {
            // Drops the handler from any previously assigned hardware before switching.
            if (this.RapidHardware != null)
                this.RapidHardware.RapidHardwareEvent -= new RapidHardware.RapidHardwareEventDelegate(RapidHardwareEvent);
            this.RapidHardware = poRapidHardware;
            this.sSignalName = psSignalName;
            this.bSource = pbSource;
            this.bView = pbView;

            ArrangeDisplay();

            // The handler moves to this hardware. The source and view are looked up only on
            // AfterTest, so Read and Write do nothing before that event.
            this.RapidHardware.RapidHardwareEvent += new RapidHardware.RapidHardwareEventDelegate(RapidHardwareEvent);
        }

        private void ArrangeDisplay()
        {
            this.lblSignalName.Text = this.sSignalName;

            if (bSource)
            {
                this.txtInput.Visible = true;
                this.cmdWrite.Visible = true;
            }
            else
            {
                this.txtInput.Visible = false;
                this.cmdWrite.Visible = false;
            }

            // The value shows ?? until a read, a write or a refresh event fills it.
            this.lblValue.Text = "??";

            if (this.bView) this.cmdRead.Visible = true;
            else this.cmdRead.Visible = false;
        }

        private void RefreshValue()
        {
            if (sSignalName == "") return;
            if (oView == null) return;

            lblValue.Text = oView.ValueAsString;
        }

        /// <summary>
        /// Returns true for every event, including the ones it does not handle.
        /// </summary>
        private bool RapidHardwareEvent(RapidHardware poRapidHardware, RapidHardwareEventTypes pEventType, object oParam1, object oParam2)
        {
            switch (pEventType)
            {
                case RapidHardwareEventTypes.AfterTest:

                    GetSignalObjects();

                    break;
                case RapidHardwareEventTypes.AfterHardwareExecute:

                    RefreshValue();

                    break;
                case RapidHardwareEventTypes.HardwareStarted:

                    RefreshValue();

                    break;
            }

            return true;

        }

        private void GetSignalObjects()
        {
            // Each lookup runs only for the role chosen in AssignSignal, so a view-only control
            // never gets a source and Write stays inert.
            if (sSignalName == "") return;

            if (bSource) oSource = RapidHardware.SystemInterface.GetSignalSource(sSignalName);
            if (bView) oView = RapidHardware.SystemInterface.GetSignalView(sSignalName);
        }

        private void cmdRead_Click(object sender, System.EventArgs e)
        {
            RefreshValue();
        }

        private void cmdWrite_Click(object sender, System.EventArgs e)
        {
            if (sSignalName == "") return;
            if (oSource == null) return;

            // Non-numeric text is reported in the value label, and nothing is written.
            if (!Conversion.IsNumeric(txtInput.Text))
            {
                lblValue.Text = "Non-Numeric Input";
                return;
            }

            oSource.ValueAsInt = Conversion.StringToInt(txtInput.Text);

            // Shows the value as the source reports it after the assignment, not the raw text that
            // was typed.
            lblValue.Text = oSource.ValueAsString;


        }

    }
}
