using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RestoreUI.Main.Tests
{
    /// <summary>
    ///     Runs Program.Main in a folder of its own against a "movexpress" process whose inFlow window the FlaUI stand-in shows.
    /// </summary>
    public class RestoreRunTests : IDisposable
    {
        /// <summary>
        /// DateTime.Parse reads these with the current culture, so the day and month order follows
        /// the machine's settings.
        /// </summary>
        private static readonly DateTime BeforeBaseModifiedDate = DateTime.Parse("01/12/2024 00:00:00");
        private static readonly DateTime BetweenBaseModifiedDateAndFirstRun = DateTime.Parse("04/12/2024 00:00:00");

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process _movexpress;

        public RestoreRunTests()
        {
            Directory.CreateDirectory(_folder);
            // The copy gives the sleeping process the name movexpress, the process the run
            // attaches to; this needs /bin/sleep.
            File.Copy("/bin/sleep", Path.Combine(_folder, "movexpress"));
            // Sleeps for 60 seconds; Dispose kills it sooner.
            _movexpress = Process.Start(Path.Combine(_folder, "movexpress"), "60");
        }

        public void Dispose()
        {
            _movexpress.Kill();
            // Waits so the process has ended before its folder is deleted.
            _movexpress.WaitForExit();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void RestoreRunProcessesTheFalseRowsThatNoFileListsYet()
        {
            var pending = Row("False", "A1");

            // Rows are (status, key). A2 is True and is never named; A3 is skipped because
            // success_rows.txt already lists it.
            var output = Run(InFlowWindow(Version(BeforeBaseModifiedDate.ToString()), false, pending, Row("True", "A2"), Row("False", "A3")), "A3");

            Assert.StartsWith("Processing 5", output);
            Assert.Contains("Successfully processed row: A1", output);
            Assert.Contains("Skipping already processed row: A3", output);
            Assert.DoesNotContain("A2", output);
            Assert.EndsWith("End" + Environment.NewLine, output);
            // A3 stays from the given file; the order of lines is not part of the check, hence the
            // sort.
            Assert.Equal(new[] { "A1", "A3" }, Lines("success_rows.txt").OrderBy(key => key));
            Assert.Empty(Lines("failure_rows.txt"));
            Assert.Empty(Lines("changed_status_rows.txt"));
            Assert.Equal(1, pending.Presses);
        }

        [Fact]
        public void RunRevertsTheVersionBetweenBaseModifiedDateAndFirstRun()
        {
            var version = Version(BetweenBaseModifiedDateAndFirstRun.ToString());

            // Save enabled and a version dated between the two dates make the run revert and
            // record A1 as changed.
            Run(InFlowWindow(version, true, Row("False", "A1")), "");

            // The last cell of a version row is its Revert cell.
            Assert.Equal(1, version.Cells.Last().Presses);
            Assert.Equal(new[] { "A1" }, Lines("success_rows.txt"));
            Assert.Equal(new[] { "A1" }, Lines("changed_status_rows.txt"));
            Assert.Empty(Lines("failure_rows.txt"));
        }

        [Fact]
        public void RunRecordsFailedRowsAndNeedsTheItemsGrid()
        {
            // A modified date that does not parse matches no version, so A1 fails.
            var output = Run(InFlowWindow(Version("no date"), false, Row("False", "A1")), "");
            Assert.Contains("No matching version found for rowKey A1", output);
            Assert.Equal(new[] { "A1" }, Lines("failure_rows.txt"));
            Assert.Empty(Lines("success_rows.txt"));

            // A window with no DataGridView element makes the run stop with this message.
            var window = new Window(new AutomationElement("inFlow Inventory", null, null, true, new AutomationElement("Items")));
            Assert.Contains("DataGridView not found.", Run(window, ""));
        }

        private static AutomationElement Row(params string[] cells)
        {
            return new AutomationElement("Row", null, null, true, cells.Select(cell => new AutomationElement("Cell", null, cell)).ToArray());
        }

        private static DataGridViewRow Version(string modified)
        {
            // The third cell holds the modified date.
            return new DataGridViewRow(Row("1", "alexis", modified, "Revert"));
        }

        private static Window InFlowWindow(DataGridViewRow version, bool saveEnabled, params AutomationElement[] itemRows)
        {
            return new Window(new AutomationElement("inFlow Inventory", null, null, true,
                new AutomationElement("DataGridView", null, null, true, itemRows),
                new AutomationElement("Restore", "bttnProceed"),
                new AutomationElement("Version"),
                new AutomationElement("Versions", "ctrlDatagridview", null, true, version),
                new AutomationElement("Save", null, null, saveEnabled),
                new AutomationElement("Cancel", "bttnCancel")));
        }

        /// <summary>
        ///     Shows the window for the movexpress process, starts the program with 5 rows and the given success_rows.txt, and returns what it printed.
        /// </summary>
        private string Run(Window window, string successRows)
        {
            Application.ShowWindows(_movexpress.Id, window);
            File.WriteAllText(Path.Combine(_folder, "success_rows.txt"), successRows);
            File.WriteAllText(Path.Combine(_folder, "failure_rows.txt"), "");
            File.WriteAllText(Path.Combine(_folder, "changed_status_rows.txt"), "");

            var output = new StringWriter();
            // Saved together so that the finally block restores all three, even when Main throws.
            var (consoleOut, consoleIn, folder) = (Console.Out, Console.In, Environment.CurrentDirectory);
            Console.SetOut(output);
            // Gives console reads one empty line, so the run does not wait for input.
            Console.SetIn(new StringReader(Environment.NewLine));
            // The working directory is process-wide, which is why test parallelization is turned
            // off for this assembly.
            Environment.CurrentDirectory = _folder;
            try
            {
                Assembly.Load("RestoreUI1").EntryPoint.Invoke(null, new object[] { new[] { "5" } });
            }
            finally
            {
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
                Environment.CurrentDirectory = folder;
            }
            return output.ToString();
        }

        private string[] Lines(string fileName)
        {
            return File.ReadAllLines(Path.Combine(_folder, fileName));
        }
    }
}
