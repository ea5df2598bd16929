/*
 * A user control for writing expressions over a set of typed variables: the text is typed in or
 * built from pick lists, checked by a MathExpression and coloured by a custom highlighter.
 * Initialize (or its DbType overload) loads the text, variables, expected type and optional
 * domains, and InjectFactory adds more functions; whichever of the two runs last rebuilds the
 * highlighter from the current variable and function lists. A text change only arms a short timer,
 * and its tick compiles the expression, fills the error list, sets ValidExpression and passes
 * error ranges to the highlighter before running it again. The history list is static, so every
 * instance shares it, and it can be saved to or read from a text file with one expression per
 * line. Pasting goes through a replaced command factory that turns line breaks and tabs into
 * spaces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Commands.Internal;
using DevExpress.XtraRichEdit.Services;
using LANNOLOR.Math.Expression;

namespace LANNOLOR.Amelia.Tools.ExpressionEditor
{
    /// <summary>
    /// User control for developing expressions.
    /// </summary>
    public partial class ExpressionEditorControl : UserControl
    {
        #region Nested Types

        /// <summary>
        /// Custom <see cref="IRichEditCommandFactoryService"/>.
        /// </summary>
        public class CustomRichEditCommandFactoryService : IRichEditCommandFactoryService
        {
            #region Fields

            /// <summary>
            /// The control's own command factory; every command except paste selection is still
            /// created by it.
            /// </summary>
            private readonly IRichEditCommandFactoryService _service;
            private readonly RichEditControl _control;

            #endregion

            #region Constructors

            /// <summary>
            /// Constructor 1.
            /// </summary>
            public CustomRichEditCommandFactoryService(RichEditControl control, IRichEditCommandFactoryService service)
            {
                Guard.ArgumentNotNull(control, "control");
                Guard.ArgumentNotNull(service, "service");

                _control = control;
                _service = service;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Creates command.
            /// </summary>
            public RichEditCommand CreateCommand(RichEditCommandId id)
            {
                // Only paste selection is swapped out; every other command id goes to the wrapped
                // factory unchanged, so the editor keeps its normal behaviour.
                if (id == RichEditCommandId.PasteSelection)
                {
                    return new CustomPasteSelectionCommand(_control);
                }

                return _service.CreateCommand(id);
            }

            #endregion
        }

        /// <summary>
        /// Custom paste selection command.
        /// </summary>
        private class CustomPasteSelectionCommand : PasteSelectionCommand
        {
            #region Fields

            /// <summary>
            /// Clipboard text captured by CreateInsertObjectCommand; while it is null, Execute does
            /// nothing.
            /// </summary>
            private object _data;

            #endregion

            #region Constructors

            /// <summary>
            /// Constructor 1.
            /// </summary>
            public CustomPasteSelectionCommand(RichEditControl control)
                : base(control)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Execute command.
            /// </summary>
            public override void Execute()
            {
                // Pastes nothing unless CreateInsertObjectCommand has run first and found text;
                // base Execute is not called, and the paste is made as plain text only.
                if (_data != null)
                {
                    Control.Document.Paste(DocumentFormat.PlainText);
                }
            }

            /// <summary>
            /// Create insert object command.
            /// </summary>
            protected override RichEditCommand CreateInsertObjectCommand()
            {
                // The base command is returned unchanged; its paste source is only read so that
                // the clipboard can be rewritten before the paste.
                var command = (PasteSelectionCoreCommand)base.CreateInsertObjectCommand();
                var pasteSource = command.PasteSource as ClipboardPasteSource;
                if (pasteSource != null)
                {
                    _data = pasteSource.GetData(DataFormats.Text);

                    if (_data != null)
                    {
                        // Puts the text back on the clipboard with each carriage return, line feed
                        // and tab turned into one space, so a paste cannot split the one-line
                        // expression; for example "a\r\nb" becomes "a  b", with two spaces.
                        Clipboard.SetDataObject(_data.ToString().
                                                Replace('\r', ' ').
                                                Replace('\n', ' ').
                                                Replace('\t', ' '));
                    }
                }

                return command;
            }

            #endregion
        }

        /// <summary>
        /// Colours the expression: while error ranges are set it only underlines them, otherwise it
        /// marks delimited text, function names, variable names and numbers, then fills every gap
        /// with plain black text.
        /// </summary>
        public class CustomSyntaxHighlightService : ISyntaxHighlightService
        {
            #region Fields

            /// <summary>
            /// Document the tokens are searched in and applied to.
            /// </summary>
            private readonly Document _document;
            /// <summary>
            /// Plain style used for every gap between the found tokens.
            /// </summary>
            private SyntaxHighlightProperties _defaultSettings = new SyntaxHighlightProperties
            {
                ForeColor = Color.Black,
                Underline = UnderlineType.None
            };

            /// <summary>
            /// Used for function names and for the words passed as keywords, which the control
            /// fills with variable names.
            /// </summary>
            private SyntaxHighlightProperties _keywordSettings = new SyntaxHighlightProperties
            {
                ForeColor = Color.Blue,
                Underline = UnderlineType.None
            };

            /// <summary>
            /// Used for text between paired delimiters and for numeric literals.
            /// </summary>
            private SyntaxHighlightProperties _parameterSettings = new SyntaxHighlightProperties
            {
                ForeColor = Color.Red,
                Underline = UnderlineType.None
            };

            /// <summary>
            /// Sets no fore colour, only a red dashed underline.
            /// </summary>
            private SyntaxHighlightProperties _errorSettings = new SyntaxHighlightProperties
            {
                UnderlineColor = Color.Red,
                Underline = UnderlineType.WordsWithDashes
            };

            /// <summary>
            /// Whole-word, case-sensitive words coloured with _keywordSettings; stays an empty list
            /// when the constructor gets null.
            /// </summary>
            private List<string> _keywords = new List<string>();
            private List<string> _functions = new List<string>();

            /// <summary>
            /// Set by the control after each validation; while any of these has a length, no other
            /// highlighting is done.
            /// </summary>
            private List<DocumentRange> _errorRanges = new List<DocumentRange>();

            /// <summary>
            /// Static, since the comparer holds no state.
            /// </summary>
            private static SyntaxHighlightTokenComparer _syntaxHighlightTokenComparer = new SyntaxHighlightTokenComparer();

            #endregion

            #region Constructors

            /// <summary>
            /// Null lists keep the empty defaults, so the control can install this service before
            /// any variables or functions are known.
            /// </summary>
            public CustomSyntaxHighlightService(Document document, List<string> keywords, List<string> functions)
            {
                _document = document;

                if (keywords != null)
                {
                    _keywords = keywords;
                }

                if (functions != null)
                {
                    _functions = functions;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Called before each validation adds its errors, so old underlines do not pile up.
            /// </summary>
            public void ClearErrors()
            {
                _errorRanges.Clear();
            }

            public void AddError(DocumentRange range)
            {
                _errorRanges.Add(range);
            }

            /// <summary>
            /// The entry the control calls after changing the error list or replacing this service,
            /// so the text is recoloured at once.
            /// </summary>
            public void ForceExecute()
            {
                Execute();
            }

            public void Execute()
            {
                // Any exception while finding or applying tokens is caught and dropped, so that
                // highlighting pass is simply skipped.
                try
                {
                    _document.ApplySyntaxHighlight(ParseTokens());
                }
                catch
                {
                    // ignored
                }
            }

            /// <summary>
            /// Builds the tokens in order of priority: a range is added only when it is not already
            /// covered by an earlier token, so errors come first, then delimited text, then
            /// functions, variable names and numbers.
            /// </summary>
            private List<SyntaxHighlightToken> ParseTokens()
            {
                var tokens = new List<SyntaxHighlightToken>();

                for (int i = 0; i < _errorRanges.Count; ++i)
                {
                    if (_errorRanges[i].Length > 0 && !IsRangeInTokens(_errorRanges[i], tokens))
                    {
                        tokens.Add(new SyntaxHighlightToken(_errorRanges[i].Start.ToInt(), _errorRanges[i].Length, _errorSettings));
                    }
                }

                // Error underlines replace all other colouring: the other passes run only when no
                // error token was added.
                if (tokens.IsEmpty())
                {
                    DocumentRange[] ranges;

                    // Occurrences are paired in order (first with second, third with fourth) and
                    // an odd last one is left out; each pair gives one token from the first
                    // delimiter through the second. For example "#ab#" with marks at 0 and 3 gives
                    // start 0 and length 3 - 0 + 1 = 4.
                    ranges = _document.FindAll("#", SearchOptions.None);
                    for (int i = 0; i < ranges.Length / 2; ++i)
                    {
                        if (ranges[i * 2].Length > 0 && !IsRangeInTokens(ranges[i * 2], tokens))
                        {
                            if (ranges[i * 2 + 1].Length > 0 && !IsRangeInTokens(ranges[i * 2 + 1], tokens))
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[i * 2].Start.ToInt(), ranges[i * 2 + 1].Start.ToInt() - ranges[i * 2].Start.ToInt() + 1, _parameterSettings));
                            }
                        }
                    }

                    // Same pairing for single quotes; a quote lying inside an earlier token counts
                    // as covered and is skipped.
                    ranges = _document.FindAll("'", SearchOptions.None);
                    for (int i = 0; i < ranges.Length / 2; ++i)
                    {
                        if (ranges[i * 2].Length > 0 && !IsRangeInTokens(ranges[i * 2], tokens))
                        {
                            if (ranges[i * 2 + 1].Length > 0 && !IsRangeInTokens(ranges[i * 2 + 1], tokens))
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[i * 2].Start.ToInt(), ranges[i * 2 + 1].Start.ToInt() - ranges[i * 2].Start.ToInt() + 1, _parameterSettings));
                            }
                        }
                    }

                    // Same pairing for double quotes.
                    ranges = _document.FindAll("\"", SearchOptions.None);
                    for (int i = 0; i < ranges.Length / 2; ++i)
                    {
                        if (ranges[i * 2].Length > 0 && !IsRangeInTokens(ranges[i * 2], tokens))
                        {
                            if (ranges[i * 2 + 1].Length > 0 && !IsRangeInTokens(ranges[i * 2 + 1], tokens))
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[i * 2].Start.ToInt(), ranges[i * 2 + 1].Start.ToInt() - ranges[i * 2].Start.ToInt() + 1, _parameterSettings));
                            }
                        }
                    }

                    // Function names are matched case-sensitively, as whole words.
                    for (int i = 0; i < _functions.Count; ++i)
                    {
                        ranges = _document.FindAll(_functions[i], SearchOptions.CaseSensitive | SearchOptions.WholeWord);
                        for (int x = 0; x < ranges.Length; ++x)
                        {
                            if (ranges[x].Length > 0 && !IsRangeInTokens(ranges[x], tokens))
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[x].Start.ToInt(), ranges[x].Length, _keywordSettings));
                            }
                        }
                    }

                    // The keywords here are the variable names handed in by the control.
                    for (int i = 0; i < _keywords.Count; ++i)
                    {
                        ranges = _document.FindAll(_keywords[i], SearchOptions.CaseSensitive | SearchOptions.WholeWord);
                        for (int x = 0; x < ranges.Length; ++x)
                        {
                            if (ranges[x].Length > 0 && !IsRangeInTokens(ranges[x], tokens))
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[x].Start.ToInt(), ranges[x].Length, _keywordSettings));
                            }
                        }
                    }

                    // Matches digits with at most one decimal point that stand alone: preceded by
                    // the start, white space, a comma or an opening bracket, and followed by white
                    // space, a comma, a closing bracket or the end. The pattern can also match an
                    // empty string, which the length check below drops.
                    var rx = new Regex(@"(?:^|(?<=\s|,|\())[0-9]*\.?[0-9]*(?=\s|,|\)|$)");
                    ranges = _document.FindAll(rx);

                    for (int i = 0; i < ranges.Length; ++i)
                    {
                        if (ranges[i].Length > 0 && !IsRangeInTokens(ranges[i], tokens))
                        {
                            // Skips a number that ends exactly where another token starts or ends.
                            if (tokens.Find(t => t.Start == ranges[i].End.ToInt()) == null && 
                                tokens.Find(t => t.End == ranges[i].End.ToInt()) == null)
                            {
                                tokens.Add(new SyntaxHighlightToken(ranges[i].Start.ToInt(), ranges[i].Length, _parameterSettings));
                            }
                        }
                    }
                }

                // Tokens are collected pass by pass rather than by position, so they have to be
                // sorted before the gaps between them can be filled.
                tokens.Sort(_syntaxHighlightTokenComparer);
                AddPlainTextTokens(tokens);

                return tokens;
            }

            /// <summary>
            /// Turns the sorted tokens into a run that covers the whole document by adding a plain
            /// token before the first, between each pair of neighbours and after the last. With
            /// tokens at (5,3) and (10,2) in a document ending at 15, the result is (0,5), (5,3),
            /// (8,2), (10,2), (12,3).
            /// </summary>
            private void AddPlainTextTokens(List<SyntaxHighlightToken> tokens)
            {
                int count = tokens.Count;

                if (count == 0)
                {
                    // With no tokens, the whole document becomes one plain token.
                    tokens.Add(new SyntaxHighlightToken(0, _document.Range.End.ToInt(), _defaultSettings));
                    return;
                }

                // When the first token starts at 0, this adds a plain token of length zero.
                tokens.Insert(0, new SyntaxHighlightToken(0, tokens[0].Start, _defaultSettings));

                for (int i = 1; i < count; ++i)
                {
                    // Each insert grows the list by one, so the i-th found token now sits at index
                    // i * 2 and its left neighbour at i * 2 - 1; the new plain token runs from
                    // that neighbour's end to the found token's start.
                    tokens.Insert(i * 2, new SyntaxHighlightToken(tokens[i * 2 - 1].End, tokens[i * 2].Start - tokens[i * 2 - 1].End, _defaultSettings));
                }

                // The last found token now sits at index count * 2 - 1.
                tokens.Add(new SyntaxHighlightToken(tokens[count * 2 - 1].End, _document.Range.End.ToInt() - tokens[count * 2 - 1].End, _defaultSettings));
            }

            /// <summary>
            /// Counts a range as covered when it lies inside an existing token widened by two
            /// characters on each side, so a delimiter or short word at the edge of a token is not
            /// coloured a second time.
            /// </summary>
            private bool IsRangeInTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
            {
                for (int i = 0; i < tokens.Count; ++i)
                {
                    if (range.Start.ToInt() >= tokens[i].Start - 2 &&
                        range.End.ToInt() <= tokens[i].End + 2)
                    {
                        return true;
                    }
                }

                return false;
            }

            #endregion
        }

        /// <summary>
        /// Orders tokens by start offset; the subtraction cannot overflow because offsets are not
        /// negative.
        /// </summary>
        public class SyntaxHighlightTokenComparer : IComparer<SyntaxHighlightToken>
        {
            #region Methods

            public int Compare(SyntaxHighlightToken x, SyntaxHighlightToken y)
            {
                return x.Start - y.Start;
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by all instances; used only to create typed variables in AddVariables.
        /// </summary>
        private static ExpressionFactory _factory = new ExpressionFactory();
        /// <summary>
        /// Static, so every instance of the control reads and adds to the same history; the
        /// constructor copies it into the combo box.
        /// </summary>
        private static List<string> _history = new List<string>();
        private readonly CustomRichEditCommandFactoryService _customRichEditCommandFactoryService;

        private readonly ICollection<IUserFunctionFactory> _userFunctionFactoryCollection = new List<IUserFunctionFactory>();

        /// <summary>
        /// The type the expression must compile to when _strictExpressionType is set.
        /// </summary>
        private Type _expectedType;
        /// <summary>
        /// Set by ValidateExpression: null in strict mode, the compiled return type in free mode,
        /// or typeof(Exception) as a marker when the compile failed or the type is not supported.
        /// </summary>
        private Type _currentType;
        private bool _strictExpressionType;
        private bool _validExpression;

        /// <summary>
        /// Variable names and types set by Initialize; the names also feed the variable list and
        /// the highlighter.
        /// </summary>
        private Dictionary<string, Type> _variables = new Dictionary<string, Type>();

        /// <summary>
        /// Each known function paired with its category; kept sorted by name, then category, and
        /// bound to the function list, which uses the key as both value and display member.
        /// </summary>
        private List<KeyValuePair<FunctionInfo, string>> _functionList = new List<KeyValuePair<FunctionInfo, string>>();

        /// <summary>
        /// Offered in the operators box, whose text editor is disabled, so only these can be
        /// chosen.
        /// </summary>
        private List<String> _operatorList = new List<string>
        {
            "+", "-", "*", "/", "%", "&&", "||", "==", "<>", "!=", "<", "<=", ">", ">=", "&", "^", "|", "!"
        };

        /// <summary>
        /// Replaced by Initialize and InjectFactory; the timer tick always uses the current one.
        /// </summary>
        private CustomSyntaxHighlightService _customSyntaxHighlightService;
        /// <summary>
        /// Compiled on every timer tick; variables and user function factories are added to it as
        /// they arrive.
        /// </summary>
        private MathExpression _expression = new MathExpression(string.Empty);
        /// <summary>
        /// Name shown on the return-type label; entries from the domain with this name are inserted
        /// as numbers.
        /// </summary>
        private string _target;
        /// <summary>
        /// Armed by each text change; it runs one validation on its next tick, so several edits
        /// made within one interval lead to a single compile.
        /// </summary>
        private Timer _timer = new Timer();

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExpressionEditorControl()
        {
            InitializeComponent();

            // A new instance starts with the history gathered by earlier ones.
            comboBoxHistory.Items.AddRange(_history.ToArray());
            
            // Non-null start values, so the Closed handlers can call ToString on EditValue before
            // anything is picked.
            lookUpEditVariables.EditValue = string.Empty;
            lookUpEditFunction.EditValue = string.Empty;
            // The function list is bound to key-value pairs; using Key for both members makes
            // EditValue the FunctionInfo itself, which LookUpEditFunction_Closed casts to.
            lookUpEditFunction.Properties.ValueMember = "Key";
            lookUpEditFunction.Properties.DisplayMember = "Key";

            comboBoxEditOperators.Properties.Items.AddRange(_operatorList);

            #region Intellisense

            // The original factory has to be fetched before it is removed, because the replacement
            // hands every command except paste selection back to it.
            _customRichEditCommandFactoryService = new CustomRichEditCommandFactoryService(richEditControlExpression, richEditControlExpression.GetService<IRichEditCommandFactoryService>());
            richEditControlExpression.RemoveService(typeof(IRichEditCommandFactoryService));
            richEditControlExpression.AddService(typeof(IRichEditCommandFactoryService), _customRichEditCommandFactoryService);

            // Installed with empty lists, so the text is coloured even before Initialize supplies
            // variables and functions.
            _customSyntaxHighlightService = new CustomSyntaxHighlightService(richEditControlExpression.Document, null, null);
            richEditControlExpression.ReplaceService<ISyntaxHighlightService>(_customSyntaxHighlightService);

            #endregion

            _expression.Options.AlwaysUseDoubleOperators = false;

            // In milliseconds.
            _timer.Interval = 10;
            _timer.Tick += _timer_Tick;

            // The designer texts are replaced with resource strings.
            groupBoxCondition.Text = Properties.Resources.ExpressionEditorControl_Expression;
            labelDomains.Text = Properties.Resources.ExpressionEditorControl_Domains_;
            labelPosition.Text = Properties.Resources.ExpressionEditorControl_Position_;
            labelExpressionType.Text = Properties.Resources.ExpressionEditorControl_Return_type_is;
            labelErrorList.Text = Properties.Resources.ExpressionEditorControl_Error_list;
            labelFunction.Text = Properties.Resources.ExpressionEditorControl_Functions;
            labelOperators.Text = Properties.Resources.ExpressionEditorControl_Operators;
            labelVariables.Text = Properties.Resources.ExpressionEditorControl_Variables;
            groupBoxHistory.Text = Properties.Resources.ExpressionEditorControl_History;
            buttonSaveHistory.Text = Properties.Resources.ExpressionEditorControl_Save;
            buttonOpenHistory.Text = Properties.Resources.ExpressionEditorControl_Open;
        }

        #endregion

        #region Events

        /// <summary>
        /// Valid expression has changed.
        /// </summary>
        public event EventHandler ValidExpressionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The expression.
        /// </summary>
        public string Expression
        {
            // The editor's plain text; this is what ValidateExpression compiles.
            get { return richEditControlExpression.Text; }
        }

        /// <summary>
        /// The current expression type, i.e. the type of the expression, if it compiles.
        /// </summary>
        public Type CurrentExpressionType
        {
            get
            {
                return _currentType;
            }
        }

        /// <summary>
        /// Setting this always raises ValidExpressionChanged, even when the value stays the same;
        /// the timer tick sets it after each compile.
        /// </summary>
        public bool ValidExpression
        {
            get { return _validExpression; }
            set
            {
                _validExpression = value;
                OnValidExpressionChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts the database types with ExpressionEditorHelper and passes on to the Type
        /// overload.
        /// </summary>
        public void Initialize(string expression, Dictionary<string, DbType> variables, DbType type, bool typeStrict = true, string target = null, Dictionary<string, Dictionary<string, int>> domains = null)
        {
            Initialize(expression, ExpressionEditorHelper.AsType(variables), ExpressionEditorHelper.AsType(type), typeStrict, target, domains);
        }

        /// <summary>
        /// Initializes the editor from data source
        /// </summary>
        public void Initialize(string expression, Dictionary<string, Type> variables, Type type, bool typeStrict = true, string target = null, Dictionary<string, Dictionary<string, int>> domains = null)
        {
            richEditControlExpression.Text = expression;
            // Puts the caret at the start of the loaded text.
            richEditControlExpression.Document.CaretPosition = richEditControlExpression.Document.CreatePosition(0);
            // The loaded text joins the shared history and is selected in the combo box.
            UpdateHistory(expression);
            _variables = variables;
            _target = target;
            // The variable list shows the names sorted alphabetically.
            lookUpEditVariables.Properties.DataSource = _variables.Select(v => v.Key).OrderBy(s=>s);

            // Throws for any variable type other than double, DateTime, int, bool, string or uint.
            AddVariables(_expression, _variables);

            _strictExpressionType = typeStrict;

            // Strict mode shows the expected type; free mode leaves the type part empty until the
            // timer tick fills in the compiled type.
            if (_strictExpressionType)
            {
                var typeName = string.Format(Properties.Resources.ExpressionEditorExpectedTypePattern, type.Name);
                labelExpressionType.Text = !string.IsNullOrEmpty(_target)
                    ? string.Format("{0} = :{1}", _target, typeName)
                    : string.Format("{0} :{1}", Properties.Resources.ExpressionEditorConditionString, typeName);
            }
            else
            {
                labelExpressionType.Text = !string.IsNullOrEmpty(_target)
                    ? string.Format("{0} = {1}", _target, string.Empty)
                    : string.Empty;
            }

            _expectedType = type;
            
            // Only arms the timer, so the first validation runs on a later tick, after this method
            // has finished setting up the functions and the highlighter; _expectedType is already
            // set by then.
            RichEditControlExpression_RtfTextChanged(null, EventArgs.Empty);

            // Keeps the position label in step with the caret.
            richEditControlExpression.SelectionChanged += RichEditControlExpression_SelectionChanged;

            // Built-in functions are appended to any functions InjectFactory has already added.
            foreach (var function in ExpressionFactory.BuildInFunctions)
            {
                _functionList.Add(new KeyValuePair<FunctionInfo, string>(function, function.Category));
            }

            // Sorted and rebound after every change, so the list stays ordered by name, then
            // category.
            _functionList = _functionList.OrderBy(f => f.Key.Name).ThenBy(f => f.Key.Category).ToList();
            lookUpEditFunction.Properties.DataSource = _functionList;

            // The highlighter is rebuilt with the current variable names as keywords and all
            // function names, then run at once.
            _customSyntaxHighlightService = new CustomSyntaxHighlightService(richEditControlExpression.Document, _variables.Keys.ToList(), _functionList.Select(f => f.Key).Select(f => f.Name).ToList());
            richEditControlExpression.ReplaceService<ISyntaxHighlightService>(_customSyntaxHighlightService);
            _customSyntaxHighlightService.ForceExecute();

            InitializeDomains(domains);
        }

        public void UpdateHistory()
        {
             // Records the text that is in the editor now.
             UpdateHistory(Expression);
        }

        /// <summary>
        /// Adds a user function factory: its functions join the list, the highlighter is rebuilt
        /// from the current variables and functions, and the factory is registered with the
        /// expression so that compiles can resolve its functions.
        /// </summary>
        public void InjectFactory(IUserFunctionFactory factory, IList<FunctionInfo> factoryFunctions)
        {
            _userFunctionFactoryCollection.Add(factory);

            foreach (var function in factoryFunctions)
            {
                _functionList.Add(new KeyValuePair<FunctionInfo, string>(function, function.Category));
            }

            _functionList = _functionList.OrderBy(f => f.Key.Name).ThenBy(f => f.Key.Category).ToList();
            lookUpEditFunction.Properties.DataSource = _functionList;

            _customSyntaxHighlightService = new CustomSyntaxHighlightService(richEditControlExpression.Document, _variables.Keys.ToList(), _functionList.Select(f => f.Key).Select(f => f.Name).ToList());
            richEditControlExpression.ReplaceService<ISyntaxHighlightService>(_customSyntaxHighlightService);
            _customSyntaxHighlightService.ForceExecute();
            _expression.AddUserFunctionFactory(factory);
        }

        protected virtual void OnValidExpressionChanged(EventArgs e)
        {
            // Copying the delegate first means a handler removed at the same moment cannot lead to
            // a call through null.
            EventHandler handler = ValidExpressionChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Used by the tooltip word scan to find where a word ends. In .NET, brackets, commas, '-',
        /// '*' and '/' count as punctuation, while '+', '&lt;', '&gt;' and '=' are symbols and do
        /// not end a word. An empty string returns false.
        /// </summary>
        protected bool ContainsPunctuationOrWhiteSpace(string str)
        {
            for (int i = 0; i < str.Length; ++i)
            {
                if (char.IsPunctuation(str[i]) ||
                    char.IsWhiteSpace(str[i]))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers each variable with the expression as a typed variable of its CLR type.
        /// </summary>
        private static void AddVariables(MathExpression expression, IDictionary<string, Type> variables)
        {
            foreach (string variable in variables.Keys)
            {
                if (variables[variable] == typeof(double))
                {
                    expression.AddVariable(_factory.CreateVariable<double>(variable));
                    continue;
                }
                if (variables[variable] == typeof(DateTime))
                {
                    expression.AddVariable(_factory.CreateVariable<DateTime>(variable));
                    continue;
                }
                if (variables[variable] == typeof(int))
                {
                    expression.AddVariable(_factory.CreateVariable<int>(variable));
                    continue;
                }
                if (variables[variable] == typeof(bool))
                {
                    expression.AddVariable(_factory.CreateVariable<bool>(variable));
                    continue;
                }
                if (variables[variable] == typeof(string))
                {
                    expression.AddVariable(_factory.CreateVariable<string>(variable));
                    continue;
                }
                if (variables[variable] == typeof(uint))
                {
                    expression.AddVariable(_factory.CreateVariable<uint>(variable));
                    continue;
                }

                // Variables handled before this one stay registered with the expression.
                throw new Exception("unsupported type");
            }
        }

        /// <summary>
        /// Fills the domain tree: one root node per domain holding its name, with one child per
        /// entry holding the entry name and its number.
        /// </summary>
        private void InitializeDomains(Dictionary<string, Dictionary<string, int>> domains)
        {
            // With no domains, the picker and its label are hidden and no handlers are attached.
            if (domains == null || domains.Count == 0)
            {
                labelDomains.Visible = false;
                treeListLookUpEditDomains.Visible = false;
                return;
            }

            var treeList = treeListLookUpEditDomains.Properties.TreeList;
            // The two columns are added in their own unbound load before any nodes are appended,
            // so each node's value array fills columns 0 and 1.
            treeList.BeginUnboundLoad();
            treeList.Columns.Add();
            treeList.Columns[0].Name = "Name";
            treeList.Columns[0].Caption = Properties.Resources.ExpressionEditorDomainName;
            treeList.Columns[0].VisibleIndex = 0;
            treeList.Columns.Add();
            treeList.Columns[1].Name = "Value";
            treeList.Columns[1].Caption = Properties.Resources.ExpressionEditorDomainValue;
            treeList.Columns[1].VisibleIndex = 1;
            treeList.EndUnboundLoad();

            treeList.BeginUnboundLoad();

            foreach (var domain in domains)
            {
                var rootNodeDomain = treeList.AppendNode(new object[] { domain.Key }, null);

                foreach (var variable in domain.Value)
                {
                    treeList.AppendNode(new object[] { variable.Key, variable.Value }, rootNodeDomain);
                }
            }

            treeList.EndUnboundLoad();

            // The handlers are attached only here, so they never run when no domains were given.
            treeListLookUpEditDomains.CustomDisplayText += TreeListLookUpEditDomains_CustomDisplayText;
            treeListLookUpEditDomains.CloseUp += TreeListLookUpEditDomains_CloseUp;
        }

        private void TreeListLookUpEditDomains_CloseUp(object sender, CloseUpEventArgs e)
        {
            var values = e.Value as System.Collections.ArrayList;

            // Only a value list of two with a non-null second entry goes on; a root node is given
            // only its domain name.
            if (values != null && values.Count == 2 && values[1] != null)
            {
                var treeList = treeListLookUpEditDomains.Properties.TreeList;
                // The first selected node is used to find which domain the chosen entry belongs
                // to.
                var node = treeList.Selection[0];

                if (node.ParentNode == null)
                {
                    return;
                }

                // An entry from the target's own domain is inserted as its number, and an entry
                // from any other domain as its quoted name; with target "State", picking "Open" =
                // 2 from domain "State" inserts 2, while from another domain it inserts 'Open'.
                var insertText = node.ParentNode.GetValue(0).ToString() == _target
                    ? string.Format("{0}", values[1])
                    : string.Format("'{0}'", values[0]);

                var start = richEditControlExpression.Document.Selection.Start;
                richEditControlExpression.Document.InsertText(start, insertText);
                // InsertText has moved start past the inserted text, so the caret is left just
                // after it with an empty selection.
                richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);
            }
        }

        private void TreeListLookUpEditDomains_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // Shows a chosen entry as "name = value"; anything else shows no text.
            var values = e.Value as System.Collections.ArrayList;

            if (values != null && values.Count == 2 && values[1] != null)
            {
                e.DisplayText = string.Format("{0} = {1}", values[0], values[1]);
                return;
            }
            
            e.DisplayText = string.Empty;
        }

        private void RichEditControlExpression_SelectionChanged(object sender, EventArgs e)
        {
            // The caret offset is zero-based and the label is one-based, so offset 0 shows as 1.
            labelPosition.Text = string.Format(Properties.Resources.ExpressionEditorPositionPattern, richEditControlExpression.Document.CaretPosition.ToInt() + 1);
        }

        /// <summary>
        /// Adds a non-empty expression to the shared history and to the combo box only when the
        /// history lacks it; when updateComboBoxHistory is set, the expression is selected either
        /// way.
        /// </summary>
        private void UpdateHistory(string expression, bool updateComboBoxHistory = true)
        {
            if (!_history.Contains(expression) && !string.IsNullOrEmpty(expression))
            {
                _history.Add(expression);

                if (updateComboBoxHistory)
                {
                    comboBoxHistory.Items.Add(expression);
                }
            }

            if (updateComboBoxHistory)
            {
                comboBoxHistory.SelectedItem = expression;
            }
        }

        private void LookUpEditVariables_Closed(object sender, ClosedEventArgs e)
        {
            // Only a normal close, such as a pick, inserts text; a cancelled popup does nothing.
            if (e.CloseMode != PopupCloseMode.Normal)
            {
                return;
            }

            // Nothing has been chosen while EditValue is still the empty string set by the
            // constructor.
            if (string.IsNullOrEmpty(lookUpEditVariables.EditValue.ToString()))
            {
                return;
            }

            // The name goes in square brackets with a space on each side, so it does not run into
            // the text around it.
            var variable = string.Format(" [{0}] ", lookUpEditVariables.EditValue);
            var start = richEditControlExpression.Document.Selection.Start;

            // Inserted at the start of the selection; any selected text is left in place.
            richEditControlExpression.Document.InsertText(start, variable);
            richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);

            // Gives keyboard focus back to the editor.
            richEditControlExpression.Focus();
        }

        private void LookUpEditFunction_Closed(object sender, ClosedEventArgs e)
        {
            if (e.CloseMode != PopupCloseMode.Normal)
            {
                return;
            }

            if (string.IsNullOrEmpty(lookUpEditFunction.EditValue.ToString()))
            {
                return;
            }

            // EditValue holds the FunctionInfo because ValueMember is set to the pair's Key.
            var function = (FunctionInfo)lookUpEditFunction.EditValue;

            // No arguments: inserted as " Name () ", and the selection is then set at the captured
            // start position.
            if (string.IsNullOrEmpty(function.Arguments))
            {
                var functionInsert = string.Format(" {0} () ", function.Name);
                var start = richEditControlExpression.Document.Selection.Start;

                richEditControlExpression.Document.InsertText(start, functionInsert);
                richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);
            }
            else
            {
                // One argument: the same text is inserted, with the caret placed inside the
                // brackets.
                if (!function.Arguments.Contains(","))
                {
                    var functionInsert = string.Format(" {0} () ", function.Name);
                    var start = richEditControlExpression.Document.Selection.Start;

                    richEditControlExpression.Document.InsertText(start, functionInsert);
                    // Puts the caret just after the opening bracket. InsertText has moved start past
                    // the inserted text, so the offset is counted back from its end.
                    start = richEditControlExpression.Document.CreatePosition(start.ToInt() - functionInsert.Length + functionInsert.IndexOf('(') + 1);
                    richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);
                }
                else
                {
                    // Several arguments: every non-empty piece between commas and square brackets
                    // is replaced with a space, so the separators remain as a template. For
                    // "[a],[b]" this gives "[ ],[ ]" and inserts "Name ([ ],[ ])". Replace changes
                    // every occurrence of a piece anywhere in the string.
                    var arguments = function.Arguments;
                    var tokens = arguments.Split(new[] { ',', '[', ']' });

                    foreach (var token in tokens)
                    {
                        if (!string.IsNullOrEmpty(token))
                        {
                            arguments = arguments.Replace(token, " ");
                        }
                    }

                    // No leading or trailing space here, unlike the other two cases.
                    var functionInsert = string.Format("{0} ({1})", function.Name, arguments);
                    var start = richEditControlExpression.Document.Selection.Start;

                    richEditControlExpression.Document.InsertText(start, functionInsert);

                    // Same offset count as in the one-argument case: in "Name ( , )" the '(' is at
                    // index 5, so the caret lands 6 characters after the point where the text
                    // began.
                    start = richEditControlExpression.Document.CreatePosition(start.ToInt() - functionInsert.Length + functionInsert.IndexOf('(') + 1);
                    richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);
                }
            }

            richEditControlExpression.Focus();
        }

        private void ComboBoxEditOperators_Closed(object sender, ClosedEventArgs e)
        {
            if (e.CloseMode != PopupCloseMode.Normal)
            {
                return;
            }

            var comboBoxEdit = sender as ComboBoxEdit;

            // No operator was chosen.
            if (comboBoxEdit != null && comboBoxEdit.SelectedIndex == -1)
            {
                return;
            }

            if (comboBoxEdit != null)
            {
                // Operators are padded with spaces, for example " && ", so they stay apart from
                // the operands.
                var operatorInsert = string.Format(" {0} ", comboBoxEdit.SelectedItem);
                var start = richEditControlExpression.Document.Selection.Start;

                richEditControlExpression.Document.InsertText(start, operatorInsert);
                richEditControlExpression.Document.Selection = richEditControlExpression.Document.CreateRange(start, 0);
            }

            richEditControlExpression.Focus();
        }

        private int GetIndexFromPosition(string[] lines, int lineNum, int charNum)
        {
            // Returns -1 when the line or the character lies past the text; the character check is
            // reached only once the line is known to exist.
            if (lineNum > lines.Length || charNum > lines[lineNum - 1].Length)
            {
                return -1;
            }

            int result = 0;
            for (int i = 0; i < lineNum - 1; i++)
            {
                result += lines[i].Length;
            }
            result += charNum + lineNum - 1;

            return result;
        }

        private IList<ExpressionError> ValidateExpression()
        {			
			// The current editor text becomes the expression to compile.
			_expression.Expression = Expression;

            // Reset first, so a strict compile leaves it null.
            _currentType = null;
			IList<ExpressionError> errors;

            if (_strictExpressionType)
            {
                // Strict mode compiles against the expected type and leaves the return type unset.
                errors = _expression.Compile(_expectedType);
            }
            else
            {
                errors = _expression.Compile();

                if (errors == null || errors.Count == 0)
                {
                    _currentType = _expression.ReturnType;

                    // A free-mode result whose type the helper does not support is reported as a
                    // single error built with -1 as its position values, which the tick lists as a
                    // message only, without an underline.
                    if (!ExpressionEditorHelper.SupportedDataTypes.Contains(_currentType))
                    {
                        errors = new List<ExpressionError> { new ExpressionError(null, string.Format(Properties.Resources.ExpressionEditorControl_Unsupported_data_type, _currentType), -1, -1) };
                        // typeof(Exception) marks a failed or unsupported result for the tick,
                        // which then shows no type name.
                        _currentType = typeof(Exception);
                    }
                }
                else
                {
                    _currentType = typeof(Exception);
                }
            }

		    return errors;
        }

        private void ButtonSaveHistory_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog { Filter = Properties.Resources.ExpressionEditorHistoryFileFilter };
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Saves what the combo box holds, one expression per line.
                string[] history = comboBoxHistory.Items.OfType<string>().ToArray();
                File.WriteAllLines(saveFileDialog.FileName, history);
            }
        }

        private void ButtonOpenHistory_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog { Filter = Properties.Resources.ExpressionEditorHistoryFileFilter, Multiselect = false };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Replaces the shared history with the file's lines; combo box items are only
                // added, never removed.
                _history = File.ReadAllLines(openFileDialog.FileName).ToList();

                foreach (var item in _history)
                {
                    if (!comboBoxHistory.Items.Contains(item))
                    {
                        comboBoxHistory.Items.Add(item);
                    }
                }
            }
        }

        private void ComboBoxHistory_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted is raised only for the user's own picks, so selecting an
            // item in code from UpdateHistory does not reload the text.
            richEditControlExpression.Document.Text = ((ComboBox)sender).SelectedItem.ToString();
        }

        private void RichEditControlExpression_RtfTextChanged(object sender, EventArgs e)
        {
            // Only arms the timer; the compile runs on its next tick.
            _timer.Enabled = true;
        }

        /// <summary>
        /// Compiles the current text, updates the type label, the validity flag and the error list,
        /// and passes each positioned error to the highlighter before running it again.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            var errors = ValidateExpression();

            if (!_strictExpressionType)
            {
                // Free mode only: the compiled type's name, or nothing when the marker type shows
                // a failed compile.
                var returnTypeName = _currentType != typeof(Exception)
                    ? string.Format(Properties.Resources.ExpressionEditorCurrentTypePattern, _currentType.Name)
                    : string.Empty;

                // Without a target, the label keeps the empty text set by Initialize.
                if (!string.IsNullOrEmpty(_target))
                {
                    labelExpressionType.Text = string.Format("{0}: {1}", _target, returnTypeName);
                }
            }

            // A null or empty error list counts as valid.
            ValidExpression = errors == null || errors.Count == 0;

            listBoxErrors.Items.Clear();
            // Old underline ranges are dropped before the new errors are added.
            _customSyntaxHighlightService.ClearErrors();
            if (errors != null)
            {
                // Split on '\n' only, so each line keeps any '\r' and GetIndexFromPosition still
                // counts every character.
                var lines = richEditControlExpression.Text.Split(new[] { '\n' });
                foreach (var error in errors)
                {
                    // Errors without a position, such as the unsupported-type error, are listed
                    // but not underlined.
                    if (error.StartLine == -1 && error.StartChar == -1)
                    {
                        listBoxErrors.Items.Add(error.Message);
                    }
                    else
                    {
                        listBoxErrors.Items.Add(error.ToString());

                        var startChar = GetIndexFromPosition(lines, error.StartLine, error.StartChar);
                        var endChar = GetIndexFromPosition(lines, error.EndLine, error.EndChar);
                        // Errors whose position falls outside the text are listed without an
                        // underline.
                        if (startChar != -1 && endChar != -1)
                        {
                            // A zero-width error that is the only error would show nothing, so its
                            // underline is stretched over the rest of the line, counted from the
                            // error position.
                            if (startChar == endChar && errors.Count == 1)
                            {
                                var restOfLine = lines[error.StartLine - 1].Substring(System.Math.Max(startChar - 1, 0));
                                endChar = restOfLine.Length;

                                DocumentRange range = richEditControlExpression.Document.CreateRange(System.Math.Max(startChar - 1, 0), endChar + 1);

                                _customSyntaxHighlightService.AddError(range);
                            }
                            else
                            {
                                // Otherwise the underline covers the error's own characters: start
                                // 3 and end 5 give a range that begins at offset 2 and has length
                                // 3.
                                DocumentRange range = richEditControlExpression.Document.CreateRange(System.Math.Max(startChar - 1, 0), endChar - startChar + 1);

                                _customSyntaxHighlightService.AddError(range);
                            }
                        }
                    }
                }
            }

            // Disabled here, so the timer stays off until the next text change.
            _timer.Enabled = false;
            // Runs the highlighter at once with the new error ranges; while any error range has a
            // length, only the underlines are shown.
            _customSyntaxHighlightService.ForceExecute();
        }

        /// <summary>
        /// Any key pressed on the operators box opens its list.
        /// </summary>
        private void ComboBoxEdit_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            ((ComboBoxEdit)sender).ShowPopup();
        }

        /// <summary>
        /// Shows the description of the function name under the mouse as a hint, and hides the hint
        /// otherwise.
        /// </summary>
        private void RichEditControlExpression_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse pixels are converted to document units before asking for the position under
            // them.
            var point = DevExpress.Office.Utils.Units.PixelsToDocuments(e.Location, richEditControlExpression.DpiX, richEditControlExpression.DpiY);
            var position = richEditControlExpression.GetPositionFromPoint(point);

            if (position == null)
            {
                toolTipController1.HideHint();
                return;
            }

            DocumentPosition start = position;
            DocumentPosition end = position;

            // Every path after this call ends the update before it returns.
            SubDocument doc = richEditControlExpression.Document.CaretPosition.BeginUpdateDocument();

            // Walks left, widening the range by one character at a time; the first range that
            // holds punctuation or white space has it at its left end, so the word starts just
            // after it. Reaching the document start ends the walk there.
            for (int i = 0; i < doc.Range.End.ToInt(); ++i)
            {
                if (start.ToInt() - i < 0)
                {
                    start = doc.Range.Start;
                    break;
                }
                DocumentRange range = doc.CreateRange(start.ToInt() - i, i + 1);
                string text = doc.GetText(range);
                if (ContainsPunctuationOrWhiteSpace(text))
                {
                    start = doc.CreatePosition(range.Start.ToInt() + 1);
                    break;
                }
            }

            // Walks right in the same way; the word ends before the first punctuation or white
            // space. For "ABS(x)" with the mouse on 'B', the walks give start 0 and end 3, so the
            // word is "ABS".
            for (int i = 0; i < doc.Range.End.ToInt(); ++i)
            {
                if (end.ToInt() + i > doc.Range.End.ToInt())
                {
                    end = doc.Range.End;
                    break;
                }
                DocumentRange range = doc.CreateRange(end.ToInt(), i + 1);
                string text = doc.GetText(range);
                if (ContainsPunctuationOrWhiteSpace(text))
                {
                    end = doc.CreatePosition(range.End.ToInt() - 1);
                    break;
                }
            }

            // With the mouse on punctuation or white space the walks cross and the end falls
            // before the start, so there is no word to look up.
            if (end.ToInt() < start.ToInt())
            {
                richEditControlExpression.Document.CaretPosition.EndUpdateDocument(doc);
                toolTipController1.HideHint();
                return;
            }

            DocumentRange wordBoundary = doc.CreateRange(start, end.ToInt() - start.ToInt());

            string word = doc.GetText(wordBoundary);

            richEditControlExpression.ReadOnly = false;
            richEditControlExpression.Document.CaretPosition.EndUpdateDocument(doc);

            // Find returns the default pair when no function has this name, and that pair's null
            // value ends the hint.
            var function = _functionList.Find(f => f.Key.Name == word);

            if (function.Value == null)
            {
                toolTipController1.HideHint();
                return;
            }

            string help = function.Key.Description;
            var tooltipInfo = new ToolTipControlInfo(help, help, word)
            {
                ToolTipPosition = richEditControlExpression.PointToScreen(richEditControlExpression.Bounds.Location)
            };

            toolTipController1.ShowHint(tooltipInfo);
        }

        #endregion
    }
}
