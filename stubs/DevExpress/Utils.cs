// Stand-in for DevExpress (commercial, served by no registry): the utility types that the expression
// editor calls, on plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public class ToolTipControlInfo
    {
        /// <summary>
        /// The object argument is dropped in this stub; DevExpress keeps it to tell one hint's
        /// target from another.
        /// </summary>
        public ToolTipControlInfo(object @object, string text, string title)
        {
            Text = text;
            Title = title;
        }

        public string Text { get; }
        public string Title { get; }

        /// <summary>Where the hint shows, in screen coordinates.</summary>
        public Point ToolTipPosition { get; set; }
    }

    /// <summary>Shows a hint, its title over its text, in a small window of its own.</summary>
    public class ToolTipController : Component
    {
        private class HintForm : Form
        {
            public readonly Label Label = new Label { AutoSize = true, Padding = new Padding(3) };

            public HintForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                TopMost = true;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                BackColor = SystemColors.Info;
                Controls.Add(Label);
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }
        }

        private HintForm _hint;

        public ToolTipController(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>
        /// ReshowDelay is only stored here; DevExpress waits by it before showing a following hint.
        /// </summary>
        public int ReshowDelay { get; set; }

        public void ShowHint(ToolTipControlInfo info)
        {
            _hint = _hint ?? new HintForm();
            _hint.Label.Text = info.Title + Environment.NewLine + info.Text;
            _hint.Location = info.ToolTipPosition;
            _hint.Show();
        }

        public void HideHint()
        {
            if (_hint != null)
            {
                _hint.Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _hint != null)
            {
                _hint.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.Office.Utils
{
    public static class Units
    {
        /// <summary>Document units are 1/300 of an inch.</summary>
        public static Point PixelsToDocuments(Point point, float dpiX, float dpiY)
        {
            return new Point((int)Math.Round(point.X * 300 / dpiX), (int)Math.Round(point.Y * 300 / dpiY));
        }
    }
}

namespace DevExpress.XtraPrinting.Native
{
    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return collection.Count == 0;
        }
    }
}
