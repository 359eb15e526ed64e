/*
 * Checks the main form's layout, file boxes, options, tool bar, external programs and closing, all
 * without opening Excel. Each test starts the form through Ui and then acts on it as a user would:
 * it clicks controls, raises protected event methods by reflection, or answers modal dialogs
 * through Dialogs. Results are read back from the controls, from Settings.Default, or from a fresh
 * Settings instance, which shows what was saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralnetra.Diffex.Properties;
using Xunit;

namespace Ralnetra.Diffex.Tests
{
    public class FormMainTests : Ui
    {
        [Fact]
        public void StartsWithEveryControlLaidOutAndReadable()
        {
            this.Start();
            Rectangle client = this.Form.ClientRectangle;
            List<Rectangle> placed = new List<Rectangle>();
            // Each control must be visible, lie inside the client area, be at least 13 pixels high
            // and overlap none of the controls checked before it. Every control except the text
            // boxes and the list must also show a caption.
            foreach (string name in new[] { "labelLastFile", "labelNewFile", "textBoxOld", "textBoxNew", "buttonRefOld", "buttonRefNew", "checkBoxReadOnly", "buttonLoad", "buttonExternal", "buttonExternal2", "buttonGoCurrent", "buttonGo", "labelIgnoreColumns", "textBoxIgnoreColumns", "listViewDiff" })
            {
                Control control = this.Find<Control>(name);
                Rectangle bounds = this.Form.RectangleToClient(control.RectangleToScreen(control.ClientRectangle));
                Assert.True(control.Visible && client.Contains(bounds) && bounds.Height >= 13 && !placed.Any(bounds.IntersectsWith), name);
                Assert.True(control is TextBoxBase || control is ListView || control.Text.Length > 0, name);
                placed.Add(bounds);
            }
            Assert.True(this.Find<TextBox>("textBoxOld").Width >= 300);
            Assert.Equal(new[] { "No.", "Kind", "Sheet", "Row", "Text" }, this.List.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            Assert.Equal("", this.Find<TextBox>("textBoxOld").Text);
        }

        [Fact]
        public void StartsWithTwoPathsInTheBoxes()
        {
            // Turned off so the two names only fill the boxes, and the idle step in Start does not
            // try to open them.
            Settings.Default.OpenFileImmediatly = false;
            this.Start("old.xlsx", "new.xlsx");
            Assert.Equal("old.xlsx", this.Find<TextBox>("textBoxOld").Text);
            Assert.Equal("new.xlsx", this.Find<TextBox>("textBoxNew").Text);
        }

        [Fact]
        public void BrowseButtonsFillTheirBoxFromTheOpenFileDialog()
        {
            this.Start();
            // The form's private dialog is read by reflection so its starting folder can be set
            // before each click.
            OpenFileDialog dialog = (OpenFileDialog)typeof(Gui.FormMain).GetField("openFileDialog", Hidden).GetValue(this.Form);
            foreach (string box in new[] { "Old", "New" })
            {
                string file = Data(box.ToLowerInvariant() + ".xlsx");
                // Mono's dialog otherwise starts in the folder it used last, which may be gone.
                dialog.InitialDirectory = Path.GetDirectoryName(file);
                // The handler types the path into the dialog's private file-name box and presses
                // its private Open button, which closes the dialog as a user would.
                Dialogs(() => this.Click("buttonRef" + box), form =>
                {
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Hidden).GetValue(dialog)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Hidden).GetValue(dialog)).PerformClick();
                });
                Assert.Equal(file, this.Find<TextBox>("textBox" + box).Text);
            }
        }

        [Fact]
        public void DroppingOneFileFillsTheBoxAndTwoFillBoth()
        {
            this.Start();
            TextBox oldBox = this.Find<TextBox>("textBoxOld");
            TextBox newBox = this.Find<TextBox>("textBoxNew");
            // A single file fills only the box it is dropped on.
            Raise(newBox, "OnDragDrop", Drop("a.xlsx"));
            Assert.Equal(new[] { "", "a.xlsx" }, new[] { oldBox.Text, newBox.Text });
            // With two files, the box dropped on takes the first and the other box takes the
            // second, so "b.xlsx", "c.xlsx" dropped on the new box gives old "c.xlsx" and new
            // "b.xlsx".
            Raise(newBox, "OnDragDrop", Drop("b.xlsx", "c.xlsx"));
            Assert.Equal(new[] { "c.xlsx", "b.xlsx" }, new[] { oldBox.Text, newBox.Text });
        }

        private static DragEventArgs Drop(params string[] files)
        {
            // Builds a drop with the files in FileDrop format, no key state, at point 0,0, and
            // with Copy as both the allowed and the chosen effect.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        }

        private void SetInOption(string checkBox, bool ok)
        {
            // Opens Tool > Option and always checks the named box. It then closes with OK when ok
            // is true, or with Cancel otherwise, so the two cases differ only in how the dialog
            // closes.
            Dialogs(() => this.Item("menuStrip", "ToolToolStripMenuItem", "OptionToolStripMenuItem").PerformClick(), dialog =>
            {
                ((CheckBox)dialog.Controls.Find(checkBox, false).Single()).Checked = true;
                ((Button)dialog.Controls.Find(ok ? "buttonOK" : "buttonCancel", false).Single()).PerformClick();
            });
        }

        [Fact]
        public void OptionKeepsAChangeConfirmedWithOkAfterARestartAndDropsACancelledOne()
        {
            this.Start();
            // Cancel must leave the live setting, the tool-bar button and the saved value all
            // unchanged.
            this.SetInOption("checkBoxFillDiffIndicator", false);
            Assert.False(Settings.Default.FillDiffIndicator);
            Assert.False(((ToolStripButton)this.Item("toolStrip1", "toolStripButtonFill")).Checked);
            // A new Settings instance reads the saved store, so this checks what would remain
            // after a restart.
            Assert.False(new Settings().FillDiffIndicator);
            this.SetInOption("checkBoxFillDiffIndicator", true);
            Assert.True(new Settings().FillDiffIndicator);
        }

        [Fact]
        public void VersionOpensTheDialog()
        {
            this.Start();
            string shown = null;
            Dialogs(() => this.Item("menuStrip", "HelpToolStripMenuItem", "VersionToolStripMenuItem").PerformClick(), dialog =>
            {
                shown = dialog.Controls.Find("labelVersion", false).Single().Text;
                dialog.Close();
            });
            // The label must show "Diffex " followed by the assembly's version.
            Assert.Equal("Diffex " + typeof(Gui.FormMain).Assembly.GetName().Version, shown);
        }

        [Fact]
        public void ToolBarTogglesFollowsOptionAndTheWheelSetsOpacity()
        {
            this.Start();
            ToolStripButton topMost = (ToolStripButton)this.Item("toolStrip1", "toolStripButtonTopMost");
            ToolStripButton fill = (ToolStripButton)this.Item("toolStrip1", "toolStripButtonFill");
            ToolStripButton syncScroll = (ToolStripButton)this.Item("toolStrip1", "toolStripButtonSyncScroll");
            // Sync scroll starts on, and one click turns off both the button and the saved
            // setting.
            Assert.True(syncScroll.Checked);
            syncScroll.PerformClick();
            Assert.False(syncScroll.Checked || Settings.Default.SyncScroll);
            // The Fill button follows a change made in the Option dialog.
            this.SetInOption("checkBoxFillDiffIndicator", true);
            Assert.True(fill.Checked);
            topMost.PerformClick();
            Assert.True(topMost.Checked && Settings.Default.TopMost);

            // Losing focus with TopMost on keeps the form on top and sets its opacity to 0.75.
            Raise(this.Form, "OnDeactivate", EventArgs.Empty);
            Assert.True(this.Form.TopMost);
            Assert.Equal(0.75, this.Form.Opacity, 2);
            StatusStrip status = this.Find<StatusStrip>("statusStrip");
            // A delta of 120 is one wheel notch. Five notches up end at 0.8, and twenty notches
            // down end at 0.2.
            Raise(status, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120 * 5));
            Assert.Equal(0.8, this.Form.Opacity, 2);
            Raise(status, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120 * 20));
            Assert.Equal(0.2, this.Form.Opacity, 2);
        }

        [Fact]
        public void ExternalProgramsStartWithBothPathsAndAMissingOneIsReported()
        {
            string script = Path.GetTempFileName();
            string output = script + ".out";
            // The shell script writes its first two arguments, joined by "|", to a file next to
            // itself, so the test can see exactly what the form passed.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1|$2\" > " + output + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            Settings.Default.ExternalProgram2 = script;
            Settings.Default.OpenFileImmediatly = false;
            // The space in "old file.xlsx" checks that the path reaches the program as a single
            // argument.
            this.Start("old file.xlsx", "new.xlsx");

            // The program starts without any dialog.
            Assert.Empty(Dialogs(() => this.Click("buttonExternal2")));
            // The program runs asynchronously, so the test polls up to 100 times at 50 ms, about
            // five seconds, for its output.
            for (int i = 0; i < 100 && !File.Exists(output); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal("old file.xlsx|new.xlsx", File.ReadAllText(output).Trim());

            // With no first program set, the click reports the open failure with an empty name and
            // leaves the form open.
            Assert.Equal(new[] { string.Format(Resources.FaildToOpenFile, "") }, Dialogs(() => this.Click("buttonExternal")));
            Assert.False(this.Form.IsDisposed);
        }

        [Fact]
        public void ExitAndEscapeCloseTheWindow()
        {
            this.Start();
            // The Exit menu item alone must dispose the form.
            this.Item("menuStrip", "FileToolStripMenuItem", "ExitToolStripMenuItem").PerformClick();
            Assert.True(this.Form.IsDisposed);

            this.Start();
            Message message = new Message();
            // Escape is passed straight to ProcessCmdKey with an empty message, and this must
            // close a newly started form too.
            typeof(Form).GetMethod("ProcessCmdKey", Hidden).Invoke(this.Form, new object[] { message, Keys.Escape });
            Assert.True(this.Form.IsDisposed);
        }
    }
}
