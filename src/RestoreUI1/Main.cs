using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlaUI.Core.Conditions;
using System.Diagnostics;

using System.Data.SqlClient;
using inFlow.Deployment;

namespace RestoreUI.Main
{
    /// <summary>
    /// Attaches to every process whose name contains "movexpress" and tries a version restore on
    /// each grid row whose first cell reads "false". Results go to three text files so a rerun
    /// skips rows already handled.
    /// </summary>
    class Program
    {
        private static readonly string SuccessFilePath = "success_rows.txt";
        private static readonly string FailureFilePath = "failure_rows.txt";
        private static readonly string ChangeStatusFilePath = "changed_status_rows.txt";

        /// <summary>
        /// All three sets hold row keys from the grid's second cell; they are loaded at start and
        /// written only at the end.
        /// </summary>
        static HashSet<string> ChangedStatusRows = new HashSet<string>();

        static HashSet<string> ProcessedRows = new HashSet<string>();
        static HashSet<string> FailedRows = new HashSet<string>(); 
        private static readonly DateTime BaseModifiedDate = DateTime.Parse("03/12/2024 00:00:00");
        private static readonly DateTime FirstRun = DateTime.Parse("05/12/2024 00:00:00");
        private static int TotalRowsToProcess = 0; // Maximum number of rows to process

        static void Main(string[] args)
        {
            // args[0] is required; a missing or non-numeric value throws before any file is read.
            TotalRowsToProcess = int.Parse(args[0]);

            Console.WriteLine($"Processing {TotalRowsToProcess}");
            LoadProcessedRows();

            ProcessAllProcesses();
            
            // Runs only after every process is done; if the run stops earlier, this run's keys are
            // not written and those rows are tried again next time.
            SaveProcessedRows();

            Console.WriteLine("End");
            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }

        
        /// <summary>
        /// Appends one timestamped line; any I/O error is swallowed so logging never stops the run.
        /// </summary>
        static void LogMessage(string logFilePath, string message)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(logFilePath, true))
                {
                    writer.WriteLine($"[{DateTime.Now}] {message}");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Paths are relative to the working directory; each existing file replaces its set, and an
        /// absent file leaves it empty.
        /// </summary>
        static void LoadProcessedRows()
        {
            if (File.Exists(SuccessFilePath))
            {
                ProcessedRows = new HashSet<string>(File.ReadAllLines(SuccessFilePath));
            }
            if (File.Exists(FailureFilePath))
            {
                FailedRows = new HashSet<string>(File.ReadAllLines(FailureFilePath));
            }
            if (File.Exists(ChangeStatusFilePath))
            {
                ChangedStatusRows = new HashSet<string>(File.ReadAllLines(ChangeStatusFilePath));
            }
        }

        /// <summary>
        /// Overwrites each file with the whole set, one key per line, so earlier runs' keys are
        /// kept.
        /// </summary>
        static void SaveProcessedRows()
        {
            File.WriteAllLines(SuccessFilePath, ProcessedRows);
            File.WriteAllLines(FailureFilePath, FailedRows);
            File.WriteAllLines(ChangeStatusFilePath, ChangedStatusRows);
        }

        static void ProcessAllProcesses()
        {
            // Case-insensitive substring match on the process name.
            foreach (var proc in Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("movexpress")))
            {
                ProcessSingleProcess(proc);
            }
        }

        /// <summary>
        /// Any exception is printed and swallowed so the remaining processes still run; app and
        /// automation are disposed on every path.
        /// </summary>
        static void ProcessSingleProcess(Process proc)
        {
            try
            {
                using (var app = FlaUI.Core.Application.Attach(proc))
                using (var automation = new UIA3Automation())
                {
                    var mainWindow = FindMainWindow(app, automation);
                    if (mainWindow == null)
                    {
                        return;
                    }

                    var dataGridView = mainWindow.FindFirstDescendant(cf => cf.ByName("DataGridView"))?.AsDataGridView();
                    if (dataGridView == null)
                    {
                        Console.WriteLine("DataGridView not found.");
                        return;
                    }

                    ProcessDataGridViewRows(dataGridView, mainWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in process loop: " + ex.Message);
            }
        }

        static Window? FindMainWindow(FlaUI.Core.Application app, UIA3Automation automation)
        {
            // Returns null when no top-level window title contains "inflow" in any case.
            return app.GetAllTopLevelWindows(automation).FirstOrDefault(window => window.Title.ToLower().Contains("inflow"));
        }

        static void ProcessDataGridViewRows(DataGridView dataGridView, Window mainWindow)
        {
            int count = 0;
            var rows = dataGridView.Rows;
            foreach (var row in rows)
            {
                string status = row.Cells[0].Value;
                string rowKey = row.Cells[1].Value; // Unique identifier

                // Only rows whose first cell is "false", in any case, are acted on.
                if (status.ToLower() == "false")
                {
                    // A row that failed once is never retried; remove its key from
                    // failure_rows.txt to retry it.
                    if (ProcessedRows.Contains(rowKey) || FailedRows.Contains(rowKey))
                    {
                        Console.WriteLine("Skipping already processed row: " + rowKey); 
                        continue; // Skip already processed rows
                    }

                    try
                    {
                        // The row is selected first so the proceed button and the Version dialog
                        // act on it.
                        row.Click(); // Optionally select the row first
                        var restoreButton = mainWindow.FindFirstDescendant(cf => cf.ByAutomationId("bttnProceed"))?.AsButton();
                        if (restoreButton != null)
                        {
                            restoreButton.Focus();  // Ensure the button is focused
                            restoreButton.Invoke();
                        }
                        // A missing proceed button is not an error; ProcessRow still runs.
                        ProcessRow(row, dataGridView, mainWindow); // Pass entire row or its relevant parts
                        ProcessedRows.Add(rowKey);
                        Console.WriteLine($"({count}/{TotalRowsToProcess})Successfully processed row: {rowKey}");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"({count}/{TotalRowsToProcess})Error processing row {rowKey}: {ex.Message}");
                        // Any exception from ProcessRow marks the row failed for good.
                        FailedRows.Add(rowKey);
                    }
                }

                // The counter is compared before it increments, and skipped rows bypass it, so a
                // limit of 2 stops after the third counted row.
                if (count++ == TotalRowsToProcess)
                {
                    break;
                }
            }
        }

        static FlaUI.Core.AutomationElements.DataGridViewRow[] GetRows(Window mainWindow)
        {
            return mainWindow.FindFirstDescendant(cf => cf.ByName("DataGridView")).AsDataGridView().Rows;
        }

        static void ProcessRow(FlaUI.Core.AutomationElements.DataGridViewRow row, DataGridView dataGridView,Window mainWindow)
        {
            string rowKey = row.Cells[1].Value;
            
            try
            {
                var versionButton = mainWindow.FindFirstDescendant(cf => cf.ByName("Version"))?.AsButton();
                if (versionButton == null)
                {
                    throw new Exception("Version button not found.");
                }

                versionButton.Focus();  // Ensure the button is focused
                versionButton.Invoke();
                // A fixed 100 ms wait; a slower dialog makes the lookup below fail and the row is
                // recorded as failed.
                System.Threading.Thread.Sleep(100); // Wait for the version window to load

                // Interact with the "versionButton" or perform necessary steps
                var ctrlDatagridView = mainWindow.FindFirstDescendant(cf => cf.ByAutomationId("ctrlDatagridview"))?.AsDataGridView();
                if (ctrlDatagridView == null)
                {
                    CancelVersion(mainWindow);
                    throw new Exception("ctrlDatagridview not found.");
                }
                ProcessVersionRows(mainWindow, ctrlDatagridView, rowKey);
                System.Threading.Thread.Sleep(100); // Wait for the version window to load

                var saveButton = mainWindow.FindFirstDescendant(cf => cf.ByName("Save"))?.AsButton();
                // An enabled Save only records the row as changed and is not pressed; a disabled
                // Save is neither recorded nor an error.
                if (saveButton?.IsEnabled == true)
                {
                    ChangedStatusRows.Add(rowKey);
                }
                else if (saveButton == null)
                {
                    throw new Exception("Save button not found.");
                }
            }
            catch (Exception ex)
            {
                // Rewraps with the row key; the original exception is not kept as the inner
                // exception.
                throw new Exception("Failed to process row " + rowKey + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Rows whose third cell isn't a date are skipped. The first dated row decides the outcome:
        /// cancel, or press its last cell.
        /// </summary>
        private static void ProcessVersionRows(Window mainWindow, DataGridView ctrlDatagridView, string rowKey)
        {
            var foundAny = false;
            foreach (var versionRow in ctrlDatagridView.Rows)
            {
                try
                {
                    if (!DateTime.TryParse(versionRow.Cells[2].Value, out DateTime modifiedDateTime))
                    {
                        continue;
                    }

                    // The date must fall strictly between BaseModifiedDate and FirstRun; a date
                    // equal to either bound cancels.
                    if (modifiedDateTime <= BaseModifiedDate)
                    {
                        CancelVersion(mainWindow);
                        Console.WriteLine("I0MDBMD");
                        // These early returns skip the final throw, so the caller counts the row
                        // as processed.
                        return;
                    }
                    if (modifiedDateTime >= FirstRun)
                    {
                        CancelVersion(mainWindow);
                        Console.WriteLine("I0MDFR");
                        return;
                    }
                    if (modifiedDateTime >= BaseModifiedDate)
                    {
                        Console.WriteLine("MDBMD");
                    }
                    var status = versionRow.Cells[1].Value;
                    // Case-insensitive substring test on the second cell; no match cancels.
                    if (!status.ToLower().Contains("alexis"))
                    {
                        CancelVersion(mainWindow);
                        return;
                    }
                    // Click on the last cell in the row
                    var restorebutton = versionRow.Cells.LastOrDefault();
                    if (restorebutton == null)
                    {
                        throw new Exception("No revert button");
                    }
                    restorebutton.AsButton().Focus();  // Ensure the button is focused
                    restorebutton.AsButton().Invoke();
                    foundAny = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed in versionRow loop for rowKey " + rowKey + ": " + ex.Message);
                    // A thrown exception moves on to the next version row instead of ending the
                    // scan.
                    continue;
                }
                // Reached only after a successful press, so at most one version is restored.
                break;  
            }
            // True when no row had a date or every attempt threw.
            if (!foundAny)
            {
                CancelVersion(mainWindow);
                throw new Exception("No matching version found for rowKey " + rowKey);
            }
        }

        /// <summary>
        /// Does nothing when the cancel button isn't found.
        /// </summary>
        private static void CancelVersion(Window mainWindow)
        {
            var cancelButton = mainWindow.FindFirstDescendant(cf => cf.ByAutomationId("bttnCancel"))?.AsButton();
            cancelButton?.Focus();
 
            cancelButton?.Invoke();
        }


    }
}
