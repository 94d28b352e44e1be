/*
 * Tests the menu actions through the UI. Each test gets a freshly shown MainForm and its own
 * temporary JSON path, and Dispose closes the form and deletes the file. Each dialog is answered
 * by a handler armed before the click that opens it, because the click does not return until the
 * dialog is closed.
 */
using System.Text.Json;

namespace robospot_camera_finder.Tests
{
    public class MenuTests : IDisposable
    {
        private readonly MainForm main_form = Ui.Start();
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        public void Dispose()
        {
            main_form.Close();
            File.Delete(file);
        }

        /// <summary>
        /// Fills the Enter IP dialog's text box and presses its validate button, then clicks the
        /// menu item that opens the dialog.
        /// </summary>
        private void AddManually(string ip)
        {
            Ui.Answer("Enter IP", dialog =>
            {
                Ui.Get<TextBox>(dialog, "txtIPAddress").Text = ip;
                Ui.Get<Button>(dialog, "btnValidate").PerformClick();
            });
            Ui.Click(main_form, "manualAddToolStripMenuItem");
        }

        [Fact]
        public void Start_shows_versioned_title_icon_and_empty_bound_list()
        {
            Assert.EndsWith(" - 1.1.0", main_form.Text);
            Assert.NotNull(main_form.Icon);
            ListBox list = Ui.Get<ListBox>(main_form, "lbMain");
            // Assert.Same shows the list box is bound to the all_cameras field itself rather than
            // to a copy of it.
            Assert.Same(Ui.Get<object>(main_form, "all_cameras"), list.DataSource);
            Assert.Empty(Ui.Cameras(main_form));
        }

        [Fact]
        public void Add_manually_adds_an_entry_per_ip_and_none_when_the_dialog_is_closed()
        {
            AddManually("10.1.1.1");
            AddManually("10.1.1.2");
            // Closing the dialog without validating must leave the list unchanged.
            Ui.Answer("Enter IP", dialog => dialog.Close());
            Ui.Click(main_form, "manualAddToolStripMenuItem");

            MainForm.Camera[] cameras = Ui.Cameras(main_form);
            Assert.Equal(new[] { "Camera 10.1.1.1", "Camera 10.1.1.2" }, cameras.Select(cam => cam.camera_name));
            // Manually added cameras still get distinct serials, which matters because Load merges
            // entries by serial.
            Assert.NotEqual(cameras[0].camera_serial, cameras[1].camera_serial);
        }

        [Fact]
        public void Save_writes_the_list_as_json_with_the_four_keys()
        {
            AddManually("10.1.1.1");
            Ui.AnswerFileDialog("Save As", file);
            Ui.Click(main_form, "saveToolStripMenuItem");

            JsonElement saved = JsonDocument.Parse(File.ReadAllText(file)).RootElement[0];
            // Both the key names and their order in the saved object are checked.
            Assert.Equal(new[] { "camera_name", "camera_ip", "camera_location", "camera_serial" }, saved.EnumerateObject().Select(p => p.Name));
            Assert.Equal("10.1.1.1", saved.GetProperty("camera_ip").GetString());
        }

        [Fact]
        public void Load_merges_by_serial()
        {
            AddManually("10.1.1.1");
            AddManually("10.1.1.2");
            string first_serial = Ui.Cameras(main_form)[0].camera_serial;
            File.WriteAllText(file, JsonSerializer.Serialize(new[] {
                new MainForm.Camera("Renamed", "10.1.1.9", "", first_serial),
                new MainForm.Camera("New", "10.1.1.3", "", "SN-NEW") }));
            Ui.AnswerFileDialog("Open", file);
            Ui.Click(main_form, "loadToolStripMenuItem");

            Assert.Equal(new[] { "Renamed", "Camera 10.1.1.2", "New" }, Ui.Cameras(main_form).Select(cam => cam.camera_name));
        }

        [Fact]
        public void Load_of_a_malformed_or_null_file_shows_an_error_and_adds_nothing()
        {
            AddManually("10.1.1.1");
            // The three inputs are text that is not JSON, JSON null, and an entry whose camera_ip
            // is null. Each one must raise Load Error and leave the single existing camera as it
            // was.
            foreach (string json in new[] { "not json", "null", "[{\"camera_name\": \"X\", \"camera_ip\": null}]" })
            {
                File.WriteAllText(file, json);
                bool error_shown = false;
                // The handler is re-armed on every pass because Answer's timer disposes itself
                // after its first match.
                Ui.Answer("Load Error", dialog => { error_shown = true; dialog.Close(); });
                Ui.AnswerFileDialog("Open", file);
                Ui.Click(main_form, "loadToolStripMenuItem");

                Assert.True(error_shown, json);
                Assert.Equal(new[] { "Camera 10.1.1.1" }, Ui.Cameras(main_form).Select(cam => cam.camera_name));
            }
        }
    }
}
