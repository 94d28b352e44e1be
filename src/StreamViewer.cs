/*
 * Shows one camera's RTSP stream in a window. The constructor sets the title and creates the
 * LibVLC instance and its player. Load attaches the player to the video panel's native handle and
 * starts playback. FormClosed stops the player and frees it before the LibVLC instance it was made
 * from.
 */
using LibVLCSharp.Shared;

namespace robospot_camera_finder
{
    public partial class StreamViewer : Form
    {
        private string camera_ip;
        private LibVLC libvlc;
        private MediaPlayer media_player;

        public StreamViewer(string camera_text, string camera_ip, MainForm.Camera camera, MainForm main_form)
        {
            InitializeComponent();
            this.Text = camera_text;
            this.camera_ip = camera_ip;

            // Core.Initialize loads the native libvlc libraries, so it has to run before the first
            // LibVLC is constructed.
            Core.Initialize();
            libvlc = new LibVLC();
            media_player = new MediaPlayer(libvlc);
        }

        private void StreamViewer_Load(object sender, EventArgs e)
        {
            // The panel's handle is an X11 window under Mono and an HWND on Windows.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                media_player.XWindow = (uint)panelVideo.Handle;
            }
            else
            {
                media_player.Hwnd = panelVideo.Handle;
            }

            using Media media = new Media(libvlc, new Uri($"rtsp://{MainForm.cam_username}:{MainForm.cam_password}@{camera_ip}:554/profile2/media.smp"));
            media_player.Play(media);
        }

        private void StreamViewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            media_player.Stop();
            // The player is disposed before libvlc because it was created from that instance.
            media_player.Dispose();
            libvlc.Dispose();
        }
    }
}
