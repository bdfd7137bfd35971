/*
 * Builds the content controls of a CommonLinkedMsgBox, sizes the client area around them and
 * passes them to the base class's Show. The width is always the 420-pixel text width plus 24, and
 * the height is the bottom of the last control plus a fixed strip below it. The details overload
 * puts the text in a read-only text box; the other puts it in a wrapped label with an optional
 * link under it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A message box with a link under the text (the link opens its address in the browser), or
    /// with the text as selectable details.
    /// </summary>
    public class LinkedMessageBox : CommonLinkedMsgBox
    {
        private const int TextWidth = 420;

        public LinkedMessageBox(Form owner) : base(owner)
        {
        }

        public DialogResult Show(string caption, string text, bool showDetails)
        {
            // Without details the text goes to the label overload with no link.
            if (!showDetails)
                return Show(caption, text, null, null);
            Text = caption;
            TextBox details = new TextBox { Location = new Point(12, 12), Size = new Size(TextWidth, 120), Multiline = true,
                ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = text };
            // The text box ends at 12 + 120 = 132, so the client area is 444 by 179.
            ClientSize = new Size(TextWidth + 24, details.Bottom + 47);
            return Show(new List<Control> { details });
        }

        public DialogResult Show(string caption, string text, string linkText, string url)
        {
            Text = caption;
            Label message = new Label { Location = new Point(12, 12), AutoSize = true, MaximumSize = new Size(TextWidth, 0), Text = text };
            List<Control> controls = new List<Control> { message };
            // The height is measured with the text wrapped at 420 pixels instead of being read
            // from the label, e.g. a three-line text at 15 pixels a line ends near 57.
            int bottom = message.Top + message.GetPreferredSize(new Size(TextWidth, 0)).Height;
            // Without link text no link is added and url is never used.
            if (!string.IsNullOrEmpty(linkText))
            {
                LinkLabel link = new LinkLabel { Location = new Point(12, bottom + 12), AutoSize = true, Text = linkText };
                link.LinkClicked += (s, e) => NetUtils.OpenUrlInBrowser(url);
                controls.Add(link);
                bottom = link.Bottom;
            }
            // Here the strip under the last control is 59 pixels, against 47 under the details
            // box.
            ClientSize = new Size(TextWidth + 24, bottom + 59);
            return Show(controls);
        }
    }
}
