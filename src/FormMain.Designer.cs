namespace Ralnetra.Diffex.Gui
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonExternal2 = new System.Windows.Forms.Button();
            this.labelLastFile = new System.Windows.Forms.Label();
            this.labelNewFile = new System.Windows.Forms.Label();
            this.textBoxOld = new System.Windows.Forms.TextBox();
            this.textBoxNew = new System.Windows.Forms.TextBox();
            this.buttonRefOld = new System.Windows.Forms.Button();
            this.buttonRefNew = new System.Windows.Forms.Button();
            this.checkBoxReadOnly = new System.Windows.Forms.CheckBox();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonExternal = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonGoCurrent = new System.Windows.Forms.Button();
            this.buttonGo = new System.Windows.Forms.Button();
            this.labelIgnoreColumns = new System.Windows.Forms.Label();
            this.textBoxIgnoreColumns = new System.Windows.Forms.TextBox();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listViewDiff = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonTopMost = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSyncScroll = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFill = new System.Windows.Forms.ToolStripButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.buttonExternal2, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelLastFile, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelNewFile, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxOld, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxNew, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonRefOld, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonRefNew, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxReadOnly, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonLoad, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonExternal, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelIgnoreColumns, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.textBoxIgnoreColumns, 1, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // buttonExternal2
            // 
            resources.ApplyResources(this.buttonExternal2, "buttonExternal2");
            this.buttonExternal2.Name = "buttonExternal2";
            this.tableLayoutPanel1.SetRowSpan(this.buttonExternal2, 2);
            this.buttonExternal2.UseVisualStyleBackColor = true;
            this.buttonExternal2.Click += new System.EventHandler(this.buttonExternal2_Click);
            // 
            // labelLastFile
            // 
            resources.ApplyResources(this.labelLastFile, "labelLastFile");
            this.labelLastFile.Name = "labelLastFile";
            // 
            // labelNewFile
            // 
            resources.ApplyResources(this.labelNewFile, "labelNewFile");
            this.labelNewFile.Name = "labelNewFile";
            // 
            // textBoxOld
            // 
            this.textBoxOld.AllowDrop = true;
            resources.ApplyResources(this.textBoxOld, "textBoxOld");
            this.textBoxOld.Name = "textBoxOld";
            this.toolTip.SetToolTip(this.textBoxOld, resources.GetString("textBoxOld.ToolTip"));
            this.textBoxOld.DragDrop += new System.Windows.Forms.DragEventHandler(this.textBox_DragDrop);
            this.textBoxOld.DragEnter += new System.Windows.Forms.DragEventHandler(this.textBox_DragEnter);
            // 
            // textBoxNew
            // 
            this.textBoxNew.AllowDrop = true;
            resources.ApplyResources(this.textBoxNew, "textBoxNew");
            this.textBoxNew.Name = "textBoxNew";
            this.toolTip.SetToolTip(this.textBoxNew, resources.GetString("textBoxNew.ToolTip"));
            this.textBoxNew.DragDrop += new System.Windows.Forms.DragEventHandler(this.textBox_DragDrop);
            this.textBoxNew.DragEnter += new System.Windows.Forms.DragEventHandler(this.textBox_DragEnter);
            // 
            // buttonRefOld
            // 
            resources.ApplyResources(this.buttonRefOld, "buttonRefOld");
            this.buttonRefOld.Name = "buttonRefOld";
            this.buttonRefOld.UseVisualStyleBackColor = true;
            this.buttonRefOld.Click += new System.EventHandler(this.buttonRefOld_Click);
            // 
            // buttonRefNew
            // 
            resources.ApplyResources(this.buttonRefNew, "buttonRefNew");
            this.buttonRefNew.Name = "buttonRefNew";
            this.buttonRefNew.UseVisualStyleBackColor = true;
            this.buttonRefNew.Click += new System.EventHandler(this.buttonRefNew_Click);
            // 
            // checkBoxReadOnly
            // 
            resources.ApplyResources(this.checkBoxReadOnly, "checkBoxReadOnly");
            this.checkBoxReadOnly.Checked = global::Ralnetra.Diffex.Properties.Settings.Default.OpenReadOnly;
            this.checkBoxReadOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxReadOnly.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Ralnetra.Diffex.Properties.Settings.Default, "OpenReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.checkBoxReadOnly.Name = "checkBoxReadOnly";
            this.toolTip.SetToolTip(this.checkBoxReadOnly, resources.GetString("checkBoxReadOnly.ToolTip"));
            this.checkBoxReadOnly.UseVisualStyleBackColor = true;
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.tableLayoutPanel1.SetRowSpan(this.buttonLoad, 2);
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonExternal
            // 
            resources.ApplyResources(this.buttonExternal, "buttonExternal");
            this.buttonExternal.Name = "buttonExternal";
            this.tableLayoutPanel1.SetRowSpan(this.buttonExternal, 2);
            this.buttonExternal.UseVisualStyleBackColor = true;
            this.buttonExternal.Click += new System.EventHandler(this.buttonExternal_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 7);
            this.tableLayoutPanel2.Controls.Add(this.buttonGoCurrent, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonGo, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // buttonGoCurrent
            // 
            resources.ApplyResources(this.buttonGoCurrent, "buttonGoCurrent");
            this.buttonGoCurrent.Name = "buttonGoCurrent";
            this.buttonGoCurrent.UseVisualStyleBackColor = true;
            this.buttonGoCurrent.Click += new System.EventHandler(this.buttonGoCurrent_Click);
            // 
            // buttonGo
            // 
            resources.ApplyResources(this.buttonGo, "buttonGo");
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.UseVisualStyleBackColor = true;
            this.buttonGo.Click += new System.EventHandler(this.buttonGoAll_Click);
            // 
            // labelIgnoreColumns
            // 
            resources.ApplyResources(this.labelIgnoreColumns, "labelIgnoreColumns");
            this.labelIgnoreColumns.Name = "labelIgnoreColumns";
            // 
            // textBoxIgnoreColumns
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxIgnoreColumns, 6);
            this.textBoxIgnoreColumns.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::Ralnetra.Diffex.Properties.Settings.Default, "IgnoreColumns", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBoxIgnoreColumns, "textBoxIgnoreColumns");
            this.textBoxIgnoreColumns.Name = "textBoxIgnoreColumns";
            this.textBoxIgnoreColumns.Text = global::Ralnetra.Diffex.Properties.Settings.Default.IgnoreColumns;
            this.toolTip.SetToolTip(this.textBoxIgnoreColumns, resources.GetString("textBoxIgnoreColumns.ToolTip"));
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileToolStripMenuItem,
            this.ToolToolStripMenuItem,
            this.HelpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.Name = "menuStrip";
            // 
            // FileToolStripMenuItem
            // 
            this.FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ExitToolStripMenuItem});
            this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
            resources.ApplyResources(this.FileToolStripMenuItem, "FileToolStripMenuItem");
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            resources.ApplyResources(this.ExitToolStripMenuItem, "ExitToolStripMenuItem");
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // ToolToolStripMenuItem
            // 
            this.ToolToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OptionToolStripMenuItem});
            this.ToolToolStripMenuItem.Name = "ToolToolStripMenuItem";
            resources.ApplyResources(this.ToolToolStripMenuItem, "ToolToolStripMenuItem");
            // 
            // OptionToolStripMenuItem
            // 
            this.OptionToolStripMenuItem.Name = "OptionToolStripMenuItem";
            resources.ApplyResources(this.OptionToolStripMenuItem, "OptionToolStripMenuItem");
            this.OptionToolStripMenuItem.Click += new System.EventHandler(this.OptionToolStripMenuItem_Click);
            // 
            // HelpToolStripMenuItem
            // 
            this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.VersionToolStripMenuItem});
            this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            resources.ApplyResources(this.HelpToolStripMenuItem, "HelpToolStripMenuItem");
            // 
            // VersionToolStripMenuItem
            // 
            this.VersionToolStripMenuItem.Name = "VersionToolStripMenuItem";
            resources.ApplyResources(this.VersionToolStripMenuItem, "VersionToolStripMenuItem");
            this.VersionToolStripMenuItem.Click += new System.EventHandler(this.VersionToolStripMenuItem_Click);
            // 
            // listViewDiff
            // 
            this.listViewDiff.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewDiff.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader5,
            this.columnHeader4,
            this.columnHeader3});
            resources.ApplyResources(this.listViewDiff, "listViewDiff");
            this.listViewDiff.FullRowSelect = true;
            this.listViewDiff.GridLines = true;
            this.listViewDiff.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewDiff.HideSelection = false;
            this.listViewDiff.Name = "listViewDiff";
            this.listViewDiff.ShowItemToolTips = true;
            this.listViewDiff.UseCompatibleStateImageBehavior = false;
            this.listViewDiff.View = System.Windows.Forms.View.Details;
            this.listViewDiff.SelectedIndexChanged += new System.EventHandler(this.listViewDiff_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            this.toolStripStatusLabel.Spring = true;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonTopMost,
            this.toolStripSeparator1,
            this.toolStripButtonSyncScroll,
            this.toolStripButtonFill});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonTopMost
            // 
            this.toolStripButtonTopMost.Checked = global::Ralnetra.Diffex.Properties.Settings.Default.TopMost;
            this.toolStripButtonTopMost.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonTopMost, "toolStripButtonTopMost");
            this.toolStripButtonTopMost.Name = "toolStripButtonTopMost";
            this.toolStripButtonTopMost.Click += new System.EventHandler(this.toolStripButtonTopMost_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonSyncScroll
            // 
            this.toolStripButtonSyncScroll.Checked = global::Ralnetra.Diffex.Properties.Settings.Default.SyncScroll;
            this.toolStripButtonSyncScroll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSyncScroll, "toolStripButtonSyncScroll");
            this.toolStripButtonSyncScroll.Name = "toolStripButtonSyncScroll";
            this.toolStripButtonSyncScroll.Click += new System.EventHandler(this.toolStripButtonSyncScroll_Click);
            // 
            // toolStripButtonFill
            // 
            this.toolStripButtonFill.Checked = global::Ralnetra.Diffex.Properties.Settings.Default.FillDiffIndicator;
            this.toolStripButtonFill.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonFill, "toolStripButtonFill");
            this.toolStripButtonFill.Name = "toolStripButtonFill";
            this.toolStripButtonFill.Click += new System.EventHandler(this.toolStripButtonFill_Click);
            // 
            // FormMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listViewDiff);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.statusStrip);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelLastFile;
        private System.Windows.Forms.TextBox textBoxOld;
        private System.Windows.Forms.Label labelNewFile;
        private System.Windows.Forms.TextBox textBoxNew;
        private System.Windows.Forms.Button buttonRefNew;
        private System.Windows.Forms.Button buttonRefOld;
        private System.Windows.Forms.Button buttonGo;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.ListView listViewDiff;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem VersionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OptionToolStripMenuItem;
        private System.Windows.Forms.Button buttonExternal;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonTopMost;
        private System.Windows.Forms.ToolStripButton toolStripButtonSyncScroll;
        private System.Windows.Forms.ToolStripButton toolStripButtonFill;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonExternal2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonGoCurrent;
        private System.Windows.Forms.CheckBox checkBoxReadOnly;
        private System.Windows.Forms.Label labelIgnoreColumns;
        private System.Windows.Forms.TextBox textBoxIgnoreColumns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ColumnHeader columnHeader4;
    }
}
