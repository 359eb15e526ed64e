/*
 * Builds a fixed-size version dialog in code. Its label reads the name and version from the
 * metadata of the assembly that holds FormVersion, so the text follows whatever version that
 * assembly is built with.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Ralnetra.Diffex.Gui
{
    /// <summary>
    /// Shows the program's name and the assembly's version.
    /// </summary>
    public class FormVersion : Form
    {
        public FormVersion()
        {
            AssemblyName assemblyName = typeof(FormVersion).Assembly.GetName();
            Label labelVersion = new Label();
            labelVersion.Name = "labelVersion";
            labelVersion.AutoSize = true;
            labelVersion.Location = new Point(12, 15);
            labelVersion.Text = assemblyName.Name + " " + assemblyName.Version;
            Button buttonOK = new Button();
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            // Clicking closes the dialog with OK, and as AcceptButton it answers Enter as well.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(173, 50);
            this.Controls.Add(labelVersion);
            this.Controls.Add(buttonOK);
            this.AcceptButton = buttonOK;
            this.ClientSize = new Size(260, 85);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Version";
        }
    }
}
