using System.Diagnostics;
using System.Reflection;

namespace robospot_camera_finder.Tests
{
    /// <summary>
    /// Drives the program's forms as a user would: starts MainForm as Program does, clicks its
    /// menu items, answers its dialogs and pumps messages while waiting.
    /// </summary>
    static class Ui
    {
        public static MainForm Start()
        {
            // The continuations of MainForm's async discovery run on this thread, as under
            // Application.Run.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ApplicationConfiguration.Initialize();
            MainForm main_form = new MainForm();
            main_form.Show();
            return main_form;
        }

        public static T Get<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.GetValue(target)!;

        public static void Click(MainForm main_form, string menu_item) => Get<ToolStripMenuItem>(main_form, menu_item).PerformClick();

        public static void WaitFor(Func<bool> condition, int timeout_ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout_ms);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("condition not met");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Answers the next modal dialog titled <paramref name="title"/> once it shows.
        /// </summary>
        public static void Answer(string title, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form? dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Text == title && form.Visible);
                if (dialog == null) return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }

        /// <summary>
        /// Types a path into a file dialog's file-name box and presses its Save or Open button.
        /// </summary>
        public static void AnswerFileDialog(string title, string path) => Answer(title, dialog =>
        {
            dialog.Controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().First(button => button.Text == "Save" || button.Text == "Open").PerformClick();
        });

        /// <summary>
        /// Starts stubs/camera.py on <paramref name="address"/> and waits until it answers scans.
        /// </summary>
        public static Process StartCamera(string address, string name, string serial)
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/camera.py"));
            Process camera = Process.Start(new ProcessStartInfo("python3", $"{script} {address} {name} {serial}") { UseShellExecute = false, RedirectStandardOutput = true })!;
            camera.StandardOutput.ReadLine();
            return camera;
        }

        public static string Status(MainForm main_form) => Get<ToolStripStatusLabel>(main_form, "toolStripStatusLabel").Text;

        public static void WaitForDiscovery(MainForm main_form) =>
            WaitFor(() => Status(main_form).StartsWith("Discovery complete."), 20000);

        public static MainForm.Camera[] Cameras(MainForm main_form) =>
            Get<System.ComponentModel.BindingList<MainForm.Camera>>(main_form, "all_cameras").ToArray();
    }
}
