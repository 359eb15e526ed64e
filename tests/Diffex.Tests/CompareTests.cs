/*
 * Tests the sheet comparison through the main form and also piece by piece. The form tests open an
 * old and a new workbook through the ExcelStandIn application, press a compare button, then read
 * the result list back as rows of cell texts and check them along with any dialogs shown. The
 * other tests build rows, skipped-column sets and sheet data directly from CSV text written to the
 * temp folder. They also reach a nested comparer type of FormMain by reflection and check it
 * against hashing and the aligned diff.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiffLib;
using ExcelStandIn;
using Ralnetra.Diffex.Excel;
using Ralnetra.Diffex.Properties;
using Xunit;

namespace Ralnetra.Diffex.Tests
{
    using Excel = Microsoft.Office.Interop.Excel;

    public class CompareTests : Ui
    {
        /// <summary>
        /// The list for the Fruits sheets: two rows a difference, old side then new side.
        /// </summary>
        private static readonly string[][] FruitsDiff =
        {
            new[] { "0", "Modify", "Fruits", "2", "100" },
            new[] { "", "", "", "2", "120" },
            new[] { "1", "Delete", "Fruits", "3", "2, banana, 80" },
            new[] { "", "", "", "", "" },
            new[] { "2", "Add", "Fruits", "", "" },
            new[] { "", "", "", "4", "4, date, 500" },
        };

        private string[][] Rows()
        {
            // Flattens each list item to its sub-item texts so that whole results compare as
            // jagged arrays.
            return this.List.Items.Cast<ListViewItem>().Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
        }

        /// <summary>
        /// Workbooks[2] is the second workbook opened, because ExcelWorkspace numbers workbooks
        /// from 1 in opening order.
        /// </summary>
        private void ActivateNewSheet(int index)
        {
            ((Excel.Worksheet)this.Excel.Workbooks[2].Sheets[index]).Activate();
        }

        [Fact]
        public void CompareCurrentSheetsListsModifyDeleteAndAddAndNothingForIdenticalSheets()
        {
            this.Start(Data("old.xlsx"), Data("new.xlsx"));
            this.ActivateNewSheet(3);
            this.Click("buttonGoCurrent");
            Assert.Equal(FruitsDiff, this.Rows());
            // One colour per kind, repeated over each pair of rows: yellow for Modify, salmon for
            // Delete and green for Add.
            Assert.Equal(new[] { Color.LightYellow, Color.LightYellow, Color.LightSalmon, Color.LightSalmon, Color.LightGreen, Color.LightGreen },
                         this.List.Items.Cast<ListViewItem>().Select(item => item.BackColor));

            string same = Path.Combine(Path.GetTempPath(), "same.xlsx");
            // A byte copy under another path gives two workbooks with identical sheets, for which
            // the list is expected empty; overwriting lets the test run again.
            File.Copy(Data("old.xlsx"), same, true);
            this.Load(Data("old.xlsx"), same);
            this.Click("buttonGoCurrent");
            Assert.Empty(this.List.Items);
        }

        [Fact]
        public void CompareAllSheetsMatchesSheetsByNameInAnyOrder()
        {
            this.Start(Data("old.xlsx"), Data("new.xlsx"));
            Assert.Empty(Dialogs(() => this.Click("buttonGo")));
            Assert.Equal(FruitsDiff.Concat(new[] { new[] { "3", "Modify", "Notes", "3", "2" }, new[] { "", "", "", "3", "3" } }), this.Rows());
        }

        [Theory]
        [InlineData("C")]
        [InlineData("B, C, nope")]
        public void IgnoredColumnsAreLeftOutOfTheComparison(string ignore)
        {
            this.Start(Data("old.xlsx"), Data("new.xlsx"));
            this.ActivateNewSheet(3);
            this.Find<TextBox>("textBoxIgnoreColumns").Text = ignore;
            Assert.Empty(Dialogs(() => this.Click("buttonGoCurrent")));
            // Ignoring column C hides the change from 100 to 120, which leaves Delete and Add with
            // two rows each; the unknown name nope is expected to raise no dialog.
            Assert.Equal(new[] { "Delete", "", "Add", "" }, this.Rows().Select(row => row[1]));
        }

        [Fact]
        public void AValueOnlyInAnIgnoredLastColumnIsNoDifference()
        {
            // Only the new file has a column C. With C ignored, the header and row 2 match, and
            // row 3, whose only value is in C, is expected to add nothing.
            this.Start(Csv("old.csv", "id,name\n1,apple\n"), Csv("new.csv", "id,name,note\n1,apple,checked\n,,later\n"));
            this.Find<TextBox>("textBoxIgnoreColumns").Text = "C";
            Assert.Empty(Dialogs(() => this.Click("buttonGoCurrent")));
            Assert.Empty(this.List.Items);
        }

        [Fact]
        public void CompareBeforeLoadingIsRefused()
        {
            this.Start();
            Assert.Equal(new[] { Resources.ExcelFilesAreNotOpened }, Dialogs(() => this.Click("buttonGo")));
            Assert.Empty(this.List.Items);
        }

        /// <summary>
        /// Column numbers count from 1, so Columns(3) skips the third value of a row.
        /// </summary>
        private static ColumnsData Columns(params int[] columns)
        {
            ColumnsData data = new ColumnsData();
            foreach (int column in columns)
            {
                data.Add(column);
            }
            return data;
        }

        private static ColumnValues Row(int number, ColumnsData skip, params object[] values)
        {
            return new ColumnValues(number, values, skip);
        }

        private static string Csv(string name, string text)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            return path;
        }

        private static WorkSheetData Sheet(string csv)
        {
            Excel.Workbook workbook = new ExcelApplication().Workbooks.Open(Csv("sheet.csv", csv));
            return new WorkSheetData((Excel.Worksheet)workbook.Sheets[1], 1, null);
        }

        /// <summary>
        /// The row comparer that FormMain hands to the diff.
        /// </summary>
        private static IEqualityComparer<ColumnValues> Comparer(ColumnsData skip)
        {
            return (IEqualityComparer<ColumnValues>)Activator.CreateInstance(typeof(Gui.FormMain).GetNestedType("ColumnValuesEqualityComparer", Hidden), skip);
        }

        [Fact]
        public void RowHashesAgreeWithTheComparerWhenColumnsAreSkipped()
        {
            ColumnsData skip = Columns(3);
            ColumnValues row = Row(1, skip, 1.0, "apple", 100.0);
            ColumnValues changedInSkipped = Row(7, skip, 1.0, "apple", 120.0);
            // Rows 1 and 7 differ only in row number and in the skipped value, so the comparer
            // must find them equal and, by the IEqualityComparer contract, give them the same
            // hash.
            Assert.True(Comparer(skip).Equals(row, changedInSkipped));
            Assert.Equal(Comparer(skip).GetHashCode(row), Comparer(skip).GetHashCode(changedInSkipped));
            Assert.NotEqual(row.GetHashCode(), Row(1, skip, 1.0, "pear", 100.0).GetHashCode());
        }

        [Fact]
        public void SheetDataReadsAUsedRangeThatDoesNotStartAtA1AndRowsPastTheEndAreEmpty()
        {
            // Non-empty cells span B2:C4, so the used range does not start at A1, and row 9 lies
            // past the data. Row 4 against row 9 differs only in column 2, which holds c. Row 9
            // against row 2, with column 2 skipped, differs only in column 3, which holds b.
            WorkSheetData data = Sheet(",,\n,a,b\n,,\n,c,\n");
            Assert.Equal(4, data.DataEndRowNumber);
            Assert.Equal(new object[] { null, "a", "b" }, data.Single(row => row.RowNumber == 2).Values);
            Assert.Equal("a, b", data.GetLineText(2, new[] { 2, 3 }));
            Assert.Equal(new[] { 2 }, WorkSheetData.FindAllDiffColumns(data, 4, data, 9, null));
            Assert.Equal(new[] { 3 }, WorkSheetData.FindAllDiffColumns(data, 9, data, 2, Columns(2)));
        }

        [Fact]
        public void AChangedRowIsAlignedWhileARowWithNothingInCommonIsDeletedAndAdded()
        {
            ColumnValues[] oldRows = { Row(1, null, 1.0, "apple", 100.0), Row(2, null, 2.0, "banana", 80.0) };
            ColumnValues[] newRows = { Row(1, null, 1.0, "apple", 120.0), Row(2, null, 9.0, "kiwi", 70.0) };
            // Row 1 keeps two of its three values and is expected to be aligned as Changed. Row 2
            // shares no value, so it is expected as a Delete followed by an Add.
            AlignedDiff<ColumnValues> diff = new AlignedDiff<ColumnValues>(oldRows, newRows, Comparer(null), new ColumnValuesSimilarityComparer(null), new ColumnValuesAlignmentFilter(null));
            Assert.Equal(new[] { "Changed", "Deleted", "Added" }, diff.Select(change => change.Change.ToString()));
        }
    }
}
