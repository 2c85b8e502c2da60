using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    /// <summary>
    /// Provides a TextBox as a <see cref="TextWriter" /> sink, so that TextBox can emulate console output.
    /// </summary>
    public class TextBoxWriter : TextWriter
    {
        private readonly TextBox textBox;

        /// <summary>
        /// Initializes a new <see cref="TextBoxWriter" />.
        /// </summary>
        /// <param name="_textBox">The TextBox (must be multiline) that output will be sent to.</param>
        public TextBoxWriter(TextBox _textBox)
        {
            // A single-line box would fold the appended newlines into one line, so it is rejected
            // up front.
            if (!_textBox.Multiline)
            {
                throw new Exception($"{nameof(TextBoxWriter)} requires a multiline {nameof(TextBox)}");
            }

            textBox = _textBox;
        }

        public override Encoding Encoding => Encoding.Default;

        public override void Write(char value)
        {
            textBox.AppendText(value.ToString());
        }

        public override void WriteLine(string line)
        {
            // The newline is written before the text, so each line starts on a fresh line and
            // nothing trails the last one.
            textBox.AppendText(Environment.NewLine);

            if (!string.IsNullOrEmpty(line))
            {
                textBox.AppendText(line);
            }
        }
    }
}
