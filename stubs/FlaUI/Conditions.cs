// Stand-in for FlaUI.Core's search conditions, with only the members that RestoreUI calls.
// On Windows the real FlaUI.Core package takes its place.
using System;
using FlaUI.Core.AutomationElements;

namespace FlaUI.Core.Conditions
{
    /// <summary>
    ///     A test that an element found by a search must pass.
    /// </summary>
    public class ConditionBase
    {
        private readonly Func<AutomationElement, bool> _matches;

        internal ConditionBase(Func<AutomationElement, bool> matches)
        {
            _matches = matches;
        }

        internal bool Matches(AutomationElement element)
        {
            return _matches(element);
        }
    }

    /// <summary>
    ///     Makes the conditions of a search.
    /// </summary>
    public class ConditionFactory
    {
        public ConditionBase ByName(string name)
        {
            return new ConditionBase(element => element.Name == name);
        }

        public ConditionBase ByAutomationId(string automationId)
        {
            return new ConditionBase(element => element.AutomationId == automationId);
        }
    }
}
