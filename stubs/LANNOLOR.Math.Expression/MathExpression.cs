// Stand-in for LANNOLOR.Math.Expression, the maker's formula compiler, which is not in this
// repository and which no registry serves. It parses and type-checks a formula (Compiler.cs);
// nothing here evaluates one. Only the members that the expression editor calls are here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNOLOR.Math.Expression
{
    public class ExpressionOptions
    {
        /// <summary>Every arithmetic result is double, whatever the types of the operands.</summary>
        public bool AlwaysUseDoubleOperators { get; set; }
    }

    /// <summary>A typed variable, written [Name] in a formula.</summary>
    public class Variable
    {
        public Variable(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public Type Type { get; }
    }

    /// <summary>Functions of a calling program, resolved when no built-in function has the name.</summary>
    public interface IUserFunctionFactory
    {
        /// <summary>The result type of the function called with these argument types, or null when this factory has no such function.</summary>
        Type GetReturnType(string name, Type[] argumentTypes);
    }

    public class FunctionInfo
    {
        /// <param name="arguments">Argument names separated by commas, optional ones in square brackets, e.g. "value[, digits]".</param>
        public FunctionInfo(string name, string category, string arguments, string description)
        {
            Name = name;
            Category = category;
            Arguments = arguments;
            Description = description;
        }

        internal FunctionInfo(string name, string category, string arguments, string description, Type resultType, params Type[] argumentTypes)
            : this(name, category, arguments, description)
        {
            ResultType = resultType;
            ArgumentTypes = argumentTypes;
        }

        public string Name { get; }
        public string Category { get; }
        public string Arguments { get; }
        public string Description { get; }
        internal Type ResultType { get; }
        internal Type[] ArgumentTypes { get; }

        /// <summary>The arguments before the first optional one.</summary>
        internal int RequiredArguments
        {
            get { return Arguments.Split('[')[0].Split(',').Count(a => a.Trim().Length > 0); }
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", Name, Arguments);
        }
    }

    public class ExpressionFactory
    {
        public static IList<FunctionInfo> BuildInFunctions { get; } = new List<FunctionInfo>
        {
            new FunctionInfo("Abs", "Math", "value", "Absolute value of a number.", typeof(double), typeof(double)),
            new FunctionInfo("Round", "Math", "value[, digits]", "Rounds a number to the given count of decimal digits, by default to a whole number.", typeof(double), typeof(double), typeof(int)),
            new FunctionInfo("Min", "Math", "a, b", "The smaller of two numbers.", typeof(double), typeof(double), typeof(double)),
            new FunctionInfo("Max", "Math", "a, b", "The larger of two numbers.", typeof(double), typeof(double), typeof(double)),
            new FunctionInfo("Sqrt", "Math", "value", "Square root of a number.", typeof(double), typeof(double)),
            new FunctionInfo("Len", "Text", "text", "Count of characters in a text.", typeof(int), typeof(string)),
            new FunctionInfo("Upper", "Text", "text", "The text in upper case.", typeof(string), typeof(string)),
            new FunctionInfo("Lower", "Text", "text", "The text in lower case.", typeof(string), typeof(string)),
            new FunctionInfo("Substring", "Text", "text, start[, length]", "Part of a text from a 0-based start, to its end or of the given length.", typeof(string), typeof(string), typeof(int), typeof(int)),
            new FunctionInfo("Now", "Date", "", "The current date and time.", typeof(DateTime)),
            new FunctionInfo("Year", "Date", "date", "Year of a date.", typeof(int), typeof(DateTime)),
            new FunctionInfo("Month", "Date", "date", "Month of a date, 1 to 12.", typeof(int), typeof(DateTime)),
            new FunctionInfo("Day", "Date", "date", "Day of the month of a date.", typeof(int), typeof(DateTime)),
            new FunctionInfo("AddDays", "Date", "date, days", "The date moved by a number of days.", typeof(DateTime), typeof(DateTime), typeof(double)),
        };

        public Variable CreateVariable<T>(string name)
        {
            return new Variable(name, typeof(T));
        }
    }

    public class ExpressionError
    {
        /// <param name="text">The text at fault, null where there is none.</param>
        /// <param name="line">1-based line of the text at fault, -1 for an error without a position.</param>
        /// <param name="column">1-based column of its first character, -1 for an error without a position.</param>
        public ExpressionError(string text, string message, int line, int column)
        {
            Message = message;
            StartLine = EndLine = line;
            StartChar = EndChar = column;
            if (line != -1 && !string.IsNullOrEmpty(text))
            {
                EndChar = column + text.Length - 1;
            }
        }

        public string Message { get; }
        public int StartLine { get; }
        public int StartChar { get; }
        public int EndLine { get; }
        /// <summary>Column of the last character of the text at fault.</summary>
        public int EndChar { get; }

        public override string ToString()
        {
            return StartLine == -1 ? Message : string.Format("({0},{1}): {2}", StartLine, StartChar, Message);
        }
    }

    public class MathExpression
    {
        private readonly Dictionary<string, Type> _variables = new Dictionary<string, Type>();
        private readonly List<IUserFunctionFactory> _userFunctionFactories = new List<IUserFunctionFactory>();

        public MathExpression(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
        public ExpressionOptions Options { get; } = new ExpressionOptions();

        /// <summary>The type of the formula after a good compile, else null.</summary>
        public Type ReturnType { get; private set; }

        /// <summary>Adds a variable; one of the same name is replaced.</summary>
        public void AddVariable(Variable variable)
        {
            _variables[variable.Name] = variable.Type;
        }

        public void AddUserFunctionFactory(IUserFunctionFactory factory)
        {
            _userFunctionFactories.Add(factory);
        }

        public IList<ExpressionError> Compile()
        {
            return Compile(null);
        }

        /// <summary>Checks the formula; the list is empty when it is good.</summary>
        public IList<ExpressionError> Compile(Type expectedType)
        {
            var compiler = new Compiler(Expression ?? string.Empty, _variables, _userFunctionFactories, Options.AlwaysUseDoubleOperators);
            var type = compiler.Compile();
            ReturnType = compiler.Errors.Count == 0 ? type : null;

            // An int is accepted where a double is expected.
            if (ReturnType != null && expectedType != null && ReturnType != expectedType &&
                !(expectedType == typeof(double) && ReturnType == typeof(int)))
            {
                compiler.Errors.Add(compiler.Error(0, Expression.Length, string.Format("The result is {0} where {1} is expected", ReturnType.Name, expectedType.Name)));
            }

            return compiler.Errors;
        }
    }
}
