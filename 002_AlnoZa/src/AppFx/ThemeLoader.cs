using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>The look of a program's main window.</summary>
    public class ThemeLoader
    {
        private readonly Form form;

        public ThemeLoader(Form form)
        {
            this.form = form;
        }

        /// <summary>True when the window draws its own frame (no system border).</summary>
        public bool IsBorderless
        {
            get { return form.FormBorderStyle == FormBorderStyle.None; }
        }
    }
}
