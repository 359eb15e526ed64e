/*
 * Sets up the test harness: it starts FormMain the way Program does, finds its controls and items
 * by name, and reads private fields and raises protected event methods by reflection. The
 * constructor resets Settings.Default and sends standard error to ExcelLog, and Dispose closes the
 * form and resets the settings again. State is shared through static settings, Console.Error and
 * Program.Args, so the assembly turns off parallel test runs. Dialogs lets a test run code that
 * opens modal dialogs and still answer them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ralnetra.Diffex.Gui;
using Ralnetra.Diffex.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralnetra.Diffex.Tests
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Starts FormMain as Program does and drives it as a user would. Settings start from their
    /// defaults and Excel's log (the stand-in's standard error) is captured.
    /// </summary>
    public abstract class Ui : IDisposable
    {
        /// <summary>
        /// Flags for reaching the private and protected instance members that the tests read or
        /// invoke.
        /// </summary>
        protected const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        protected readonly StringWriter ExcelLog = new StringWriter();

        protected FormMain Form;

        protected Ui()
        {
            // Resetting here and again in Dispose means each test starts from defaults and leaves
            // no saved change behind.
            Settings.Default.Reset();
            Console.SetError(this.ExcelLog);
        }

        public void Dispose()
        {
            if (this.Form != null && !this.Form.IsDisposed)
            {
                this.Form.Close();
            }
            Settings.Default.Reset();
        }

        /// <summary>
        /// Resolves the name under a Data folder next to the test assembly, using CodeBase's URI
        /// turned into a local path.
        /// </summary>
        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Ui).Assembly.CodeBase).LocalPath), "Data", name);
        }

        protected FormMain Start(params string[] args)
        {
            // Program.Args must be set before the form is built. The idle event is then raised
            // once, so any work the form leaves for its first idle moment, such as opening two
            // given paths, is done before Start returns.
            Program.Args = args;
            this.Form = new FormMain();
            this.Form.Show();
            Application.RaiseIdle(EventArgs.Empty);
            return this.Form;
        }

        protected T Find<T>(string name) where T : Control
        {
            // Single throws unless exactly one control of that name exists anywhere in the form.
            return (T)this.Form.Controls.Find(name, true).Single();
        }

        protected ToolStripItem Item(string strip, params string[] path)
        {
            // The first name picks an item on the strip, and each later name descends into the
            // drop-down of the item before it.
            ToolStripItem item = this.Find<ToolStrip>(strip).Items[path[0]];
            foreach (string name in path.Skip(1))
            {
                item = ((ToolStripDropDownItem)item).DropDownItems[name];
            }
            return item;
        }

        protected void Click(string button)
        {
            this.Find<Button>(button).PerformClick();
        }

        protected ListView List
        {
            get
            {
                return this.Find<ListView>("listViewDiff");
            }
        }

        /// <summary>
        /// The Excel that the form started, as the program sees it.
        /// </summary>
        protected Excel.Application Excel
        {
            get
            {
                return (Excel.Application)typeof(FormMain).GetField("xlsAppRealInstance", Hidden).GetValue(this.Form);
            }
        }

        protected void Load(string oldFile, string newFile)
        {
            this.Find<TextBox>("textBoxOld").Text = oldFile;
            this.Find<TextBox>("textBoxNew").Text = newFile;
            this.Click("buttonLoad");
        }

        protected static void Raise(object target, string onEvent, object args)
        {
            Type type = target.GetType();
            // Climbs the base types until one declares the method. The method must exist somewhere
            // in the chain.
            while (type.GetMethod(onEvent, Hidden) == null)
            {
                type = type.BaseType;
            }
            type.GetMethod(onEvent, Hidden).Invoke(target, new[] { args });
        }

        /// <summary>
        /// Runs action while a timer answers each modal dialog: message boxes are closed and their
        /// texts returned, other dialogs are handed to answer.
        /// </summary>
        protected static List<string> Dialogs(Action action, Action<Form> answer = null)
        {
            List<string> messages = new List<string>();
            // This is a Windows Forms timer, so its ticks run on the UI thread inside the modal
            // dialog's own message loop, while action is still blocked.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The open forms are copied before the loop, because closing a dialog changes
                // Application.OpenForms.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    // A message box is recognised by its private msgbox_text field.
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", Hidden);
                    if (text != null)
                    {
                        messages.Add((string)text.GetValue(dialog));
                        dialog.Close();
                    }
                    else if (answer != null)
                    {
                        answer(dialog);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing in finally stops the timer even when action throws.
                timer.Dispose();
            }
            return messages;
        }
    }
}
