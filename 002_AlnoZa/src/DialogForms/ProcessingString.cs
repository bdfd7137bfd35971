using System.Drawing;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// One line of a progress window's process list. A line that is Processing shows the current
    /// percentage after its text while it is the last line.
    /// </summary>
    public class ProcessingString
    {
        public readonly string Text;
        public readonly Color Color;
        public readonly bool Processing;

        public ProcessingString(string text, Color color, bool processing = false)
        {
            Text = text;
            Color = color;
            Processing = processing;
        }
    }
}
