namespace robospot_camera_finder
{
    partial class StreamViewer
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
            panelVideo = new Panel();
            SuspendLayout();
            // 
            // panelVideo
            // 
            panelVideo.BackColor = Color.Black;
            panelVideo.Dock = DockStyle.Fill;
            panelVideo.Location = new Point(0, 0);
            panelVideo.Name = "panelVideo";
            panelVideo.Size = new Size(800, 450);
            panelVideo.TabIndex = 0;
            // 
            // StreamViewer
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(panelVideo);
            Name = "StreamViewer";
            Text = "StreamViewer";
            Load += StreamViewer_Load;
            FormClosed += StreamViewer_FormClosed;
            ResumeLayout(false);
        }

        private Panel panelVideo;
    }
}
