/*
 * A UserControl test panel whose buttons each start one hardware test or memory action on the
 * spiking network. InitializeInterface builds the chain hardware → SNNHardwareInterface → SNNTest
 * and stores it in fields. The click handlers only forward to those objects or to the static
 * IOSpikingNetwork, so that chain must exist before any handler runs.
 */
using System;
using System.Windows.Forms;
using RapidHDL;

namespace SNNHardwareInterface
{
    public class CTLSNNDashboard : UCTestInterface
    {
        public CTLSNNDashboard()
        {
            InitializeComponent(); 
        }
		
		protected override void Dispose(bool disposing)
		{            
			// components stays null unless designer components are added, so the check prevents a
			// NullReferenceException; managed children are released only when disposing is true.
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
 		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.cmdInitialzie = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.button5 = new System.Windows.Forms.Button();
            this.cmdRestore = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.cmdSpike = new System.Windows.Forms.Button();
            this.cmdTestConnections = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdInitialzie
            // 
            this.cmdInitialzie.Location = new System.Drawing.Point(0, 0);
            this.cmdInitialzie.Name = "cmdInitialzie";
            this.cmdInitialzie.Size = new System.Drawing.Size(56, 40);
            this.cmdInitialzie.TabIndex = 0;
            this.cmdInitialzie.Text = "Initialize";
            this.cmdInitialzie.UseVisualStyleBackColor = true;
            this.cmdInitialzie.Click += new System.EventHandler(this.cmdInitialzie_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.cmdInitialzie);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.button5);
            this.splitContainer1.Panel2.Controls.Add(this.cmdRestore);
            this.splitContainer1.Panel2.Controls.Add(this.button4);
            this.splitContainer1.Panel2.Controls.Add(this.button3);
            this.splitContainer1.Panel2.Controls.Add(this.button2);
            this.splitContainer1.Panel2.Controls.Add(this.cmdSpike);
            this.splitContainer1.Panel2.Controls.Add(this.cmdTestConnections);
            this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
            this.splitContainer1.Size = new System.Drawing.Size(392, 73);
            this.splitContainer1.SplitterDistance = 61;
            this.splitContainer1.TabIndex = 1;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(166, 46);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 22);
            this.button5.TabIndex = 6;
            this.button5.Text = "Learn Test";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // cmdRestore
            // 
            this.cmdRestore.Location = new System.Drawing.Point(85, 46);
            this.cmdRestore.Name = "cmdRestore";
            this.cmdRestore.Size = new System.Drawing.Size(75, 22);
            this.cmdRestore.TabIndex = 5;
            this.cmdRestore.Text = "Restore";
            this.cmdRestore.UseVisualStyleBackColor = true;
            this.cmdRestore.Click += new System.EventHandler(this.cmdRestore_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(4, 46);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 22);
            this.button4.TabIndex = 4;
            this.button4.Text = "View Pot";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(247, 4);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 36);
            this.button3.TabIndex = 3;
            this.button3.Text = "IO Test";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(166, 4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 36);
            this.button2.TabIndex = 2;
            this.button2.Text = "Neuron Test";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdSpike
            // 
            this.cmdSpike.Location = new System.Drawing.Point(85, 4);
            this.cmdSpike.Name = "cmdSpike";
            this.cmdSpike.Size = new System.Drawing.Size(75, 36);
            this.cmdSpike.TabIndex = 1;
            this.cmdSpike.Text = "Spike Test";
            this.cmdSpike.UseVisualStyleBackColor = true;
            this.cmdSpike.Click += new System.EventHandler(this.cmdSpike_Click);
            // 
            // cmdTestConnections
            // 
            this.cmdTestConnections.Location = new System.Drawing.Point(4, 4);
            this.cmdTestConnections.Name = "cmdTestConnections";
            this.cmdTestConnections.Size = new System.Drawing.Size(75, 36);
            this.cmdTestConnections.TabIndex = 0;
            this.cmdTestConnections.Text = "Connect Test";
            this.cmdTestConnections.UseVisualStyleBackColor = true;
            this.cmdTestConnections.Click += new System.EventHandler(this.cmdTestConnections_Click);
            // 
            // CTLSNNDashboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "CTLSNNDashboard";
            this.Size = new System.Drawing.Size(392, 73);
            this.Load += new System.EventHandler(this.CTLSNNDashboard_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private System.Windows.Forms.Button cmdInitialzie;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button cmdTestConnections;
        private System.Windows.Forms.Button cmdSpike;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button cmdRestore;
        private System.Windows.Forms.Button button5;
        private System.ComponentModel.IContainer components = null;

        private SNNHardware oSNNHardware;
        private SNNHardwareInterface oInterface;
        private SNNTest oTest;
        /// <summary>
        /// The cast throws InvalidCastException if the hardware is not an SNNHardware. Every button
        /// handler except button1_Click dereferences oInterface or oTest, so this must run before
        /// the first click or the handler throws NullReferenceException.
        /// </summary>
        public override void InitializeInterface()
        {
            oSNNHardware = (SNNHardware)oRapidHardware;
            oInterface = new SNNHardwareInterface(oSNNHardware);
            oTest = new SNNTest(oInterface);
        }



        private void CTLSNNDashboard_Load(object sender, EventArgs e)
        {

        }

        private void cmdInitialzie_Click(object sender, EventArgs e)
        {
            oInterface.InitializeMemory();
        }

        private void cmdTestConnections_Click(object sender, EventArgs e)
        {
            oTest.ConnectionTest();
        }

        private void cmdSpike_Click(object sender, EventArgs e)
        {
            oTest.SpikeTest();
        }

        /// <summary>
        /// Sends the reset command straight through the static IOSpikingNetwork, without going
        /// through oTest.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            IOSpikingNetwork.MainReset();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            oTest.SpikeSpeedTest();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            oTest.IOTest();
        }

        /// <summary>
        /// Builds one string from input memory indexes 0 to 999 and another from neuron memory
        /// indexes 0 to 99, then writes both to the console with a blank line between them.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            string lsInputStripes;
            string lsNeuronStripes;
            int Index;

            lsInputStripes = "";
            for (Index = 0; Index < 1000; Index++)
            {
                lsInputStripes = lsInputStripes + oTest.ViewInputMemory(Index);
            }

            Console.WriteLine(lsInputStripes);
            Console.WriteLine();


            lsNeuronStripes = "";
            for (Index = 0; Index < 100; Index++)
            {
                lsNeuronStripes = lsNeuronStripes + oTest.ViewNeuronMemory(Index);
            }
            Console.WriteLine(lsNeuronStripes);
        }

        private void cmdRestore_Click(object sender, EventArgs e)
        {
            oTest.QuickStart();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            oTest.LearnTest();
        }

        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
