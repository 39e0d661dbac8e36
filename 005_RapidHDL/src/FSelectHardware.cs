/*
 * Dialog that lists the keys of the workbench's RapidHardwares and records which one the user
 * picks. Initialize fills the list after construction, and the OK and Cancel handlers set
 * SelectedHardware and close the form, so callers read the property after it closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for FSelectHardware.
	/// </summary>
	public class FSelectHardware : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstHardware;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private string sSelected;
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lstHardware = new System.Windows.Forms.ListBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstHardware
			// 
			this.lstHardware.FormattingEnabled = true;
			this.lstHardware.Location = new System.Drawing.Point(12, 12);
			this.lstHardware.Name = "lstHardware";
			this.lstHardware.Size = new System.Drawing.Size(198, 160);
			this.lstHardware.TabIndex = 0;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(12, 178);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(87, 22);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "&OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Location = new System.Drawing.Point(123, 178);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(87, 22);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// FSelectHardware
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(224, 210);
			this.ControlBox = false;
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.lstHardware);
			this.Name = "FSelectHardware";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select Hardware";
			this.Load += new System.EventHandler(this.FSelectHardware_Load);
			this.ResumeLayout(false);

		}

		public string SelectedHardware
		{
			get {return sSelected;}
		}

		private System.ComponentModel.IContainer components = null;

		public FSelectHardware()
		{
			InitializeComponent();
		}

		public void Initialize(MasterWorkbench poWorkbench)
		{
			foreach (string skey in poWorkbench.RapidHardwares.Keys)
			{
				lstHardware.Items.Add(skey);
			}
		}

		private void FSelectHardware_Load(object sender, System.EventArgs e)
		{
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			sSelected = "";
			this.Close();
		}

		/// <summary>
		/// SelectedIndex is below zero when no row is chosen, so OK without a choice reports an
		/// empty string, the same as Cancel.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			if (lstHardware.SelectedIndex < 0)
				sSelected = "";
			else
				sSelected = (string)lstHardware.Items[lstHardware.SelectedIndex];
			this.Close();
		}

	}
}
