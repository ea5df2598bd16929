// Example host of the expression editor: it joins the control as a calling program does.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANNOLOR.Amelia.Tools.ExpressionEditor;
using LANNOLOR.Math.Expression;

namespace ExpressionEditorExample
{
    /// <summary>The host's own function: Discount(price, rate), the price less the rate.</summary>
    internal class DiscountFunctionFactory : IUserFunctionFactory
    {
        /// <summary>
        /// Gives double only for the name Discount with exactly two arguments, each of them double
        /// or int; any other name, count or type gives null. Example: (Discount, [double, int])
        /// gives double, while (Discount, [string, double]) gives null.
        /// </summary>
        public Type GetReturnType(string name, Type[] argumentTypes)
        {
            var numbers = new[] { typeof(double), typeof(int) };
            return name == "Discount" && argumentTypes.Length == 2 && argumentTypes.All(numbers.Contains) ? typeof(double) : null;
        }
    }

    internal static class Program
    {
        /// <summary>With a DbType's name as argument, the formula must be of that type.</summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var editor = new ExpressionEditorControl { Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            var form = new Form { Text = "Expression editor", ClientSize = new Size(720, 400) };
            // The filled editor goes in before the bottom-docked button, so WinForms lays out the
            // button first and the editor fills only the space left above it.
            form.Controls.Add(editor);
            form.Controls.Add(ok);

            // Prints the validity and the type the editor reports, each time the event is raised.
            editor.ValidExpressionChanged += (sender, e) => Console.WriteLine("{0} {1}", editor.ValidExpression ? "valid" : "invalid", editor.CurrentExpressionType);
            ok.Click += (sender, e) =>
            {
                editor.UpdateHistory();
                Console.WriteLine("OK: " + editor.Expression);
            };

            // The listed name, Discount, is the one name the factory above answers with a type.
            editor.InjectFactory(new DiscountFunctionFactory(), new List<FunctionInfo>
            {
                new FunctionInfo("Discount", "Sales", "price, rate", "The price less the rate: Discount(100, 0.1) is 90.")
            });

            var variables = new Dictionary<string, DbType>
            {
                { "Price", DbType.Double }, { "Qty", DbType.Int32 }, { "Name", DbType.String }, { "Active", DbType.Boolean }, { "Created", DbType.DateTime }
            };
            var domains = new Dictionary<string, Dictionary<string, int>>
            {
                { "Status", new Dictionary<string, int> { { "Open", 1 }, { "Closed", 2 } } },
                { "Total", new Dictionary<string, int> { { "Low", 10 }, { "High", 100 } } }
            };
            // Uses Price and Qty from the variables below and the host's own Discount function.
            const string expression = "Discount([Price], 0.1) * [Qty]";
            if (args.Length == 0)
            {
                editor.Initialize(expression, variables, DbType.Double, false, "Total", domains);
            }
            else
            {
                // Enum.Parse is case-sensitive here and throws ArgumentException, before the form
                // shows, for text that is neither a DbType name nor a number; String, for example,
                // gives DbType.String.
                editor.Initialize(expression, variables, (DbType)Enum.Parse(typeof(DbType), args[0]), true, "Total", domains);
            }

            Application.Run(form);
        }
    }
}
