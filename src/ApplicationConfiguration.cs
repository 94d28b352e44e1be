namespace robospot_camera_finder
{
    /// <summary>
    /// The .NET 6+ Windows Forms SDK generates this class; nothing generates it for net48, so it
    /// does here what the generated one does where net48 has it.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
