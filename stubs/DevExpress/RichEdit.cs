// Stand-in for DevExpress (commercial, served by no registry): the rich edit control that the
// expression editor calls, on a plain Windows Forms RichTextBox, with its document, services,
// syntax highlighting and paste commands.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Commands.Internal;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType
    {
        Simple
    }

    public enum RichEditRulerVisibility
    {
        Hidden
    }

    public enum DocumentFormat
    {
        PlainText
    }

    public class RulerOptions
    {
        public RichEditRulerVisibility Visibility { get; set; }
    }

    public class RichEditControlOptions
    {
        public RulerOptions HorizontalRuler { get; } = new RulerOptions();
        public RulerOptions VerticalRuler { get; } = new RulerOptions();
    }

    /// <summary>
    /// Edits a text. A change of the text raises RtfTextChanged and runs the registered
    /// ISyntaxHighlightService; Ctrl+V and Shift+Insert run the registered command factory's paste
    /// command.
    /// </summary>
    public class RichEditControl : RichTextBox
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private bool _highlighting;
        private List<SyntaxHighlightToken> _underlinedTokens = new List<SyntaxHighlightToken>();

        public RichEditControl()
        {
            Document = new Document(this);
            AddService(typeof(IRichEditCommandFactoryService), new RichEditCommandFactoryService(this));
        }

        public event EventHandler RtfTextChanged;

        public bool AcceptsReturn { get; set; }
        /// <summary>
        /// ActiveViewType, EnableToolTips and the ruler options are only stored in this stub;
        /// DevExpress switches the view, shows tool tips and hides the rulers by them.
        /// </summary>
        public RichEditViewType ActiveViewType { get; set; }
        public bool EnableToolTips { get; set; }
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        public Document Document { get; }

        public float DpiX
        {
            get { using (var graphics = CreateGraphics()) return graphics.DpiX; }
        }

        public float DpiY
        {
            get { using (var graphics = CreateGraphics()) return graphics.DpiY; }
        }

        public T GetService<T>() where T : class
        {
            object service;
            _services.TryGetValue(typeof(T), out service);
            return (T)service;
        }

        public void AddService(Type serviceType, object service)
        {
            _services[serviceType] = service;
        }

        public void RemoveService(Type serviceType)
        {
            _services.Remove(serviceType);
        }

        public void ReplaceService<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
        }

        /// <summary>The position of the character at a point in document units, or null where there is none.</summary>
        public DocumentPosition GetPositionFromPoint(Point point)
        {
            var pixels = new Point((int)Math.Round(point.X * DpiX / 300), (int)Math.Round(point.Y * DpiY / 300));
            int index = GetCharIndexFromPosition(pixels);
            var character = GetPositionFromCharIndex(index);
            if (TextLength == 0 || pixels.X > character.X + Font.Height || pixels.Y > character.Y + Font.Height)
            {
                return null;
            }

            return Document.CreatePosition(index);
        }

        /// <summary>Paints each token's range, leaving the text and the selection as they are.</summary>
        internal void ApplySyntaxHighlight(IEnumerable<SyntaxHighlightToken> tokens)
        {
            int start = SelectionStart, length = SelectionLength;
            _highlighting = true;
            try
            {
                foreach (var token in tokens)
                {
                    Select(token.Start, token.Length);
                    SelectionColor = token.Properties.ForeColor.IsEmpty ? ForeColor : token.Properties.ForeColor;
                }

                _underlinedTokens = tokens.Where(t => t.Properties.Underline != UnderlineType.None && t.Length > 0).ToList();
            }
            finally
            {
                Select(start, length);
                _highlighting = false;
                Invalidate();
            }
        }

        /// <summary>Draws the underlines, dashed, under the text that the text box has painted.</summary>
        protected override void WndProc(ref Message m)
        {
            const int paintMessage = 0x000F;
            base.WndProc(ref m);
            if (m.Msg != paintMessage || _underlinedTokens.Count == 0)
            {
                return;
            }

            using (var graphics = CreateGraphics())
            {
                foreach (var token in _underlinedTokens.Where(t => t.End <= TextLength))
                {
                    var start = GetPositionFromCharIndex(token.Start);
                    var last = GetPositionFromCharIndex(token.End - 1);
                    int y = start.Y + Font.Height;
                    using (var pen = new Pen(token.Properties.UnderlineColor) { DashStyle = DashStyle.Dash })
                    {
                        graphics.DrawLine(pen, start.X, y, last.X + TextRenderer.MeasureText(Text.Substring(token.End - 1, 1), Font, Size.Empty, TextFormatFlags.NoPadding).Width, y);
                    }
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (_highlighting)
            {
                return;
            }

            if (RtfTextChanged != null)
            {
                RtfTextChanged(this, e);
            }

            var highlighter = GetService<ISyntaxHighlightService>();
            if (highlighter != null)
            {
                highlighter.Execute();
            }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!_highlighting)
            {
                base.OnSelectionChanged(e);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert))
            {
                GetService<IRichEditCommandFactoryService>().CreateCommand(RichEditCommandId.PasteSelection).Execute();
                return true;
            }

            return (keyData == Keys.Enter && !AcceptsReturn) || base.ProcessCmdKey(ref msg, keyData);
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    [Flags]
    public enum SearchOptions
    {
        None = 0,
        CaseSensitive = 1,
        WholeWord = 2
    }

    public enum UnderlineType
    {
        None,
        WordsWithDashes
    }

    public class SyntaxHighlightProperties
    {
        public Color ForeColor { get; set; }
        public UnderlineType Underline { get; set; }
        public Color UnderlineColor { get; set; }
    }

    public class SyntaxHighlightToken
    {
        public SyntaxHighlightToken(int start, int length, SyntaxHighlightProperties properties)
        {
            Start = start;
            Length = length;
            Properties = properties;
        }

        public int Start { get; }
        public int Length { get; }
        public int End
        {
            get { return Start + Length; }
        }

        public SyntaxHighlightProperties Properties { get; }
    }

    /// <summary>A place in the text; inserting text there moves it past the inserted text, as the caret moves.</summary>
    public class DocumentPosition
    {
        private readonly SubDocument _document;

        internal DocumentPosition(SubDocument document, int position)
        {
            _document = document;
            Position = position;
        }

        internal int Position { get; set; }

        public int ToInt()
        {
            return Position;
        }

        public SubDocument BeginUpdateDocument()
        {
            return _document;
        }

        /// <summary>
        /// Empty in this stub, as the document handed out is the control's own and changes at once;
        /// DevExpress ends the update that BeginUpdateDocument began.
        /// </summary>
        public void EndUpdateDocument(SubDocument document)
        {
        }
    }

    public class DocumentRange
    {
        internal DocumentRange(DocumentPosition start, DocumentPosition end)
        {
            Start = start;
            End = end;
        }

        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
        public int Length
        {
            get { return End.ToInt() - Start.ToInt(); }
        }
    }

    public class SubDocument
    {
        internal SubDocument(RichEditControl control)
        {
            Control = control;
        }

        internal RichEditControl Control { get; }

        public DocumentRange Range
        {
            get { return CreateRange(0, Control.TextLength); }
        }

        /// <summary>A position in the text, moved into it when it lies outside.</summary>
        public DocumentPosition CreatePosition(int position)
        {
            return new DocumentPosition(this, Math.Max(0, Math.Min(position, Control.TextLength)));
        }

        /// <summary>A range in the text, cut where it runs past either end.</summary>
        public DocumentRange CreateRange(int start, int length)
        {
            var startPosition = CreatePosition(start);
            return new DocumentRange(startPosition, CreatePosition(startPosition.ToInt() + length));
        }

        public DocumentRange CreateRange(DocumentPosition start, int length)
        {
            return CreateRange(start.ToInt(), length);
        }

        public string GetText(DocumentRange range)
        {
            var cut = CreateRange(range.Start, range.Length);
            return Control.Text.Substring(cut.Start.ToInt(), cut.Length);
        }
    }

    public class Document : SubDocument
    {
        internal Document(RichEditControl control)
            : base(control)
        {
        }

        public string Text
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }

        public DocumentPosition CaretPosition
        {
            get { return CreatePosition(Control.SelectionStart); }
            set { Control.Select(value.ToInt(), 0); }
        }

        public DocumentRange Selection
        {
            get { return CreateRange(Control.SelectionStart, Control.SelectionLength); }
            set { Control.Select(value.Start.ToInt(), value.Length); }
        }

        /// <summary>Inserts text at the position, which then stands just after the inserted text.</summary>
        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            int start = position.ToInt();
            Control.Select(start, 0);
            Control.SelectedText = text;
            position.Position = start + text.Length;
            return CreateRange(start, text.Length);
        }

        /// <summary>Every occurrence of the text, in order.</summary>
        public DocumentRange[] FindAll(string text, SearchOptions options)
        {
            var documentText = Text;
            var comparison = (options & SearchOptions.CaseSensitive) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            Func<int, bool> isWordCharacter = i => i >= 0 && i < documentText.Length && (char.IsLetterOrDigit(documentText[i]) || documentText[i] == '_');
            var ranges = new List<DocumentRange>();
            for (int i = documentText.IndexOf(text, comparison); i >= 0; i = documentText.IndexOf(text, i + 1, comparison))
            {
                if ((options & SearchOptions.WholeWord) == 0 || (!isWordCharacter(i - 1) && !isWordCharacter(i + text.Length)))
                {
                    ranges.Add(CreateRange(i, text.Length));
                }
            }

            return ranges.ToArray();
        }

        /// <summary>Every match of the expression, in order.</summary>
        public DocumentRange[] FindAll(Regex regex)
        {
            return regex.Matches(Text).Cast<Match>().Select(m => CreateRange(m.Index, m.Length)).ToArray();
        }

        public void ApplySyntaxHighlight(List<SyntaxHighlightToken> tokens)
        {
            Control.ApplySyntaxHighlight(tokens);
        }

        /// <summary>Puts the clipboard's text in place of the selection.</summary>
        public void Paste(DocumentFormat format)
        {
            // The format is ignored and the clipboard's plain text is used, where DevExpress
            // pastes in the format it is given.
            Control.SelectedText = Clipboard.GetText();
        }
    }
}

namespace DevExpress.XtraRichEdit.Services
{
    public interface ISyntaxHighlightService
    {
        void Execute();
        void ForceExecute();
    }

    public interface IRichEditCommandFactoryService
    {
        RichEditCommand CreateCommand(RichEditCommandId id);
    }

    /// <summary>The control's own command factory.</summary>
    internal class RichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        private readonly RichEditControl _control;

        public RichEditCommandFactoryService(RichEditControl control)
        {
            _control = control;
        }

        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            // The id is ignored and each call gives a new paste command, where DevExpress gives
            // the command for the id asked.
            return new PasteSelectionCommand(_control);
        }
    }
}

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId
    {
        PasteSelection
    }

    public abstract class RichEditCommand
    {
        protected RichEditCommand(RichEditControl control)
        {
            Control = control;
        }

        public RichEditControl Control { get; }

        public abstract void Execute();
    }

    public class PasteSelectionCommand : RichEditCommand
    {
        private readonly RichEditCommand _insertObjectCommand;

        /// <summary>The insert command is made with the command, so an override of CreateInsertObjectCommand runs before Execute.</summary>
        public PasteSelectionCommand(RichEditControl control)
            : base(control)
        {
            _insertObjectCommand = CreateInsertObjectCommand();
        }

        protected virtual RichEditCommand CreateInsertObjectCommand()
        {
            return new PasteSelectionCoreCommand(Control, new ClipboardPasteSource());
        }

        public override void Execute()
        {
            _insertObjectCommand.Execute();
        }
    }
}

namespace DevExpress.XtraRichEdit.Commands.Internal
{
    public abstract class PasteSource
    {
        public abstract object GetData(string format);
    }

    public class ClipboardPasteSource : PasteSource
    {
        public override object GetData(string format)
        {
            var data = Clipboard.GetDataObject();
            return data == null ? null : data.GetData(format);
        }
    }

    /// <summary>Puts the source's text in place of the selection.</summary>
    public class PasteSelectionCoreCommand : RichEditCommand
    {
        public PasteSelectionCoreCommand(RichEditControl control, PasteSource pasteSource)
            : base(control)
        {
            PasteSource = pasteSource;
        }

        public PasteSource PasteSource { get; }

        public override void Execute()
        {
            // Only the Text format is read, where the DevExpress paste also takes rich formats.
            var data = PasteSource.GetData(DataFormats.Text);
            if (data != null)
            {
                Control.SelectedText = data.ToString();
            }
        }
    }
}
