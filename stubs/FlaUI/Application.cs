// Stand-in for FlaUI.Core's Application and FlaUI.UIA3's UIA3Automation, with only the members that RestoreUI calls.
// On Windows the real FlaUI.Core and FlaUI.UIA3 packages take its place.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;

namespace FlaUI.Core
{
    /// <summary>
    ///     A running program attached to by its process.
    /// </summary>
    public class Application : IDisposable
    {
        private static readonly Dictionary<int, Window[]> TopLevelWindows = new Dictionary<int, Window[]>();

        private readonly int _processId;

        private Application(int processId)
        {
            _processId = processId;
        }

        /// <summary>
        ///     Stand-in only: the windows that the program of this process shows, the part that inFlow plays on Windows.
        /// </summary>
        public static void ShowWindows(int processId, params Window[] windows)
        {
            TopLevelWindows[processId] = windows;
        }

        public static Application Attach(Process process)
        {
            return new Application(process.Id);
        }

        /// <summary>
        /// The automation argument is ignored; windows come from ShowWindows, not from UI
        /// Automation as in FlaUI.
        /// </summary>
        public Window[] GetAllTopLevelWindows(UIA3Automation automation)
        {
            return TopLevelWindows.TryGetValue(_processId, out var windows) ? windows : new Window[0];
        }

        public void Dispose()
        {
        }
    }
}

namespace FlaUI.UIA3
{
    /// <summary>
    ///     The UI Automation (UIA3) that the elements are read through.
    /// </summary>
    public class UIA3Automation : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
