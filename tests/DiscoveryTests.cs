/*
 * Tests discovery in two ways: against camera processes started on separate loopback addresses,
 * and against raw UDP replies sent straight to the program's port 7711. Each test records what it
 * starts. After every test, xUnit calls Dispose, which closes the main form and kills each camera
 * process, even when an assertion failed.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace robospot_camera_finder.Tests
{
    public class DiscoveryTests : IDisposable
    {
        private readonly List<Process> cameras = new List<Process>();
        private MainForm? main_form;

        public void Dispose()
        {
            main_form?.Close();
            foreach (Process camera in cameras)
            {
                camera.Kill();
            }
        }

        private void Camera(string address, string name, string serial) => cameras.Add(Ui.StartCamera(address, name, serial));

        private string[] Entries() => Ui.Cameras(main_form!).Select(cam => cam.camera_name).ToArray();

        [Fact]
        public void Discovery_lists_every_camera_that_answers()
        {
            Camera("127.0.0.2", "CamA", "SN-A");
            Camera("127.0.0.3", "CamB", "SN-B");
            main_form = Ui.Start();
            Ui.WaitForDiscovery(main_form);

            // Replies can arrive in any order, so the entries are sorted before they are compared.
            Assert.Equal(new[] { "CamA - (127.0.0.2)", "CamB - (127.0.0.3)" }, Entries().OrderBy(entry => entry));
            Assert.Equal("Discovery complete. Found 2 cameras.", Ui.Status(main_form));
        }

        [Fact]
        public void A_camera_started_after_the_first_discovery_is_found_by_the_next()
        {
            Camera("127.0.0.2", "CamA", "SN-A");
            main_form = Ui.Start();
            Ui.WaitForDiscovery(main_form);
            // This camera only starts after the first discovery has finished, so it can show up
            // only through the second scan that the menu click starts.
            Camera("127.0.0.3", "CamB", "SN-B");
            Ui.Click(main_form, "discoverToolStripMenuItem");
            Ui.WaitForDiscovery(main_form);

            Assert.Contains("CamB - (127.0.0.3)", Entries());
            Assert.Equal("Discovery complete. Found 2 cameras.", Ui.Status(main_form));
        }

        private static byte[] Response(byte mode, string serial, string ip, string name, int length = 262)
        {
            byte[] packet = new byte[length];
            packet[0] = mode;
            Encoding.ASCII.GetBytes(serial).CopyTo(packet, 1);
            Encoding.ASCII.GetBytes(ip).CopyTo(packet, 37);
            Encoding.ASCII.GetBytes(name).CopyTo(packet, 109);
            return packet;
        }

        [Fact]
        public void Replies_are_filtered_completed_and_merged_by_serial()
        {
            main_form = Ui.Start();
            bool busy_shown = false;
            // The Discovery dialog shows during the click itself, so its handler has to be armed
            // beforehand, and closing it lets the click return.
            Ui.Answer("Discovery", dialog => { busy_shown = true; dialog.Close(); });
            Ui.Click(main_form, "discoverToolStripMenuItem");
            Assert.True(busy_shown);

            using UdpClient sender = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.5"), 0));
            foreach (byte[] reply in new[] {
                Response(11, "SN-SHORT", "127.0.0.9", "Short", 261),
                Response(1, "SN-REQ", "127.0.0.9", "Request"),
                Response(11, "SN-X", "127.0.0.8", "X"),
                Response(11, "SN-Z", "127.0.0.7", "Z"),
                Response(11, "SN-X", "127.0.0.6", "Y"),
                Response(11, "SN-W", "", "W") })
            {
                sender.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, 7711));
            }
            Ui.WaitFor(() => Entries().Length == 3);
            // Three replies are dropped: the 261-byte one and the mode-1 one, while the second
            // SN-X reply merges into the first. That entry keeps its first position but takes the
            // later name and IP, Y at 127.0.0.6. W, which had no IP, gets the sender's address.
            Assert.Equal(new[] { "Y - (127.0.0.6)", "Z - (127.0.0.7)", "W - (127.0.0.5)" }, Entries());
        }
    }
}
