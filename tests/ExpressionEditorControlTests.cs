/*
 * Exercises the expression editor through a shown form. The tests cover how Initialize fills the
 * labels and pickers, how edits are validated and typed, and the error text for each kind of
 * fault. They also cover the strict result-type check, highlighting, inserting text from the
 * pickers and the domain tree, history kept across editor instances and in files, injected user
 * functions, pasting and the hover help. Each test builds its own EditorForm and disposes it. The
 * history tests use unique formulas because history outlives one editor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using LANNOLOR.Math.Expression;
using Xunit;

namespace LANNOLOR.Amelia.Tools.ExpressionEditor.Tests
{
    public class ExpressionEditorControlTests
    {
        private class DiscountFactory : IUserFunctionFactory
        {
            public Type GetReturnType(string name, Type[] argumentTypes)
            {
                // Answers only for the name Discount, and only when every argument type is double;
                // otherwise it returns null. With no arguments, All is true, so Discount() would
                // type as double.
                return name == "Discount" && argumentTypes.All(t => t == typeof(double)) ? typeof(double) : null;
            }
        }

        [Fact]
        public void InitializeWithTypesFillsTheEditorLabelsAndPickersAndHidesTheDomainPickerWithoutDomains()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("[Price] * 2", EditorForm.Variables, typeof(double), false);

                Assert.Equal("[Price] * 2", form.Editor.Expression);
                Assert.Equal("Variables:", form.Find<Label>("labelVariables").Text);
                Assert.Equal("History", form.Find<GroupBox>("groupBoxHistory").Text);
                // The variables are listed in name order, not in the order of the dictionary.
                Assert.Equal(new[] { "Active", "Count", "Created", "Name", "Price", "Qty" }, EditorForm.Items(form.Find<LookUpEdit>("lookUpEditVariables")));
                Assert.Contains("Round(value[, digits])", EditorForm.Items(form.Find<LookUpEdit>("lookUpEditFunction")));
                Assert.Contains("==", EditorForm.Items(form.Find<ComboBoxEdit>("comboBoxEditOperators")));
                Assert.False(form.Find<TreeListLookUpEdit>("treeListLookUpEditDomains").Visible);
                Assert.False(form.Find<Label>("labelDomains").Visible);
            }
        }

        [Fact]
        public void InitializeWithDbTypesShowsTheExpectedTypeAndTheDomains()
        {
            using (var form = new EditorForm())
            {
                // The DbType overload. Int64 is accepted where Single is expected, and the label
                // shows the expected type as Double.
                form.Editor.Initialize("[Qty]", new Dictionary<string, DbType> { { "Qty", DbType.Int64 } }, DbType.Single, true, "Total", EditorForm.Domains);
                EditorForm.Pump();

                Assert.Equal("Total = :Double", form.Find<Label>("labelExpressionType").Text);
                Assert.True(form.Editor.ValidExpression);
                Assert.True(form.Find<TreeListLookUpEdit>("treeListLookUpEditDomains").Visible);
                var domains = form.Find<TreeListLookUpEdit>("treeListLookUpEditDomains").Properties.TreeList.Nodes;
                Assert.Equal(new[] { "Status", "Total" }, domains.Cast<TreeNode>().Select(n => n.Text));
                // Reads columns 0 to 2 of the second node under Status and keeps the first two:
                // its name and its number.
                Assert.Equal(new object[] { "Closed", 2 }, new[] { 0, 1, 2 }.Select(((TreeListNode)domains[0].Nodes[1]).GetValue).Take(2));
            }
        }

        [Fact]
        public void AnEditIsValidatedWithItsTypeAndErrors()
        {
            using (var form = new EditorForm())
            {
                int changes = 0;
                form.Editor.ValidExpressionChanged += (sender, e) => ++changes;
                form.Editor.Initialize("[Price]", EditorForm.Variables, typeof(double), false, "Total");

                // Int32 / Int32 stays Int32, because Combine keeps the left type when both
                // operands share it. With false as the fourth argument, that type does not have to
                // be the expected Double.
                form.Type("[Qty] / 2");
                Assert.True(form.Editor.ValidExpression);
                Assert.Equal(typeof(int), form.Editor.CurrentExpressionType);
                Assert.Equal("Total: Int32", form.Find<Label>("labelExpressionType").Text);
                Assert.Empty(form.Errors);
                Assert.True(changes > 0);

                // The unknown variable is the first token, which starts at index 0, so the error
                // is at (1,1). The type becomes typeof(Exception) and the label keeps only the
                // domain name.
                form.Type("[Nope] + 1");
                Assert.False(form.Editor.ValidExpression);
                Assert.Equal(typeof(Exception), form.Editor.CurrentExpressionType);
                Assert.Equal(new[] { "(1,1): Unknown variable [Nope]" }, form.Errors);
                Assert.Equal("Total: ", form.Find<Label>("labelExpressionType").Text);
            }
        }

        /// <summary>
        /// Rows 2, 3 and 6 check precedence. In row 2, * and % bind left to right and unary minus
        /// keeps Int32. In row 3, &amp;&amp; groups before ||. In row 6, &lt; binds tighter than
        /// ==, so DateTime &lt; DateTime and ([Qty] &amp; 1) &lt;&gt; 0 are both Boolean before ==
        /// joins them. In row 5, AddDays takes Int32 [Qty] where it expects a double.
        /// </summary>
        [Theory]
        [InlineData("[Price] * 2", typeof(double))]
        [InlineData("[Qty] * 2 % 3 - -1", typeof(int))]
        [InlineData("Round([Price], 2) > 10 && [Name] == 'x' || ![Active]", typeof(bool))]
        [InlineData("[Name] + Upper(\"x\")", typeof(string))]
        [InlineData("AddDays([Created], [Qty])", typeof(DateTime))]
        [InlineData("[Created] < #2024-01-31# == (([Qty] & 1) <> 0)", typeof(bool))]
        public void FormulasGetTheTypeOfTheirOperatorsAndFunctions(string formula, Type type)
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize(formula, EditorForm.Variables, typeof(double), false);
                EditorForm.Pump();

                Assert.Empty(form.Errors);
                Assert.Equal(type, form.Editor.CurrentExpressionType);
            }
        }

        /// <summary>
        /// Each column is the 1-based index of the token at fault. Len(1) blames the argument at
        /// index 4, so the column is 5. [Price] + runs out after the + at index 8, so the column is
        /// 9. Abs(1 reaches the end and blames the "(" at index 3. In -'a' + 1, the minus fails
        /// first, and + then gets a null operand, so no second error is listed. A blank formula has
        /// only the end token and gives an error without a position.
        /// </summary>
        [Theory]
        [InlineData("[Nope] + 1", "(1,1): Unknown variable [Nope]")]
        [InlineData("Len(1)", "(1,5): Argument 1 of Len must be String, not Int32")]
        [InlineData("Round()", "(1,1): Round takes the arguments (value[, digits])")]
        [InlineData("Foo(1)", "(1,1): Unknown function Foo for these arguments")]
        [InlineData("[Active] + 1", "(1,10): Operator + cannot be applied to Boolean and Int32")]
        [InlineData("-'a' + 1", "(1,1): Operator - cannot be applied to String")]
        [InlineData("[Price] +", "(1,9): Unexpected end of the formula after [+]")]
        [InlineData("Abs(1", "(1,4): Missing closing parenthesis for (")]
        [InlineData("1 2", "(1,3): Unexpected [2]")]
        [InlineData("'abc", "(1,1): Unclosed string 'abc")]
        [InlineData("#2024-13-45#", "(1,1): Bad date #2024-13-45#")]
        [InlineData("1 $ 2", "(1,3): Unexpected character $")]
        [InlineData(" ", "The formula is empty")]
        public void EachFaultIsListedOnce(string formula, string error)
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize(formula, EditorForm.Variables, typeof(double), false);
                EditorForm.Pump();

                Assert.Equal(new[] { error }, form.Errors);
                Assert.False(form.Editor.ValidExpression);
            }
        }

        [Fact]
        public void StrictTypingRefusesAnotherTypeButTakesAnIntForADouble()
        {
            using (var form = new EditorForm())
            {
                // Without the fourth argument, the result type is checked. A Boolean fails over
                // the whole text from index 0, so the error is at (1,1).
                form.Editor.Initialize("[Active]", EditorForm.Variables, typeof(double));
                EditorForm.Pump();
                Assert.False(form.Editor.ValidExpression);
                Assert.Equal(new[] { "(1,1): The result is Boolean where Double is expected" }, form.Errors);
                Assert.Equal("Condition :Double", form.Find<Label>("labelExpressionType").Text);

                // Int32 passes where Double is expected.
                form.Type("[Qty]");
                Assert.True(form.Editor.ValidExpression);
                Assert.Null(form.Editor.CurrentExpressionType);
            }
        }

        [Fact]
        public void AnUnsupportedResultTypeIsListedWithoutAPosition()
        {
            using (var form = new EditorForm())
            {
                // UInt32 + UInt32 compiles to UInt32 without a compiler error, and the editor
                // reports that type without a position.
                form.Editor.Initialize("[Count] + [Count]", EditorForm.Variables, typeof(double), false);
                EditorForm.Pump();

                Assert.False(form.Editor.ValidExpression);
                Assert.Equal(new[] { "Unsupported data type: System.UInt32" }, form.Errors);
            }
        }

        [Fact]
        public void HighlightingColoursLiteralsAndNamesAndOnlyTheErrorOnceThereIsOne()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("'a' + 'b' + Upper([Name])", EditorForm.Variables, typeof(string), false);
                EditorForm.Pump();
                // Selecting one character and reading SelectionColor gives the colour at that
                // index.
                Func<int, Color> colourAt = i =>
                {
                    form.Rich.Select(i, 1);
                    return form.Rich.SelectionColor;
                };

                // Index 7 is the b in 'b', 1 is the a in 'a', 12 is the U of Upper, 19 is inside
                // [Name], and 4 is the + that stays black.
                Assert.Equal(Color.Red.ToArgb(), colourAt(7).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), colourAt(1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), colourAt(12).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), colourAt(19).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), colourAt(4).ToArgb());

                // This text ends in a syntax error, so the variable at index 1 loses its colour.
                form.Type("[Name] +");
                Assert.Equal(Color.Black.ToArgb(), colourAt(1).ToArgb());
            }
        }

        [Fact]
        public void PickersInsertAVariableAnOperatorAndAFunctionTemplateAtTheCaret()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("1 +", EditorForm.Variables, typeof(double), false);
                // Puts the caret at the end of "1 +".
                form.Rich.Select(3, 0);

                EditorForm.Pick(form.Find<LookUpEdit>("lookUpEditVariables"), "Price");
                // The variable goes in as " [Price] ", and the caret moves past it to index 12,
                // the end.
                Assert.Equal("1 + [Price] ", form.Editor.Expression);
                Assert.Equal(12, form.Rich.SelectionStart);

                EditorForm.Pick(form.Find<ComboBoxEdit>("comboBoxEditOperators"), "*");
                EditorForm.Pick(form.Find<LookUpEdit>("lookUpEditFunction"), "Abs(value)");
                // After " * " and " Abs () ", index 21 lies between the parentheses of Abs.
                Assert.Equal("1 + [Price]  *  Abs () ", form.Editor.Expression);
                Assert.Equal(21, form.Rich.SelectionStart);

                EditorForm.Pick(form.Find<LookUpEdit>("lookUpEditFunction"), "Round(value[, digits])");
                // The template keeps the optional-argument brackets and comma but drops the
                // argument names. Caret 28 lies just after "Round (".
                Assert.Equal("1 + [Price]  *  Abs (Round ( [, ])) ", form.Editor.Expression);
                Assert.Equal(28, form.Rich.SelectionStart);
            }
        }

        [Fact]
        public void TheDomainPickerInsertsAQuotedNameOrTheTargetDomainsNumber()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize(string.Empty, EditorForm.Variables, typeof(double), false, "Total", EditorForm.Domains);
                var picker = form.Find<TreeListLookUpEdit>("treeListLookUpEditDomains");
                Action<TreeNode> pick = node =>
                {
                    // A left click on a tree node is simulated by calling the TreeView handler by
                    // reflection.
                    EditorForm.Call(picker.Properties.TreeList, typeof(TreeView), "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
                    EditorForm.Pump();
                };
                var domains = picker.Properties.TreeList.Nodes;

                // A value of a domain that is not the target goes in as its quoted name.
                pick(domains[0].Nodes[0]);
                Assert.Equal("'Open'", form.Editor.Expression);
                // Clicking the Total domain node itself inserts nothing. Picking High under it
                // inserts its number, 100, and the picker shows "High = 100".
                pick(domains[1]);
                pick(domains[1].Nodes[1]);
                Assert.Equal("'Open'100", form.Editor.Expression);
                Assert.Equal("High = 100", picker.Text);
            }
        }

        [Fact]
        public void HistoryRemembersFormulasAndPuttingOneInTheEditor()
        {
            // Hash codes of new Guids make the formulas unlikely to match history left by earlier
            // runs.
            var first = "[Qty] + " + Guid.NewGuid().GetHashCode();
            var second = "[Qty] - " + Guid.NewGuid().GetHashCode();
            using (var form = new EditorForm())
            {
                form.Editor.Initialize(first, EditorForm.Variables, typeof(double), false);
                form.Type(second);
                form.Editor.UpdateHistory();
                Assert.Contains(second, EditorForm.Items(form.Find<ComboBox>("comboBoxHistory")));
            }

            // A new editor that has not been initialized still lists the formula that the first
            // form was given.
            using (var form = new EditorForm())
            {
                var history = form.Find<ComboBox>("comboBoxHistory");
                Assert.Contains(first, EditorForm.Items(history));
                EditorForm.Pick(history, first);
                Assert.Equal(first, form.Editor.Expression);
            }
        }

        /// <summary>Answers the next file dialog with the path, as a user types it and presses the dialog's button.</summary>
        private static void AnswerFileDialog(string path)
        {
            // A WinForms Timer ticks on the UI thread, so it runs inside the modal loop of the
            // dialog that the button opens. Disposing it on the first modal form found makes it
            // answer only once.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    var controls = dialog.Controls.Cast<Control>().ToList();
                    // Takes the first ComboBox of exactly that type whose text is empty, and
                    // matches the dialog's button by its English text.
                    controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text.Length == 0).Text = path;
                    controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                }
            };
            timer.Start();
        }

        [Fact]
        public void HistoryIsSavedToAFileAndOpenedFromOne()
        {
            var saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The opened file must exist before the dialog answers, which is why GetTempFileName
            // is used; the saved path starts out unused.
            var opened = Path.GetTempFileName();
            var formula = "[Price] * " + Guid.NewGuid().GetHashCode();
            File.WriteAllLines(opened, new[] { "[Qty] % 7", "[Name]" });
            using (var form = new EditorForm())
            {
                form.Editor.Initialize(formula, EditorForm.Variables, typeof(double), false);

                AnswerFileDialog(saved);
                form.Find<Button>("buttonSaveHistory").PerformClick();
                Assert.Contains(formula, File.ReadAllLines(saved));

                AnswerFileDialog(opened);
                form.Find<Button>("buttonOpenHistory").PerformClick();
                Assert.Contains("[Qty] % 7", EditorForm.Items(form.Find<ComboBox>("comboBoxHistory")));
            }

            File.Delete(saved);
            File.Delete(opened);
        }

        [Fact]
        public void InjectedUserFunctionsAreListedHighlightedAndAccepted()
        {
            using (var form = new EditorForm())
            {
                // The FunctionInfo has no types of its own, so the factory alone types the call.
                // The picker shows the info's ToString form.
                form.Editor.InjectFactory(new DiscountFactory(), new List<FunctionInfo> { new FunctionInfo("Discount", "Sales", "price, rate", "The price less the rate.") });
                form.Editor.Initialize("Discount([Price], 0.1)", EditorForm.Variables, typeof(double), false);
                EditorForm.Pump();

                Assert.True(form.Editor.ValidExpression);
                Assert.Equal(typeof(double), form.Editor.CurrentExpressionType);
                Assert.Contains("Discount(price, rate)", EditorForm.Items(form.Find<LookUpEdit>("lookUpEditFunction")));
                form.Rich.Select(0, 1);
                Assert.Equal(Color.Blue.ToArgb(), form.Rich.SelectionColor.ToArgb());

                // A string argument makes the factory return null, and the error spans the call
                // from its name, so it is at (1,1).
                form.Type("Discount([Name], 0.1)");
                Assert.Equal(new[] { "(1,1): Unknown function Discount for these arguments" }, form.Errors);
            }
        }

        [Fact]
        public void CtrlVPastesMultiLineTextAsOneLine()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("[Qty]", EditorForm.Variables, typeof(double), false);
                // Each of \r, \n and \t becomes one space, which gives "[Price]  * 2". Selecting
                // all makes the paste replace "[Qty]".
                Clipboard.SetText("[Price]\r\n*\t2");
                form.Rich.SelectAll();

                var message = new Message();
                EditorForm.Call(form.Rich, form.Rich.GetType(), "ProcessCmdKey", message, Keys.Control | Keys.V);
                EditorForm.Pump();

                Assert.Equal("[Price]  * 2", form.Editor.Expression);
                Assert.True(form.Editor.ValidExpression);
            }
        }

        [Fact]
        public void HoveringOverAFunctionShowsItsHelp()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("1 + Round([Price])", EditorForm.Variables, typeof(double), false);
                EditorForm.Pump();
                Func<Point, bool> hintShown = point =>
                {
                    EditorForm.Call(form.Rich, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0));
                    EditorForm.Pump();
                    return Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Controls.Count == 1 && f.Controls[0].Text.Contains("Rounds a number"));
                };

                // Index 6 is the u inside Round. The 2-pixel offset puts the point on that glyph
                // rather than its edge.
                Assert.True(hintShown(form.Rich.GetPositionFromCharIndex(6) + new Size(2, 2)));
                // Near the bottom-right corner there is no text, so no help shows.
                Assert.False(hintShown(new Point(form.Rich.Width - 5, form.Rich.Height - 5)));
            }
        }

        [Fact]
        public void MovingTheCaretShowsItsPosition()
        {
            using (var form = new EditorForm())
            {
                form.Editor.Initialize("[Price] * 2", EditorForm.Variables, typeof(double), false);
                form.Rich.Select(3, 0);
                EditorForm.Pump();

                // Caret index 3 is shown 1-based, as 4.
                Assert.Equal("Position: 4", form.Find<Label>("labelPosition").Text);
            }
        }
    }
}
