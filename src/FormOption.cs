/*
 * Builds the options dialog in code. Each helper adds one row of controls bound two-way to a
 * property of Properties.Settings.Default and moves nextTop down, so rows stack in the order they
 * are added. The buttons and the client size follow the last row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ralnetra.Diffex.Gui
{
    /// <summary>
    /// Edits the settings through data bindings; the caller saves them on OK and reloads them on
    /// Cancel.
    /// </summary>
    public class FormOption : Form
    {
        /// <summary>
        /// The top y of the next row in client coordinates; a checkbox adds 25 and a labelled
        /// control adds 28.
        /// </summary>
        private int nextTop = 12;

        public FormOption()
        {
            // The first argument must match a Settings property name exactly, since it is the
            // binding's data member.
            addCheckBox("OpenFileImmediatly", "Open the files given at start immediately");
            addCheckBox("TopMost", "Top most");
            addCheckBox("SyncScroll", "Sync scroll");
            addCheckBox("FillDiffIndicator", "Fill the outlines of differences");
            addControl("ExternalProgram", "External program 1", new TextBox { Name = "textBoxExternalProgram" }, "Text");
            addControl("ExternalProgram2", "External program 2", new TextBox { Name = "textBoxExternalProgram2" }, "Text");
            // The item order is the stored value, because the setting holds the selected index.
            // Reordering or inserting items changes what the saved numbers mean.
            addComboBox("MdiLayoutOpen", "Layout of Excel's windows", "Horizontal", "Vertical", "Side by side");
            addComboBox("WindowStateForExit", "Excel's windows on exit", "Close", "Close maximized", "Leave open");

            Button buttonOK = new Button();
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            // The buttons sit 8 pixels below the last row, and the client height leaves 43 pixels
            // under that row for them.
            buttonOK.Location = new Point(232, this.nextTop + 8);
            Button buttonCancel = new Button();
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(313, this.nextTop + 8);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
            // Enter and Esc close the dialog through these buttons, returning their DialogResult
            // values.
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new Size(400, this.nextTop + 43);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Option";
        }

        private void addCheckBox(string setting, string text)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Name = "checkBox" + setting;
            checkBox.Text = text;
            checkBox.AutoSize = true;
            checkBox.Location = new Point(12, this.nextTop);
            // OnPropertyChanged writes to the setting on each click, not only when focus leaves,
            // so Settings.Default changes while the dialog is still open.
            checkBox.DataBindings.Add(new Binding("Checked", Properties.Settings.Default, setting, true, DataSourceUpdateMode.OnPropertyChanged));
            this.Controls.Add(checkBox);
            this.nextTop += 25;
        }

        /// <summary>
        /// Adds a label and, to its right, the control bound to the setting.
        /// </summary>
        private void addControl(string setting, string text, Control control, string property)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            // The label sits 3 pixels lower so its text is level with the taller control beside
            // it.
            label.Location = new Point(12, this.nextTop + 3);
            control.Location = new Point(170, this.nextTop);
            control.Width = 218;
            control.DataBindings.Add(new Binding(property, Properties.Settings.Default, setting, true, DataSourceUpdateMode.OnPropertyChanged));
            this.Controls.Add(label);
            this.Controls.Add(control);
            this.nextTop += 28;
        }

        /// <summary>
        /// A drop-down whose selected index is the setting's value.
        /// </summary>
        private void addComboBox(string setting, string text, params string[] items)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.Name = "comboBox" + setting;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.AddRange(items);
            // The combo box gets its label, position and binding through addControl, so it takes
            // the same 28-pixel row as a text box.
            addControl(setting, text, comboBox, "SelectedIndex");
        }
    }
}
