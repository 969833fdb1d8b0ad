// Stand-in for the Document class of Actipro Software's SyntaxEditor for Windows Forms
// (namespace ActiproSoftware.SyntaxEditor): the text of an editor, with file load and save.
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace ActiproSoftware.SyntaxEditor
{
    public enum LineEndStyle
    {
        Windows
    }

    public class Document
    {
        // Used while no editor holds the document.
        private string text = string.Empty;
        private bool readOnly;
        private SyntaxEditor editor;

        public string Text
        {
            get { return editor != null ? editor.TextBox.Text : text; }
            set
            {
                text = value ?? string.Empty;
                if (editor != null)
                    editor.TextBox.Text = text;
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (editor != null)
                    editor.TextBox.ReadOnly = value;
            }
        }

        internal void Attach(SyntaxEditor editor, string text)
        {
            this.editor = editor;
            editor.TextBox.ReadOnly = readOnly;
            editor.TextBox.Text = text;
        }

        internal void Detach()
        {
            text = editor.TextBox.Text;
            editor = null;
        }

        /// <summary>
        /// There is no highlighting: the language file is only read, so a missing or broken file
        /// throws as it would for the real editor. The second argument is not used.
        /// </summary>
        public void LoadLanguageFromXml(string path, int encryptionKey)
        {
            using (FileStream stream = File.OpenRead(path))
                new XmlDocument().Load(stream);
        }

        public void LoadFile(string path)
        {
            Text = File.ReadAllText(path);
        }

        /// <summary>
        /// Writes the text with every line end made CRLF (the only style the program asks for).
        /// </summary>
        public void SaveFile(string path, LineEndStyle lineEndStyle)
        {
            File.WriteAllText(path, Regex.Replace(Text, "\r\n|\r|\n", "\r\n"));
        }
    }
}
