namespace robospot_camera_finder
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            // MainForm's constructor, which starts discovery, runs before the message loop begins.
            Application.Run(new MainForm());
        }
    }
}
