/*
 * Asks for a camera IP address: the OK button copies the text box into ipAddress and closes the
 * dialog, and MainForm reads ipAddress only when ShowDialog returns OK.
 */
using System.ComponentModel;

namespace robospot_camera_finder
{
    public partial class Manual_IP_Form : Form
    {
        /// <summary>
        /// Hidden keeps the designer from writing ipAddress into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ipAddress { get; set; }

        public Manual_IP_Form()
        {
            InitializeComponent();
        }

        private void btnValidate_Click(object sender, EventArgs e)
        {
            //we store the text box content into the variable ipAddress
            ipAddress = txtIPAddress.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
