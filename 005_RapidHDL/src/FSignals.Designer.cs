using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Resources;


namespace RapidHDL
{
  partial class FSignals
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FSignals));
      this.tvHardware = new System.Windows.Forms.TreeView();
      this.pgView = new System.Windows.Forms.PropertyGrid();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.cbTrace = new System.Windows.Forms.CheckBox();
      this.cbTranscript = new System.Windows.Forms.CheckBox();
      this.cmdCopy = new System.Windows.Forms.Button();
      this.ctlTrace = new RapidHDL.MicroTrace();
      this.ctlTextView = new RapidHDL.TextViewer();
      this.splitContainer3 = new System.Windows.Forms.SplitContainer();
      this.cmdDock = new System.Windows.Forms.Button();
      this.cmd3 = new System.Windows.Forms.Button();
      this.cmd2 = new System.Windows.Forms.Button();
      this.cmd1 = new System.Windows.Forms.Button();
      this.ctlChip = new RapidHDL.ChipClock();
      this.imgList = new System.Windows.Forms.ImageList(this.components);
      this.tmrTranscript = new System.Windows.Forms.Timer(this.components);
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.splitContainer3.Panel1.SuspendLayout();
      this.splitContainer3.Panel2.SuspendLayout();
      this.splitContainer3.SuspendLayout();
      this.SuspendLayout();
      // 
      // tvHardware
      // 
      this.tvHardware.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tvHardware.Location = new System.Drawing.Point(0, 0);
      this.tvHardware.Name = "tvHardware";
      this.tvHardware.Size = new System.Drawing.Size(490, 262);
      this.tvHardware.TabIndex = 1;
      this.tvHardware.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvHardware_AfterSelect);
      // 
      // pgView
      // 
      this.pgView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pgView.Location = new System.Drawing.Point(0, 0);
      this.pgView.Name = "pgView";
      this.pgView.Size = new System.Drawing.Size(534, 262);
      this.pgView.TabIndex = 2;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(0, 0);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.ctlTrace);
      this.splitContainer1.Panel2.Controls.Add(this.ctlTextView);
      this.splitContainer1.Size = new System.Drawing.Size(1028, 525);
      this.splitContainer1.SplitterDistance = 262;
      this.splitContainer1.TabIndex = 4;
      // 
      // splitContainer2
      // 
      this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer2.Location = new System.Drawing.Point(0, 0);
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      this.splitContainer2.Panel1.Controls.Add(this.cbTrace);
      this.splitContainer2.Panel1.Controls.Add(this.cbTranscript);
      this.splitContainer2.Panel1.Controls.Add(this.tvHardware);
      // 
      // splitContainer2.Panel2
      // 
      this.splitContainer2.Panel2.Controls.Add(this.cmdCopy);
      this.splitContainer2.Panel2.Controls.Add(this.pgView);
      this.splitContainer2.Size = new System.Drawing.Size(1028, 262);
      this.splitContainer2.SplitterDistance = 490;
      this.splitContainer2.TabIndex = 0;
      // 
      // cbTrace
      // 
      this.cbTrace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbTrace.AutoSize = true;
      this.cbTrace.BackColor = System.Drawing.SystemColors.Window;
      this.cbTrace.FlatAppearance.BorderColor = System.Drawing.Color.Blue;
      this.cbTrace.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.cbTrace.Location = new System.Drawing.Point(416, 17);
      this.cbTrace.Name = "cbTrace";
      this.cbTrace.Size = new System.Drawing.Size(52, 17);
      this.cbTrace.TabIndex = 5;
      this.cbTrace.Text = "Trace";
      this.cbTrace.UseVisualStyleBackColor = false;
      this.cbTrace.CheckedChanged += new System.EventHandler(this.cbTrace_CheckedChanged);
      // 
      // cbTranscript
      // 
      this.cbTranscript.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbTranscript.AutoSize = true;
      this.cbTranscript.BackColor = System.Drawing.SystemColors.Window;
      this.cbTranscript.Checked = true;
      this.cbTranscript.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbTranscript.FlatAppearance.BorderColor = System.Drawing.Color.Blue;
      this.cbTranscript.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.cbTranscript.Location = new System.Drawing.Point(416, 3);
      this.cbTranscript.Name = "cbTranscript";
      this.cbTranscript.Size = new System.Drawing.Size(71, 17);
      this.cbTranscript.TabIndex = 4;
      this.cbTranscript.Text = "Transcript";
      this.cbTranscript.UseVisualStyleBackColor = false;
      // 
      // cmdCopy
      // 
      this.cmdCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdCopy.Location = new System.Drawing.Point(484, 243);
      this.cmdCopy.Name = "cmdCopy";
      this.cmdCopy.Size = new System.Drawing.Size(50, 19);
      this.cmdCopy.TabIndex = 8;
      this.cmdCopy.Text = "Copy";
      this.cmdCopy.UseVisualStyleBackColor = true;
      this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
      // 
      // ctlTrace
      // 
      this.ctlTrace.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctlTrace.Location = new System.Drawing.Point(0, 0);
      this.ctlTrace.Name = "ctlTrace";
      this.ctlTrace.Size = new System.Drawing.Size(1028, 259);
      this.ctlTrace.TabIndex = 1;
      this.ctlTrace.Visible = false;
      // 
      // ctlTextView
      // 
      this.ctlTextView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctlTextView.Location = new System.Drawing.Point(0, 0);
      this.ctlTextView.Name = "ctlTextView";
      this.ctlTextView.ReadOnly = false;
      this.ctlTextView.Size = new System.Drawing.Size(1028, 259);
      this.ctlTextView.TabIndex = 0;
      // 
      // splitContainer3
      // 
      this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer3.Location = new System.Drawing.Point(0, 0);
      this.splitContainer3.Name = "splitContainer3";
      this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer3.Panel1
      // 
      this.splitContainer3.Panel1.Controls.Add(this.cmdDock);
      this.splitContainer3.Panel1.Controls.Add(this.cmd3);
      this.splitContainer3.Panel1.Controls.Add(this.cmd2);
      this.splitContainer3.Panel1.Controls.Add(this.cmd1);
      this.splitContainer3.Panel1.Controls.Add(this.ctlChip);
      // 
      // splitContainer3.Panel2
      // 
      this.splitContainer3.Panel2.Controls.Add(this.splitContainer1);
      this.splitContainer3.Size = new System.Drawing.Size(1028, 609);
      this.splitContainer3.SplitterDistance = 80;
      this.splitContainer3.TabIndex = 5;
      // 
      // cmdDock
      // 
      this.cmdDock.Location = new System.Drawing.Point(473, 0);
      this.cmdDock.Name = "cmdDock";
      this.cmdDock.Size = new System.Drawing.Size(75, 23);
      this.cmdDock.TabIndex = 7;
      this.cmdDock.Text = "Dock";
      this.cmdDock.UseVisualStyleBackColor = true;
      this.cmdDock.Visible = false;
      this.cmdDock.Click += new System.EventHandler(this.cmdDock_Click);
      // 
      // cmd3
      // 
      this.cmd3.Location = new System.Drawing.Point(382, 54);
      this.cmd3.Name = "cmd3";
      this.cmd3.Size = new System.Drawing.Size(75, 23);
      this.cmd3.TabIndex = 6;
      this.cmd3.Text = "Action 3";
      this.cmd3.UseVisualStyleBackColor = true;
      this.cmd3.Click += new System.EventHandler(this.cmd3_Click);
      // 
      // cmd2
      // 
      this.cmd2.Location = new System.Drawing.Point(382, 27);
      this.cmd2.Name = "cmd2";
      this.cmd2.Size = new System.Drawing.Size(75, 25);
      this.cmd2.TabIndex = 5;
      this.cmd2.Text = "Action 2";
      this.cmd2.UseVisualStyleBackColor = true;
      this.cmd2.Click += new System.EventHandler(this.cmd2_Click);
      // 
      // cmd1
      // 
      this.cmd1.Location = new System.Drawing.Point(382, 3);
      this.cmd1.Name = "cmd1";
      this.cmd1.Size = new System.Drawing.Size(75, 23);
      this.cmd1.TabIndex = 4;
      this.cmd1.Text = "Action 1";
      this.cmd1.UseVisualStyleBackColor = true;
      this.cmd1.Click += new System.EventHandler(this.cmd1_Click);
      // 
      // ctlChip
      // 
      this.ctlChip.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctlChip.Location = new System.Drawing.Point(0, 0);
      this.ctlChip.Name = "ctlChip";
      this.ctlChip.RapidHardware = null;
      this.ctlChip.Size = new System.Drawing.Size(1028, 80);
      this.ctlChip.TabIndex = 3;
      this.ctlChip.Load += new System.EventHandler(this.ctlChip_Load);
      this.ctlChip.Updated += new RapidHDL.ChipClock.UpdateHandler(this.ctlChip_Updated);
      // 
      // imgList
      // 
      this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
      this.imgList.TransparentColor = System.Drawing.Color.Transparent;
      this.imgList.Images.SetKeyName(0, "");
      this.imgList.Images.SetKeyName(1, "");
      this.imgList.Images.SetKeyName(2, "");
      this.imgList.Images.SetKeyName(3, "");
      this.imgList.Images.SetKeyName(4, "");
      this.imgList.Images.SetKeyName(5, "");
      this.imgList.Images.SetKeyName(6, "");
      this.imgList.Images.SetKeyName(7, "");
      this.imgList.Images.SetKeyName(8, "");
      this.imgList.Images.SetKeyName(9, "");
      this.imgList.Images.SetKeyName(10, "");
      this.imgList.Images.SetKeyName(11, "274_2.ico");
      this.imgList.Images.SetKeyName(12, "View Code.ico");
      this.imgList.Images.SetKeyName(13, "");
      this.imgList.Images.SetKeyName(14, "");
      this.imgList.Images.SetKeyName(15, "");
      this.imgList.Images.SetKeyName(16, "");
      this.imgList.Images.SetKeyName(17, "");
      this.imgList.Images.SetKeyName(18, "rainbowfractal1-1.jpg");
      this.imgList.Images.SetKeyName(19, "OYJJANGV.gif");
      this.imgList.Images.SetKeyName(20, "RKAKJPLA.gif");
      this.imgList.Images.SetKeyName(21, "summernights1-1.jpg");
      this.imgList.Images.SetKeyName(22, "GEARSH.ico");
      this.imgList.Images.SetKeyName(23, "109_30.ico");
      this.imgList.Images.SetKeyName(24, "Next.ico");
      this.imgList.Images.SetKeyName(25, "Previous.ico");
      this.imgList.Images.SetKeyName(26, "Readme-File.ico");
      this.imgList.Images.SetKeyName(27, "ib_chip02.gif");
      this.imgList.Images.SetKeyName(28, "Back.ico");
      this.imgList.Images.SetKeyName(29, "Forward.ico");
      this.imgList.Images.SetKeyName(30, "arrow227.gif");
      this.imgList.Images.SetKeyName(31, "Graph-1.ico");
      this.imgList.Images.SetKeyName(32, "Mechanic-2.ico");
      this.imgList.Images.SetKeyName(33, "Zoom 100%.ico");
      this.imgList.Images.SetKeyName(34, "NOTE11.ICO");
      this.imgList.Images.SetKeyName(35, "VERSIONS.ico");
      this.imgList.Images.SetKeyName(36, "bmetal.ico");
      this.imgList.Images.SetKeyName(37, "152_2.ico");
      this.imgList.Images.SetKeyName(38, "126_2.ico");
      this.imgList.Images.SetKeyName(39, "127_9.ico");
      this.imgList.Images.SetKeyName(40, "255.ico");
      this.imgList.Images.SetKeyName(41, "274.ico");
      this.imgList.Images.SetKeyName(42, "Hardware-Chip-16x16.png");
      this.imgList.Images.SetKeyName(43, "128_32.ico");
      this.imgList.Images.SetKeyName(44, "RAM.ico");
      this.imgList.Images.SetKeyName(45, "Safe.ico");
      this.imgList.Images.SetKeyName(46, "ToolBox.ico");
      this.imgList.Images.SetKeyName(47, "WoodContainer.ico");
      this.imgList.Images.SetKeyName(48, "30-Pin-RAM.ico");
      this.imgList.Images.SetKeyName(49, "Hardware-Chip-32x32.png");
      // 
      // tmrTranscript
      // 
      this.tmrTranscript.Enabled = true;
      this.tmrTranscript.Interval = 15000;
      this.tmrTranscript.Tick += new System.EventHandler(this.tmrTranscript_Tick);
      // 
      // FSignals
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1028, 609);
      this.Controls.Add(this.splitContainer3);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "FSignals";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Rapid Hardware";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.Load += new System.EventHandler(this.FSignals_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FSignals_FormClosing);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel1.PerformLayout();
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.ResumeLayout(false);
      this.splitContainer3.Panel1.ResumeLayout(false);
      this.splitContainer3.Panel2.ResumeLayout(false);
      this.splitContainer3.ResumeLayout(false);
      this.ResumeLayout(false);

    }


    #endregion
  }
}
