// Stand-in for the SyntaxEditor control of Actipro Software's SyntaxEditor for Windows Forms
// (namespace ActiproSoftware.SyntaxEditor): a plain multi-line text box without highlighting,
// with only the members the program uses.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public delegate void DocumentModificationEventHandler(object sender, DocumentModificationEventArgs e);

    public class DocumentModificationEventArgs : EventArgs
    {
    }

    public enum SyntaxEditorSplitType
    {
        OneWay
    }

    /// <summary>
    /// The view the user edits in; only its selection is read.
    /// </summary>
    public class EditorView
    {
        private readonly TextBox textBox;

        internal EditorView(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public string SelectedText
        {
            get { return textBox.SelectedText; }
        }
    }

    /// <summary>
    /// A user control holding one multi-line text box. The text lives in the text box while a
    /// Document is attached; the Document reads and writes it there.
    /// </summary>
    public class SyntaxEditor : UserControl
    {
        internal readonly TextBox TextBox = new TextBox();
        private readonly EditorView view;
        private Document document;

        public event DocumentModificationEventHandler DocumentTextChanged;

        public SyntaxEditor()
        {
            TextBox.Multiline = true;
            TextBox.AcceptsReturn = true;
            TextBox.AcceptsTab = true;
            TextBox.WordWrap = false;
            TextBox.ScrollBars = ScrollBars.Both;
            TextBox.HideSelection = false;
            TextBox.Dock = DockStyle.Fill;
            TextBox.TextChanged += delegate
            {
                if (DocumentTextChanged != null)
                    DocumentTextChanged(this, new DocumentModificationEventArgs());
            };
            Controls.Add(TextBox);
            view = new EditorView(TextBox);
            Document = new Document();
        }

        public Document Document
        {
            get { return document; }
            set
            {
                string text = value.Text;
                if (document != null)
                    document.Detach();
                document = value;
                document.Attach(this, text);
            }
        }

        public EditorView SelectedView
        {
            get { return view; }
        }

        // There is no indicator margin and no split view; these only keep what the designer sets.
        public bool IndicatorMarginVisible { get; set; }

        public SyntaxEditorSplitType SplitType { get; set; }

        // Focus given to the control goes on to the text box.
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            TextBox.Focus();
        }
    }
}
