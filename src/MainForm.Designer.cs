namespace robospot_camera_finder
{
    partial class MainForm
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            lbMain = new ListBox();
            statusStripMain = new StatusStrip();
            toolStripStatusLabel = new ToolStripStatusLabel();
            toolStripStatusDisco = new ToolStripStatusLabel();
            menuStrip1 = new MenuStrip();
            discoveryToolStripMenuItem = new ToolStripMenuItem();
            manualAddToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            saveToolStripMenuItem = new ToolStripMenuItem();
            loadToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            discoverToolStripMenuItem = new ToolStripMenuItem();
            statusStripMain.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // lbMain
            // 
            lbMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbMain.FormattingEnabled = true;
            lbMain.ItemHeight = 15;
            lbMain.Location = new Point(12, 23);
            lbMain.Name = "lbMain";
            lbMain.Size = new Size(776, 394);
            lbMain.TabIndex = 0;
            lbMain.MouseDoubleClick += lbMain_MouseDoubleClick;
            // 
            // statusStripMain
            // 
            statusStripMain.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel, toolStripStatusDisco });
            statusStripMain.Location = new Point(0, 428);
            statusStripMain.Name = "statusStripMain";
            statusStripMain.Size = new Size(800, 22);
            statusStripMain.TabIndex = 1;
            statusStripMain.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            toolStripStatusLabel.Name = "toolStripStatusLabel";
            toolStripStatusLabel.Size = new Size(0, 17);
            // 
            // toolStripStatusDisco
            // 
            toolStripStatusDisco.Name = "toolStripStatusDisco";
            toolStripStatusDisco.Size = new Size(111, 17);
            toolStripStatusDisco.Text = "";
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { discoveryToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(800, 24);
            menuStrip1.TabIndex = 2;
            menuStrip1.Text = "menuStrip1";
            // 
            // discoveryToolStripMenuItem
            // 
            discoveryToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { discoverToolStripMenuItem, toolStripSeparator2, manualAddToolStripMenuItem, toolStripSeparator1, saveToolStripMenuItem, loadToolStripMenuItem });
            discoveryToolStripMenuItem.Name = "discoveryToolStripMenuItem";
            discoveryToolStripMenuItem.Size = new Size(70, 20);
            discoveryToolStripMenuItem.Text = "Discovery";
            // 
            // manualAddToolStripMenuItem
            // 
            manualAddToolStripMenuItem.Name = "manualAddToolStripMenuItem";
            manualAddToolStripMenuItem.Size = new Size(180, 22);
            manualAddToolStripMenuItem.Text = "Add manually";
            manualAddToolStripMenuItem.Click += manualAddToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(177, 6);
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.Size = new Size(180, 22);
            saveToolStripMenuItem.Text = "Save";
            saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
            // 
            // loadToolStripMenuItem
            // 
            loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            loadToolStripMenuItem.Size = new Size(180, 22);
            loadToolStripMenuItem.Text = "Load";
            loadToolStripMenuItem.Click += loadToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(177, 6);
            // 
            // discoverToolStripMenuItem
            // 
            discoverToolStripMenuItem.Name = "discoverToolStripMenuItem";
            discoverToolStripMenuItem.Size = new Size(180, 22);
            discoverToolStripMenuItem.Text = "Discover cameras";
            discoverToolStripMenuItem.Click += discoverToolStripMenuItem_Click;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(statusStripMain);
            Controls.Add(menuStrip1);
            Controls.Add(lbMain);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            Text = "RoboSpot MotionCamera finder";
            statusStripMain.ResumeLayout(false);
            statusStripMain.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private ListBox lbMain;
        private StatusStrip statusStripMain;
        private ToolStripStatusLabel toolStripStatusLabel;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem discoveryToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripStatusLabel toolStripStatusDisco;
        private ToolStripMenuItem manualAddToolStripMenuItem;
        private ToolStripMenuItem discoverToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
    }
}
