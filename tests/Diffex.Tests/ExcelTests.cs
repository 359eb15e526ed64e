/*
 * Drives the main form against Excel through the shared Ui harness and checks Excel's behaviour by
 * reading back what it logs to standard error. Each test starts the form, loads, compares or
 * closes, and then asserts on the log text, the list of differences or the workbooks Excel still
 * holds. Tests that look at a single step clear the captured log first, so only that step's output
 * is checked. The last test checks ComWrapper alone, using a plain in-process interface instead of
 * Excel.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Windows.Forms;
using Ralnetra.Diffex.ComWrappers;
using Ralnetra.Diffex.Properties;
using Xunit;

namespace Ralnetra.Diffex.Tests
{
    using Excel = Microsoft.Office.Interop.Excel;

    public class ExcelTests : Ui
    {
        [Fact]
        public void LoadOpensBothSideBySideAndLoadingAgainClosesThem()
        {
            this.Start();
            // All three buttons must be enabled at start, before any file has been loaded.
            Assert.True(this.Find<Button>("buttonLoad").Enabled && this.Find<Button>("buttonGo").Enabled && this.Find<Button>("buttonGoCurrent").Enabled);
            // With default settings the files open read-only, side by side, with sync scrolling
            // on, and the vertical arrangement is logged last.
            this.Load(Data("old.xlsx"), Data("new.xlsx"));
            string log = this.ExcelLog.ToString();
            Assert.Contains("opened old.xlsx (2 sheets, read-only)", log);
            Assert.Contains("opened new.xlsx (3 sheets, read-only)", log);
            Assert.Contains("side by side with", log);
            Assert.Contains("sync scrolling on", log);
            Assert.EndsWith("windows arranged vertical", log.Trim());

            // After the layout, scrolling and read-only settings change, the second load must
            // reflect each of them: MdiLayoutOpen set to 0 ends with a horizontal arrangement.
            Settings.Default.MdiLayoutOpen = 0;
            Settings.Default.SyncScroll = false;
            this.Find<CheckBox>("checkBoxReadOnly").Checked = false;
            // Clears the earlier log so these asserts can only match what the second load writes.
            this.ExcelLog.GetStringBuilder().Clear();
            this.Click("buttonLoad");
            log = this.ExcelLog.ToString();
            Assert.Contains("closed old.xlsx", log);
            Assert.Contains("closed new.xlsx", log);
            Assert.Contains("opened old.xlsx (2 sheets)", log);
            Assert.Contains("sync scrolling off", log);
            Assert.EndsWith("windows arranged horizontal", log.Trim());
            // Loading again closes the first pair before reopening, so the count stays 2 and does
            // not rise to 4.
            Assert.Equal(2, this.Excel.Workbooks.Count);
        }

        [Fact]
        public void AMissingOrUnreadableFileIsReportedAndCompareThenRefuses()
        {
            // The file holds plain text under an .xlsx name, so it exists but Excel cannot open
            // it.
            string bad = Path.Combine(Path.GetTempPath(), "bad.xlsx");
            File.WriteAllText(bad, "not a workbook");
            this.Start();
            // The failures are reported in the order the boxes are read, the missing file first
            // and the unreadable one second.
            Assert.Equal(new[] { string.Format(Resources.FaildToOpenFile, "missing.xlsx"), string.Format(Resources.FaildToOpenFile, "bad.xlsx") },
                         Dialogs(() => this.Load(Data("missing.xlsx"), bad)));
            // With nothing open, Compare shows only the not-opened message and lists nothing.
            Assert.Equal(new[] { Resources.ExcelFilesAreNotOpened }, Dialogs(() => this.Click("buttonGoCurrent")));
        }

        [Fact]
        public void TwoPathsOpenOnTheFirstIdleMoment()
        {
            // With the default settings, passing two paths is enough, and the idle step raised
            // inside Start opens them without a click on Load.
            this.Start(Data("old.xlsx"), Data("new.xlsx"));
            Assert.Equal(2, this.Excel.Workbooks.Count);
            Assert.Contains("side by side with", this.ExcelLog.ToString());
        }

        /// <summary>
        /// Writes 30 lines of "row,item row,value" with value row*10, except that changedRow gets
        /// 0. For example, changedRow 25 gives "25,item 25,0", where the other file has 250. A
        /// changedRow of 0 matches no row because rows start at 1, so that file has no change.
        /// </summary>
        private static string Csv(string name, int changedRow)
        {
            StringBuilder csv = new StringBuilder();
            for (int row = 1; row <= 30; row++)
            {
                csv.AppendLine(row + ",item " + row + "," + (row == changedRow ? 0 : row * 10));
            }
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, csv.ToString());
            return path;
        }

        [Fact]
        public void SelectingADifferenceOutlinesItInBothSheetsAndScrollsToIt()
        {
            string oldFile = Csv("long-old.csv", 0);
            // The old file gets a 31st row that the new file lacks, so the compare finds a row
            // that is missing as well as the changed row 25.
            File.AppendAllText(oldFile, "31,gone,1\n");
            this.Start(oldFile, Csv("long-new.csv", 25));
            this.Click("buttonGoCurrent");
            Assert.Equal(4, this.List.Items.Count);

            // Turned on here so that selecting an entry also logs a fill colour, not just a line
            // colour.
            Settings.Default.FillDiffIndicator = true;
            this.ExcelLog.GetStringBuilder().Clear();
            // Selecting an entry happens only on the next idle, so RaiseIdle runs the outlining
            // before the asserts.
            this.List.Items[1].Selected = true;
            Application.RaiseIdle(EventArgs.Empty);
            // Selecting the second entry also selects the first, and the outline is drawn on both
            // sheets at the same place.
            Assert.True(this.List.Items[0].Selected);
            string log = this.ExcelLog.ToString();
            Assert.Contains("added on long-old of long-old.csv at left 95, top 359, width 50, height 17", log);
            Assert.Contains("added on long-new of long-new.csv at left 95, top 359, width 50, height 17", log);
            Assert.Contains("line colour 51", log);
            Assert.Contains("fill colour 51", log);
            // Both windows must be scrolled to the same top row.
            Assert.Equal(new[] { 15, 15 }, Enumerable.Range(1, 2).Select(i => this.Excel.Windows[i].ScrollRow));

            this.ExcelLog.GetStringBuilder().Clear();
            // Both earlier entries are cleared so that only the third entry is selected. The
            // earlier shape is deleted, and the new outline is drawn on the new sheet only.
            this.List.Items[1].Selected = false;
            this.List.Items[0].Selected = false;
            this.List.Items[2].Selected = true;
            Application.RaiseIdle(EventArgs.Empty);
            log = this.ExcelLog.ToString();
            Assert.Contains("shape 1 deleted", log);
            Assert.Contains("line colour 10", log);
            Assert.Contains("added on long-new of long-new.csv at left 0, top 446.25, width 12288, height 7.5", log);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(2, false)]
        public void ExitClosesExcelsWindowsAsSetAndQuits(int windowStateForExit, bool closed)
        {
            // Case 0 must close both workbooks before quitting, and case 2 must quit without
            // logging the closes. In both cases Excel ends with no workbooks.
            Settings.Default.WindowStateForExit = windowStateForExit;
            this.Start(Data("old.xlsx"), Data("new.xlsx"));
            // Held in a local before the form closes, so the workbook count is read from the same
            // instance afterwards.
            Excel.Application excel = this.Excel;
            this.ExcelLog.GetStringBuilder().Clear();
            this.Form.Close();
            string log = this.ExcelLog.ToString();
            Assert.Equal(closed, log.Contains("closed old.xlsx") && log.Contains("closed new.xlsx") && log.IndexOf("closed") < log.IndexOf("quit"));
            Assert.Contains("quit", log);
            Assert.Equal(0, excel.Workbooks.Count);
        }

        public interface IPart
        {
            IPart Child { get; }

            object Echo(object value);

            void Fail();
        }

        /// <summary>
        /// Child returns a new Part on each read. Echo returns its argument unchanged, and Fail
        /// always throws, so each path through the wrapper can be seen.
        /// </summary>
        private class Part : IPart
        {
            public IPart Child
            {
                get
                {
                    return new Part();
                }
            }

            public object Echo(object value)
            {
                return value;
            }

            public void Fail()
            {
                throw new InvalidOperationException("failed");
            }
        }

        [Fact]
        public void ComWrapperUnwrapsArgumentsWrapsInterfacesAndKeepsExceptionsAndEquality()
        {
            Part part = new Part();
            IPart wrapped = (IPart)ComWrapper.Wrap(part, typeof(IPart));
            // Passing the proxy to Echo gives back the bare Part, so proxied arguments are
            // unwrapped to their target before the call. The object result comes back unwrapped.
            Assert.Same(part, wrapped.Echo(wrapped));
            // A result typed as an interface comes back wrapped in a new transparent proxy.
            Assert.True(RemotingServices.IsTransparentProxy(wrapped.Child));
            // The exception reaches the caller with its own type and message, not wrapped in
            // another exception.
            Assert.Equal("failed", Assert.Throws<InvalidOperationException>(() => wrapped.Fail()).Message);
            object other = ComWrapper.Wrap(part, typeof(IPart));
            // Two wrappers of the same target are equal and share a hash code, while wrappers of
            // different targets are not equal.
            Assert.True(wrapped.Equals(other));
            Assert.Equal(wrapped.GetHashCode(), other.GetHashCode());
            Assert.False(wrapped.Equals(ComWrapper.Wrap(new Part(), typeof(IPart))));
        }
    }
}
