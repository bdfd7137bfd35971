using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A window that changes language with its program (see LocalizationManager): BeforeSetCulture,
    /// then SetCulture, which a window overrides to put its texts again.
    /// </summary>
    public class LocalizableForm : Form
    {
        private Graphics graphics;

        /// <summary>The horizontal resolution the window is drawn at: 96 at 100%.</summary>
        public float dpiX
        {
            get { return GetGraphics().DpiX; }
        }

        public virtual void BeforeSetCulture()
        {
        }

        public virtual void SetCulture(string culture)
        {
        }

        /// <summary>The window's graphics, for measuring texts.</summary>
        protected Graphics GetGraphics()
        {
            return graphics ?? (graphics = CreateGraphics());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && graphics != null)
                graphics.Dispose();
            base.Dispose(disposing);
        }
    }
}
