using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ralnetra.Diffex.Gui
{
    public static class Program
    {
        /// <summary>
        /// The command line: the old file, then the new file.
        /// </summary>
        public static string[] Args = new string[0];

        [STAThread]
        public static void Main(string[] args)
        {
            Args = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }

        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Starts an external diff program with the two files as quoted arguments; a program that
        /// is not set or cannot be started is reported, not thrown.
        /// </summary>
        public static void LaunchDiffProgram(string program, string oldFile, string newFile)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(program, "\"" + oldFile + "\" \"" + newFile + "\"");
                startInfo.UseShellExecute = false;
                Process.Start(startInfo);
            }
            catch (Exception)
            {
                ShowErrorMessage(string.Format(Properties.Resources.FaildToOpenFile, program));
            }
        }

        /// <summary>
        /// Mono has no COM activation, so there the class that carries the ProgID in a referenced
        /// assembly is returned, or null when there is none.
        /// </summary>
        public static Type GetTypeFromProgID(string progID)
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return Type.GetTypeFromProgID(progID);
            }
            foreach (AssemblyName name in typeof(Program).Assembly.GetReferencedAssemblies())
            {
                foreach (Type type in Assembly.Load(name).GetTypes())
                {
                    ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false);
                    if (progId != null && progId.Value == progID)
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }
}
