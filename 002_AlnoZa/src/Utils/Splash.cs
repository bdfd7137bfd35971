using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>The start-up picture: a borderless window in the middle of the screen, shown while the main window loads.</summary>
    public class Splash : Form
    {
        private Splash(string title, Bitmap picture)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackgroundImage = picture;
            ClientSize = picture.Size;
        }

        /// <summary>Shows the picture at once (no message loop runs yet) and returns the window; Close ends it.</summary>
        public static Splash ShowSplash(string title, Bitmap picture)
        {
            Splash splash = new Splash(title, picture);
            splash.Show();
            splash.Refresh();
            return splash;
        }
    }
}
