using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The text box a list is searched with. Its owner reads Text and does the searching.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
