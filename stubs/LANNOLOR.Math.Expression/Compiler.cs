// Stand-in for LANNOLOR.Math.Expression (see MathExpression.cs): the parser and type checker of a
// formula. Syntax errors end the compile; type errors are collected, and a part whose type is
// unknown (null) after an error raises no further errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LANNOLOR.Math.Expression
{
    /// <summary>
    /// Checks a formula's syntax and types without evaluating it. Tokenize splits the text into
    /// literal, variable, name and operator tokens and adds an end token. Binary then descends
    /// through BinaryLevels from "||" to the multiplicative operators, and Unary and Primary handle
    /// the prefix operators, literals, variables, calls and parentheses. A syntax error is thrown
    /// as SyntaxException, and Compile catches it, so the compile ends with one error. A type error
    /// is added to Errors and gives a null type, and Combine, Unary and Call pass that null up
    /// without adding another error. Error turns a character index into a 1-based line and column.
    /// </summary>
    internal class Compiler
    {
        private class Token
        {
            public string Kind; // literal, variable, name, operator or end
            public string Text;
            public int Index;
            public Type Type;   // of a literal
        }

        private class SyntaxException : Exception
        {
            public ExpressionError Error;
        }

        private static readonly string[][] BinaryLevels =
        {
            new[] { "||" }, new[] { "&&" }, new[] { "|" }, new[] { "^" }, new[] { "&" },
            new[] { "==", "!=", "<>" }, new[] { "<", "<=", ">", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" }
        };

        private static readonly string[] Operators =
        {
            "<=", ">=", "==", "!=", "<>", "&&", "||", "+", "-", "*", "/", "%", "<", ">", "!", "&", "^", "|", "(", ")", ","
        };

        private readonly string _text;
        private readonly IDictionary<string, Type> _variables;
        private readonly IEnumerable<IUserFunctionFactory> _userFunctionFactories;
        private readonly bool _alwaysUseDoubleOperators;
        private readonly List<Token> _tokens = new List<Token>();
        private int _next;

        public Compiler(string text, IDictionary<string, Type> variables, IEnumerable<IUserFunctionFactory> userFunctionFactories, bool alwaysUseDoubleOperators)
        {
            _text = text;
            _variables = variables;
            _userFunctionFactories = userFunctionFactories;
            _alwaysUseDoubleOperators = alwaysUseDoubleOperators;
        }

        public List<ExpressionError> Errors { get; } = new List<ExpressionError>();

        /// <summary>The type of the formula, or null after an error.</summary>
        public Type Compile()
        {
            try
            {
                Tokenize();
                if (_tokens.Count == 1)
                {
                    Errors.Add(new ExpressionError(null, "The formula is empty", -1, -1));
                    return null;
                }

                var type = Binary(0);
                if (Peek.Kind != "end")
                {
                    throw Syntax(Peek, "Unexpected [{0}]");
                }

                return type;
            }
            catch (SyntaxException e)
            {
                Errors.Add(e.Error);
                return null;
            }
        }

        /// <summary>An error about the text at index, with its 1-based line and column.</summary>
        public ExpressionError Error(int index, int length, string message)
        {
            var before = _text.Substring(0, index);
            return new ExpressionError(_text.Substring(index, length), message, before.Split('\n').Length, index - before.LastIndexOf('\n'));
        }

        private SyntaxException Syntax(Token token, string message)
        {
            return new SyntaxException { Error = Error(token.Index, token.Text.Length, string.Format(message, token.Text)) };
        }

        private void Tokenize()
        {
            int i = 0;
            while (i < _text.Length)
            {
                char c = _text[i];
                var token = new Token { Kind = "literal", Index = i };
                int end;

                if (char.IsWhiteSpace(c))
                {
                    ++i;
                    continue;
                }

                if (char.IsDigit(c) || (c == '.' && i + 1 < _text.Length && char.IsDigit(_text[i + 1])))
                {
                    end = i;
                    while (end < _text.Length && (char.IsDigit(_text[end]) || _text[end] == '.'))
                    {
                        ++end;
                    }

                    int value;
                    token.Type = int.TryParse(_text.Substring(i, end - i), NumberStyles.None, CultureInfo.InvariantCulture, out value) ? typeof(int) : typeof(double);
                    end -= 1;
                }
                else if (c == '\'' || c == '"' || c == '#' || c == '[')
                {
                    end = _text.IndexOf(c == '[' ? ']' : c, i + 1);
                    if (end < 0)
                    {
                        throw Syntax(new Token { Text = _text.Substring(i), Index = i }, c == '[' ? "Unclosed variable name {0}" : c == '#' ? "Unclosed date {0}" : "Unclosed string {0}");
                    }

                    DateTime date;
                    token.Type = c == '#' ? typeof(DateTime) : typeof(string);
                    if (c == '[')
                    {
                        token.Kind = "variable";
                    }
                    else if (c == '#' && !DateTime.TryParse(_text.Substring(i + 1, end - i - 1), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    {
                        throw Syntax(new Token { Text = _text.Substring(i, end - i + 1), Index = i }, "Bad date {0}");
                    }
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    end = i;
                    while (end + 1 < _text.Length && (char.IsLetterOrDigit(_text[end + 1]) || _text[end + 1] == '_'))
                    {
                        ++end;
                    }

                    var name = _text.Substring(i, end - i + 1);
                    token.Kind = name == "true" || name == "false" ? "literal" : "name";
                    token.Type = typeof(bool);
                }
                else
                {
                    var op = Operators.FirstOrDefault(o => string.CompareOrdinal(_text, i, o, 0, o.Length) == 0);
                    if (op == null)
                    {
                        throw Syntax(new Token { Text = c.ToString(), Index = i }, "Unexpected character {0}");
                    }

                    token.Kind = "operator";
                    end = i + op.Length - 1;
                }

                token.Text = _text.Substring(i, end - i + 1);
                _tokens.Add(token);
                i = end + 1;
            }

            _tokens.Add(new Token { Kind = "end", Text = string.Empty, Index = _text.Length });
        }

        private Token Peek
        {
            get { return _tokens[_next]; }
        }

        private Token Next()
        {
            if (Peek.Kind == "end")
            {
                // The error stands on the last token, the one that is left without what follows it.
                throw Syntax(_tokens[_next - 1], "Unexpected end of the formula after [{0}]");
            }

            return _tokens[_next++];
        }

        private bool IsOperator(params string[] texts)
        {
            return Peek.Kind == "operator" && texts.Contains(Peek.Text);
        }

        private void Expect(string text, Token opening)
        {
            if (!IsOperator(text))
            {
                throw Peek.Kind == "end" ? Syntax(opening, "Missing closing parenthesis for {0}") : Syntax(Peek, "Unexpected [{0}]");
            }

            Next();
        }

        /// <summary>The error about the tokens from index first up to index end, which is left out.</summary>
        private Type AddError(int first, int end, string message)
        {
            var last = _tokens[end - 1];
            Errors.Add(Error(_tokens[first].Index, last.Index + last.Text.Length - _tokens[first].Index, message));
            return null;
        }

        private Type Binary(int level)
        {
            if (level == BinaryLevels.Length)
            {
                return Unary();
            }

            var left = Binary(level + 1);
            while (IsOperator(BinaryLevels[level]))
            {
                int op = _next;
                Next();
                var right = Binary(level + 1);
                left = Combine(op, left, right);
            }

            return left;
        }

        private static bool IsNumber(Type type)
        {
            return type == typeof(int) || type == typeof(uint) || type == typeof(double);
        }

        private Type Combine(int op, Type left, Type right)
        {
            if (left == null || right == null)
            {
                return null;
            }

            bool numbers = IsNumber(left) && IsNumber(right);
            bool comparable = numbers || (left == right && (left == typeof(string) || left == typeof(DateTime)));
            switch (_tokens[op].Text)
            {
                case "+":
                case "-":
                case "*":
                case "/":
                case "%":
                    if (numbers)
                    {
                        return _alwaysUseDoubleOperators || left != right ? typeof(double) : left;
                    }

                    if (_tokens[op].Text == "+" && left == typeof(string) && right == typeof(string))
                    {
                        return typeof(string);
                    }

                    break;
                case "<":
                case "<=":
                case ">":
                case ">=":
                    if (comparable)
                    {
                        return typeof(bool);
                    }

                    break;
                case "==":
                case "!=":
                case "<>":
                    if (comparable || (left == typeof(bool) && right == typeof(bool)))
                    {
                        return typeof(bool);
                    }

                    break;
                case "&&":
                case "||":
                    if (left == typeof(bool) && right == typeof(bool))
                    {
                        return typeof(bool);
                    }

                    break;
                default: // & | ^
                    if (left == right && (left == typeof(bool) || left == typeof(int) || left == typeof(uint)))
                    {
                        return left;
                    }

                    break;
            }

            Errors.Add(Error(_tokens[op].Index, _tokens[op].Text.Length, string.Format("Operator {0} cannot be applied to {1} and {2}", _tokens[op].Text, left.Name, right.Name)));
            return null;
        }

        private Type Unary()
        {
            if (!IsOperator("-", "!"))
            {
                return Primary();
            }

            var op = Next();
            var type = Unary();
            if (type == null || (op.Text == "-" ? IsNumber(type) : type == typeof(bool)))
            {
                return type;
            }

            Errors.Add(Error(op.Index, op.Text.Length, string.Format("Operator {0} cannot be applied to {1}", op.Text, type.Name)));
            return null;
        }

        private Type Primary()
        {
            var token = Next();
            if (token.Kind == "literal")
            {
                return token.Type;
            }

            if (token.Kind == "variable")
            {
                Type type;
                return _variables.TryGetValue(token.Text.Substring(1, token.Text.Length - 2), out type)
                    ? type
                    : AddError(_next - 1, _next, string.Format("Unknown variable {0}", token.Text));
            }

            if (token.Kind == "name" && IsOperator("("))
            {
                return Call(_next - 1);
            }

            if (token.Text == "(")
            {
                var type = Binary(0);
                Expect(")", token);
                return type;
            }

            throw Syntax(token, "Unexpected [{0}]");
        }

        private Type Call(int nameIndex)
        {
            var name = _tokens[nameIndex].Text;
            var opening = Next();
            var arguments = new List<Type>();
            var argumentStarts = new List<int>();
            var argumentEnds = new List<int>();
            while (!IsOperator(")") && Peek.Kind != "end")
            {
                argumentStarts.Add(_next);
                arguments.Add(Binary(0));
                argumentEnds.Add(_next);
                if (!IsOperator(","))
                {
                    break;
                }

                Next();
            }

            Expect(")", opening);
            if (arguments.Contains(null))
            {
                return null;
            }

            var function = ExpressionFactory.BuildInFunctions.FirstOrDefault(f => f.Name == name);
            if (function == null)
            {
                return _userFunctionFactories.Select(f => f.GetReturnType(name, arguments.ToArray())).FirstOrDefault(t => t != null)
                    ?? AddError(nameIndex, _next, string.Format("Unknown function {0} for these arguments", name));
            }

            if (arguments.Count < function.RequiredArguments || arguments.Count > function.ArgumentTypes.Length)
            {
                return AddError(nameIndex, _next, string.Format("{0} takes the arguments ({1})", name, function.Arguments));
            }

            for (int i = 0; i < arguments.Count; ++i)
            {
                var expected = function.ArgumentTypes[i];
                if (arguments[i] != expected && !(expected == typeof(double) && IsNumber(arguments[i])))
                {
                    return AddError(argumentStarts[i], argumentEnds[i], string.Format("Argument {0} of {1} must be {2}, not {3}", i + 1, name, expected.Name, arguments[i].Name));
                }
            }

            return function.ResultType;
        }
    }
}
