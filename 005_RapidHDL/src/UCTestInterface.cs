/*
 * Base Windows Forms control that holds a RapidHardware instance; SetRapidHardware stores it and
 * then calls InitializeInterface.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RapidHDL
{
    public class UCTestInterface : UserControl
    {
        public RapidHardware oRapidHardware;

        private System.ComponentModel.IContainer components = null;

        public UCTestInterface()
        {
            InitializeComponent();
        }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "UCTestInterface";
            this.Size = new Size(835, 178);
            this.Load += new EventHandler(this.UCTestInterface_Load);
            this.ResumeLayout(false);
        }

        private void UCTestInterface_Load(object sender, EventArgs e)
        {

        }

        //**********************************************
        // Functions
        //**********************************************

       public void SetRapidHardware(RapidHardware poRapidHardware)
        {
            oRapidHardware = poRapidHardware;

            // Called after the field is set, so an override of InitializeInterface can use
            // oRapidHardware.
            InitializeInterface();
        }
        /// <summary>
        /// Does nothing here. A derived control can override it, and it runs again on every
        /// SetRapidHardware call.
        /// </summary>
        public virtual void InitializeInterface()
        {

        }
    }
}
