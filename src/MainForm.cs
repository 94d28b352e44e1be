using LibVLCSharp.Shared;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace robospot_camera_finder
{
    public partial class MainForm : Form
    {
        // Network ports
        private const int SEND_PORT = 7701;    // Port for sending Cam_Finder requests
        private const int RECEIVE_PORT = 7711; // Port for receiving camera responses
        private static readonly string BROADCAST_ADDRESS = Environment.GetEnvironmentVariable("CAM_FINDER_BROADCAST_ADDRESS") ?? "255.255.255.255";
        private const byte DEF_REQ_SCAN = 1;   // Program mode of a scan request
        private const byte RES_REQ_SCAN = 11;  // Program mode of a scan response

        public static string cam_username = "admin";
        public static string cam_password = "CHANGE_ME";

        private UdpClient? sendClient;
        private UdpClient? receiveClient;
        private bool isDiscovering = false;
        private Task<UdpReceiveResult>? pending_receive;
        public string VERSION = "1.1.0";
        /// <summary>
        /// Property names are both the JSON keys in saved files and the DisplayMember and
        /// ValueMember strings set in the constructor, so renaming one breaks both.
        /// </summary>
        public class Camera
        {
            /// <summary>
            /// System.Text.Json needs this parameterless constructor. Properties missing from a
            /// loaded file keep the empty string.
            /// </summary>
            public Camera() : this("", "", "", "") { }

            public Camera(string name, string ip, string location, string serial)
            {
                camera_name = name;
                camera_ip = ip;
                camera_location = location;
                camera_serial = serial;
            }

            public string camera_name { get; set; }
            public string camera_ip { get; set; }
            public string camera_location { get; set; }
            public string camera_serial { get; set; }

        }

        // Cam_Finder Protocol Structures
        // Using sequential layout with a packing of 1 to match the exact byte structure
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataPacketIPv4
        {
            /// <summary>
            /// With Pack = 1 the marshalled size is 262 bytes: 1 + 18 + 18 + 3×16 + 20 + 1 + 2 + 1
            /// + 10 + 1 + 6×2 + 1 + 128 + 1. Adding, removing or resizing a field changes that
            /// size, and ProcessCameraResponse then drops every reply of the old length. The ushort
            /// fields are copied in the machine's byte order, with no conversion.
            /// </summary>
            public byte mode;              // Program Mode (1=scan request, 11=scan response)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] packet_id;       // Cam_Finder packet ID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] mac_addr;        // MAC address
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ip_addr;         // Device IP
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] subnetmask;      // Subnet Mask
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] gateway;         // Gateway
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] password;        // Web server password
            public byte reserved1;         // Reserved byte
            public ushort port;            // Web server port
            public byte status;            // Connection status
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] device_name;     // Device name
            public byte reserved2;         // Reserved byte
            public ushort http_port;       // HTTP port
            public ushort device_port;     // Device port
            public ushort tcp_port;        // TCP port
            public ushort udp_port;        // UDP port
            public ushort upload_port;     // Upload port
            public ushort multicast_port;  // Multicast port
            public byte network_mode;      // Network mode
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] ddns_url;        // DDNS URL
            public byte reserved3;         // Reserved byte
        }
        /// <summary>
        /// This list is bound to lbMain. Replacing an element raises a list-changed event, so the
        /// list box redraws that entry.
        /// </summary>
        private BindingList<Camera> all_cameras = new BindingList<Camera>();
        public MainForm()
        {
            InitializeComponent();
            this.Text += " - " + this.VERSION;

            //we check that there's an interface on the 10.0.0.0/8 subnet to be able to detect cameras
            bool found_interface = false;
            foreach (NetworkInterface network_interface in NetworkInterface.GetAllNetworkInterfaces())
            {

                foreach (UnicastIPAddressInformation ip_address in network_interface.GetIPProperties().UnicastAddresses)
                {
                    if (ip_address.Address.ToString().StartsWith("10.") && ip_address.IPv4Mask.ToString() == "255.0.0.0")
                    {
                        found_interface = true;
                    }
                }
            }

            if (!found_interface)
            {
                DialogResult dialogResult = MessageBox.Show("No Ethernet interface on the 10.0.0.0/8 subnet found. Cameras might not be detected. Do you want to open network settings ?", "Wrong IP configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                //if the user clicks on Yes, we open the network connection settings
                if (dialogResult == DialogResult.Yes)
                {
                    // UseShellExecute lets the shell open the .cpl file, which is not an
                    // executable that can be started directly.
                    Process.Start(new ProcessStartInfo("NCPA.cpl") { UseShellExecute = true });
                }
            }

            // DisplayMember and ValueMember are matched to Camera property names by string.
            lbMain.DataSource = all_cameras;
            lbMain.DisplayMember = "camera_name";
            lbMain.ValueMember = "camera_ip";

            // Initialize UDP clients
            InitializeUdpClients();

            // A reply can be processed before the constructor returns, when the send and the
            // receive complete at once, and ProcessCameraResponse's Invoke needs the handle.
            CreateHandle();

            // discover_cameras is async void. The constructor returns at its first await, and
            // discovery carries on while the form shows.
            discover_cameras();
        }
        private void InitializeUdpClients()
        {
            try
            {
                // A send client left by a failed setup is closed before it is replaced.
                sendClient?.Close();
                sendClient = new UdpClient();
                sendClient.EnableBroadcast = true;
                // Binding fails if the port is already taken. receiveClient then stays null, and
                // discover_cameras retries this setup.
                receiveClient = new UdpClient(RECEIVE_PORT);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to initialize UDP clients: {ex.Message}", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //when we have a new camera to add to the camera list (either from auto-discovery or manual list)
        private void add_camera(Camera new_camera)
        {
            //if we have no cameras in our list, we simply add this one
            if (all_cameras.Count == 0)
            {
                all_cameras.Add(new_camera);
                return;
            }

            //check if the new camera has the same serial number as a camera we already have, and add them otherwise
            var existing_camera = all_cameras
                .FirstOrDefault(cam => cam.camera_serial == new_camera.camera_serial);

            //if there's an existing camera with the same serial, the record will be updated with the new info
            if (existing_camera != null)
            {
                // Replacing in place keeps the entry's position. Serials are compared exactly, so
                // entries with equal serials, the empty one included, overwrite each other.
                int index = all_cameras.IndexOf(existing_camera);
                all_cameras[index] = new_camera;
            }
            else
            {
                //if it's a new one, it will be added to the list
                all_cameras.Add(new_camera);
            }
        }

        private void lbMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //if there is an item truly selected (meaning we double clicked on a list element and not on the blank area)
            if (lbMain.SelectedItem != null)
            {
                toolStripStatusLabel.Text = "Loading camera...";
                //we find the camera the user clicked on in the original array
                var selected_camera = all_cameras
                    .FirstOrDefault(cam => cam.camera_ip == lbMain.SelectedValue.ToString());

                // SelectedValue is the entry's camera_ip through ValueMember. If several entries
                // share an IP, the first match in all_cameras is passed.
                StreamViewer stream_viewer = new StreamViewer(lbMain.GetItemText(lbMain.SelectedItem), lbMain.SelectedValue!.ToString()!, selected_camera!, this);
                stream_viewer.Show();

                toolStripStatusLabel.Text = "";
            }
        }

        private void discoverToolStripMenuItem_Click(object sender, EventArgs e)
        {
            discover_cameras();
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //we open the file browser
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "json file (*.json)|*.json";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    //if a file has been selected, we open it and convert its json into our camera type
                    var cameras = JsonSerializer.Deserialize<List<Camera>>(File.ReadAllText(openFileDialog.FileName));

                    // A null list, entry or IP is refused before anything is added: add_camera and
                    // the double-click handler read each entry's fields.
                    if (cameras == null || cameras.Any(cam => cam?.camera_ip == null))
                    {
                        throw new JsonException("The file holds null where a camera or its IP is expected.");
                    }

                    // Each loaded camera goes through add_camera, so loading merges into the current
                    // list by serial instead of replacing it.
                    foreach (var camera in cameras)
                    {
                        add_camera(camera);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error loading cameras: {ex.Message}", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //we serialize our list of camera to a json string, with each property on its own line
            string cameras_json = JsonSerializer.Serialize(all_cameras, new JsonSerializerOptions { WriteIndented = true });

            //we open the save file browser
            SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            saveFileDialog1.Filter = "json file (*.json)|*.json";
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                //we save the camera list into the file 
                File.WriteAllText(saveFileDialog1.FileName, cameras_json);
            }
        }

        private void manualAddToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Manual_IP_Form manual_ip_form = new Manual_IP_Form();

            //we display the popup to ask the user to enter an IP address
            if (manual_ip_form.ShowDialog(this) == DialogResult.OK)
            {
                string new_camera_ip = manual_ip_form.ipAddress;

                // A fresh tick count per entry keeps manual entries from sharing a serial, so
                // add_camera adds them rather than overwriting one another.
                Camera new_camera = new Camera($"Camera {new_camera_ip}", new_camera_ip, "", "CAM_FINDER_" + DateTime.Now.Ticks.ToString());
                add_camera(new_camera);
            }
        }

        // Helper method to convert structure to byte array using marshalling
        private byte[] StructureToByteArray(DataPacketIPv4 packet)
        {
            // Marshal.SizeOf gives the unmanaged size, 262 bytes, not the managed object size.
            int size = Marshal.SizeOf(packet);
            byte[] buffer = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // Each byte array must have its SizeConst length. CreateDiscoveryPacket allocates
                // every one at exactly that size.
                Marshal.StructureToPtr(packet, ptr, true);
                Marshal.Copy(ptr, buffer, 0, size);
            }
            finally
            {
                // Freeing in finally releases the unmanaged buffer even when marshalling throws.
                Marshal.FreeHGlobal(ptr);
            }

            return buffer;
        }

        // Helper method to convert byte array to structure
        private DataPacketIPv4 ByteArrayToStructure(byte[] data)
        {
            DataPacketIPv4 packet = new DataPacketIPv4();
            int structSize = Marshal.SizeOf(packet);

            IntPtr ptr = Marshal.AllocHGlobal(structSize);
            try
            {
                // This copies exactly structSize bytes, so data must hold at least 262 or the copy
                // throws. ProcessCameraResponse only calls this with exactly that length.
                Marshal.Copy(data, 0, ptr, structSize);
                packet = (DataPacketIPv4)Marshal.PtrToStructure(ptr, typeof(DataPacketIPv4))!;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            return packet;
        }

        // Helper method to safely create byte arrays and avoid null reference warnings
        private byte[] CreateStringField(string value, int fieldSize)
        {
            byte[] result = new byte[fieldSize];
            if (!string.IsNullOrEmpty(value))
            {
                // Characters outside ASCII are encoded as '?'.
                byte[] valueBytes = Encoding.ASCII.GetBytes(value);
                // One byte is held back, so the field always ends in a zero terminator. For
                // example, fieldSize 18 allows 17 characters.
                int copyLength = Math.Min(valueBytes.Length, fieldSize - 1);
                Array.Copy(valueBytes, result, copyLength);
            }
            return result;
        }

        // Helper method to extract string from byte array safely
        private string ExtractString(byte[]? data)
        {
            if (data == null) return "";

            // The string ends at the first zero byte, and later bytes are ignored. With no zero
            // byte, the whole field is decoded.
            int nullIndex = Array.IndexOf(data, (byte)0);
            if (nullIndex >= 0)
            {
                return Encoding.ASCII.GetString(data, 0, nullIndex);
            }
            return Encoding.ASCII.GetString(data).TrimEnd('\0');
        }

        private DataPacketIPv4 CreateDiscoveryPacket()
        {
            DataPacketIPv4 packet = new DataPacketIPv4();

            // Initialize with safe helper method
            packet.mode = DEF_REQ_SCAN; // Program Mode: scan request
            // The prefix takes 11 of the 17 usable bytes, so only the first 6 digits of the tick
            // count are sent.
            packet.packet_id = CreateStringField($"CAM_FINDER_{DateTime.Now.Ticks}", 18);

            // Initialize all arrays with safe helper methods
            packet.mac_addr = new byte[18];
            // Like mac_addr above, each array is allocated at its declared SizeConst so the packet
            // marshals to the full 262 bytes.
            packet.ip_addr = new byte[16];
            packet.subnetmask = new byte[16];
            packet.gateway = new byte[16];
            packet.password = new byte[20];
            packet.reserved1 = 0;
            packet.port = 0;
            packet.status = 0;
            packet.device_name = new byte[10];
            packet.reserved2 = 0;
            packet.http_port = 0;
            packet.device_port = 0;
            packet.tcp_port = 0;
            packet.udp_port = 0;
            packet.upload_port = 0;
            packet.multicast_port = 0;
            packet.network_mode = 1;
            packet.ddns_url = new byte[128];
            packet.reserved3 = 0;

            return packet;
        }

        private async Task<bool> SendDiscoveryPacketAsync(DataPacketIPv4 packet)
        {
            try
            {
                byte[] packetBytes = StructureToByteArray(packet);

                // Send to broadcast address on discovery port
                IPEndPoint sendEndpoint = new IPEndPoint(IPAddress.Parse(BROADCAST_ADDRESS), SEND_PORT);

                // sendClient is set here because discover_cameras checks both clients before
                // sending.
                int bytesSent = await sendClient!.SendAsync(packetBytes, packetBytes.Length, sendEndpoint);
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error sending discovery packet: {ex.Message}", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private async Task ListenForResponsesAsync(int timeoutMs = 5000)
        {
            // The deadline is checked only at the top of the loop, and each wait lasts up to one
            // second. With 10000 ms, listening can run until about 11000 ms.
            DateTime endTime = DateTime.Now.AddMilliseconds(timeoutMs);

            try
            {
                while (DateTime.Now < endTime && isDiscovering)
                {
                    // Wait for response with timeout. A receive that an earlier wait left pending,
                    // in this discovery or the last one, is awaited again rather than replaced, so
                    // at most one is pending and every datagram that arrives is processed.
                    var receiveTask = pending_receive ??= receiveClient!.ReceiveAsync();
                    // The one-second wait lets the loop notice the deadline or a cleared
                    // isDiscovering even when no packets arrive.
                    var timeoutTask = Task.Delay(1000); // Check every second

                    var completedTask = await Task.WhenAny(receiveTask, timeoutTask);

                    if (completedTask == receiveTask)
                    {
                        pending_receive = null;
                        var result = await receiveTask;
                        ProcessCameraResponse(result.Buffer, result.RemoteEndPoint);
                    }
                }
            }
            catch (Exception ex)
            {
                // Closing the socket in OnFormClosing ends a pending receive with an exception.
                // Because isDiscovering is cleared first, no dialog is shown for it.
                if (isDiscovering) // Only show error if we're still discovering
                {
                    this.Invoke(() =>
                    {
                        MessageBox.Show($"Error listening for responses: {ex.Message}", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                }
            }
        }

        private void ProcessCameraResponse(byte[] data, IPEndPoint remoteEndPoint)
        {
            try
            {
                // Datagrams of any other length are ignored without a message.
                if (data.Length == Marshal.SizeOf<DataPacketIPv4>())
                {
                    DataPacketIPv4 response = ByteArrayToStructure(data);

                    // Check if this is a scan response
                    if (response.mode == RES_REQ_SCAN)
                    {
                        string cameraIP = ExtractString(response.ip_addr);
                        string deviceName = ExtractString(response.device_name);
                        string macAddress = ExtractString(response.mac_addr);
                        // The reply's packet ID becomes the serial that add_camera de-duplicates
                        // on.
                        string serial_number = ExtractString(response.packet_id);

                        // If IP is empty, use the sender's IP
                        if (string.IsNullOrEmpty(cameraIP))
                        {
                            // An empty ip_addr field falls back to the datagram's source address.
                            cameraIP = remoteEndPoint.Address.ToString();
                        }

                        // Use device name or generate a default name
                        string cameraName = !string.IsNullOrEmpty(deviceName) ? deviceName : $"Camera {cameraIP}";

                        // Create camera object with available information
                        Camera discoveredCamera = new Camera($"{cameraName} - ({cameraIP})", cameraIP, "MAC: " + macAddress, serial_number);

                        // Update UI from UI thread
                        this.Invoke(() =>
                        {
                            // all_cameras is bound to lbMain, so it is changed only through Invoke
                            // on the UI thread.
                            add_camera(discoveredCamera);
                            toolStripStatusLabel.Text = $"Found camera: {cameraName} ({cameraIP})";
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                this.Invoke(() =>
                {
                    MessageBox.Show($"Error processing camera response: {ex.Message}", "Processing Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
            }
        }

        private async void discover_cameras()
        {
            if (isDiscovering)
            {
                MessageBox.Show("Discovery is already in progress.", "Discovery", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Setup is retried here when it failed at startup, for example when the receive port
            // was taken.
            if (sendClient == null || receiveClient == null)
            {
                InitializeUdpClients();
                if (sendClient == null || receiveClient == null)
                {
                    MessageBox.Show("Failed to initialize network clients.", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // This is set before the first await, so a second request during discovery hits the
            // guard above.
            isDiscovering = true;
            toolStripStatusLabel.Text = "Discovering cameras...";

            try
            {
                // Create and send discovery packet
                DataPacketIPv4 discoveryPacket = CreateDiscoveryPacket();
                bool sent = await SendDiscoveryPacketAsync(discoveryPacket);

                if (sent)
                {
                    // Listen for responses for 10 seconds
                    await ListenForResponsesAsync(10000);
                }
                else
                {
                    MessageBox.Show("Failed to send discovery packet.", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Discovery error: {ex.Message}", "Discovery Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // This runs after success, failure or exception, so a later discovery can start.
                isDiscovering = false;
                toolStripStatusLabel.Text = $"Discovery complete. Found {all_cameras.Count} cameras.";
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Clean up network resources
            isDiscovering = false;
            // isDiscovering is cleared before closing, so the listener treats the resulting
            // receive failure as shutdown.
            try
            {
                sendClient?.Close();
                receiveClient?.Close();
            }
            catch
            {
                // Ignore cleanup errors
            }
            base.OnFormClosing(e);
        }
    }
}
