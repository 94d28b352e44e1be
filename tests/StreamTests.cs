/*
 * Checks end to end that double-clicking a discovered entry opens a StreamViewer titled after that
 * entry, and that its player decodes frames from the started camera process. The finally block
 * closes the main form and kills the process even when an assertion fails.
 */
using System.Diagnostics;
using LibVLCSharp.Shared;

namespace robospot_camera_finder.Tests
{
    public class StreamTests
    {
        [Fact]
        public void Double_clicking_an_entry_plays_the_cameras_stream()
        {
            using Process camera = Ui.StartCamera("127.0.0.2", "CamA", "SN-A");
            MainForm main_form = Ui.Start();
            try
            {
                Ui.WaitForDiscovery(main_form);
                ListBox list = Ui.Get<ListBox>(main_form, "lbMain");
                list.SelectedIndex = 0;
                // OnMouseDoubleClick is protected, so it is invoked by reflection to raise the
                // double-click as a real one would.
                typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                    .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });

                Form viewer = Application.OpenForms.Cast<Form>().Single(form => form is StreamViewer);
                Assert.Equal("CamA - (127.0.0.2)", viewer.Text);
                MediaPlayer player = Ui.Get<MediaPlayer>(viewer, "media_player");
                uint width = 0, height = 0;
                // The test pattern's size is known only once the stand-in's frames are decoded.
                Ui.WaitFor(() => player.State == VLCState.Playing && player.Size(0, ref width, ref height) && width > 0);
                // Checking the decoded width shows that frames actually arrived from the camera
                // process, not merely that playback started.
                Assert.Equal(640u, width);
                viewer.Close();
            }
            finally
            {
                main_form.Close();
                camera.Kill();
            }
        }
    }
}
