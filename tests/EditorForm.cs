/*
 * Docks an ExpressionEditorControl in a shown Form and lets the tests reach its inner controls by
 * name, set its text and drive its pickers as a user would. Type, Pick and Dispose each end or
 * start with Pump, which runs Application.DoEvents twenty times with 5 ms sleeps between them.
 * That gives the editor's timer and queued window messages about 100 ms to run before a test
 * asserts. Call reaches non-public instance methods by reflection. The assembly attribute stops
 * the tests from running in parallel, since they show forms and use the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using LANNOLOR.Amelia.Tools.ExpressionEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOLOR.Amelia.Tools.ExpressionEditor.Tests
{
    /// <summary>The editor docked in a shown Form, as a calling program joins it, with a user's moves.</summary>
    internal sealed class EditorForm : IDisposable
    {
        public static readonly Dictionary<string, Type> Variables = new Dictionary<string, Type>
        {
            { "Price", typeof(double) }, { "Qty", typeof(int) }, { "Name", typeof(string) },
            { "Active", typeof(bool) }, { "Created", typeof(DateTime) }, { "Count", typeof(uint) }
        };

        /// <summary>
        /// Two domains that map names to numbers. "Total" is the target domain name that some tests
        /// pass to Initialize.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, int>> Domains = new Dictionary<string, Dictionary<string, int>>
        {
            { "Status", new Dictionary<string, int> { { "Open", 1 }, { "Closed", 2 } } },
            { "Total", new Dictionary<string, int> { { "Low", 10 }, { "High", 100 } } }
        };

        public readonly Form Form = new Form();
        public readonly ExpressionEditorControl Editor = new ExpressionEditorControl { Dock = DockStyle.Fill };

        public EditorForm()
        {
            Form.Controls.Add(Editor);
            Form.Show();
        }

        public RichEditControl Rich
        {
            get { return Find<RichEditControl>("richEditControlExpression"); }
        }

        public string[] Errors
        {
            get { return Items(Find<ListBox>("listBoxErrors")); }
        }

        public T Find<T>(string name) where T : Control
        {
            // Searches nested controls too. A name that no control has gives an empty array, so
            // indexing it throws. A control of another type makes the cast throw.
            return (T)Editor.Controls.Find(name, true)[0];
        }

        /// <summary>Lets the editor's timer tick and the window handle its messages.</summary>
        public static void Pump()
        {
            for (int i = 0; i < 20; ++i)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public void Type(string text)
        {
            // Replaces the whole text at once rather than typing keys, then pumps so that the
            // editor's validation can run.
            Rich.Text = text;
            Pump();
        }

        public static string[] Items(ListControl list)
        {
            // ComboBox and ListBox keep their items in different collections, so each is cast on
            // its own. Any other ListControl throws InvalidCastException. GetItemText gives the
            // text shown for each item.
            var items = list is ComboBox ? (IEnumerable<object>)((ComboBox)list).Items.Cast<object>() : ((ListBox)list).Items.Cast<object>();
            return items.Select(list.GetItemText).ToArray();
        }

        /// <summary>Picks the item that shows the text from the drop-down.</summary>
        public static void Pick(ComboBox box, string text)
        {
            // Setting SelectedIndex does not raise SelectionChangeCommitted, which comes only from
            // a user's choice, so its handler is called by reflection. A text that is not in the
            // list gives index -1.
            box.SelectedIndex = Array.IndexOf(Items(box), text);
            Call(box, typeof(ComboBox), "OnSelectionChangeCommitted", EventArgs.Empty);
            Pump();
        }

        public static object Call(object target, Type type, string method, params object[] arguments)
        {
            // GetMethod looks only on the given type, so a handler declared on a base class must
            // be reached through that base type.
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
        }

        public void Dispose()
        {
            // Pumps first so that pending ticks and messages run while the editor still exists.
            Pump();
            Form.Dispose();
        }
    }
}
