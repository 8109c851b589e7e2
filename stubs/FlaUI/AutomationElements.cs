// Stand-in for FlaUI.Core's automation elements and the Windows UI Automation tree behind them,
// with only the members that RestoreUI calls. On Windows the real FlaUI.Core package takes its place.
using System;
using System.Linq;
using FlaUI.Core.Conditions;

namespace FlaUI.Core.AutomationElements
{
    /// <summary>
    ///     An element of a window, in memory; its views (AsButton, AsDataGridView, ...) share it.
    /// </summary>
    public class AutomationElement
    {
        private readonly Node _node;

        public AutomationElement(string name, string automationId = null, string value = null, bool isEnabled = true, params AutomationElement[] children)
        {
            _node = new Node { Name = name, AutomationId = automationId, Value = value, IsEnabled = isEnabled, Children = children };
        }

        protected AutomationElement(AutomationElement element)
        {
            _node = element._node;
        }

        public string Name => _node.Name;

        public string AutomationId => _node.AutomationId;

        public bool IsEnabled => _node.IsEnabled;

        /// <summary>
        ///     How often the element was clicked or invoked; nothing else reacts to a press.
        /// </summary>
        public int Presses => _node.Presses;

        public string Value => _node.Value;

        /// <summary>
        ///     The first descendant, in tree order, that passes the condition, or null.
        /// </summary>
        public AutomationElement FindFirstDescendant(Func<ConditionFactory, ConditionBase> conditionFunc)
        {
            var condition = conditionFunc(new ConditionFactory());
            foreach (var child in _node.Children)
            {
                var found = condition.Matches(child) ? child : child.FindFirstDescendant(conditionFunc);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public Button AsButton()
        {
            return new Button(this);
        }

        public DataGridView AsDataGridView()
        {
            return new DataGridView(this);
        }

        public void Click()
        {
            // Only counts the press, unlike FlaUI, which moves the mouse and clicks the element on
            // screen.
            _node.Presses++;
        }

        /// <summary>
        /// Does nothing here, unlike FlaUI, which gives the element keyboard focus.
        /// </summary>
        public void Focus()
        {
        }

        protected T[] ChildrenAs<T>(Func<AutomationElement, T> view)
        {
            return _node.Children.Select(view).ToArray();
        }

        private class Node
        {
            public string Name;
            public string AutomationId;
            public string Value;
            public bool IsEnabled;
            public AutomationElement[] Children;
            public int Presses;
        }
    }

    public class Window : AutomationElement
    {
        public Window(AutomationElement element) : base(element)
        {
        }

        public string Title => Name;
    }

    public class Button : AutomationElement
    {
        public Button(AutomationElement element) : base(element)
        {
        }

        public void Invoke()
        {
            Click();
        }
    }

    public class DataGridView : AutomationElement
    {
        public DataGridView(AutomationElement element) : base(element)
        {
        }

        public DataGridViewRow[] Rows => ChildrenAs(row => new DataGridViewRow(row));
    }

    public class DataGridViewRow : AutomationElement
    {
        public DataGridViewRow(AutomationElement element) : base(element)
        {
        }

        public DataGridViewCell[] Cells => ChildrenAs(cell => new DataGridViewCell(cell));
    }

    public class DataGridViewCell : AutomationElement
    {
        public DataGridViewCell(AutomationElement element) : base(element)
        {
        }
    }
}
