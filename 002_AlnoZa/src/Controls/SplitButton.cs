using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A button with a drop-down arrow at its right end: a click on the arrow opens the button's
    /// ContextMenuStrip under it, a click elsewhere is an ordinary Click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int ArrowWidth = 16;
        private bool menuShown;

        private Rectangle ArrowBounds
        {
            get { return new Rectangle(Width - ArrowWidth - 2, 2, ArrowWidth, Height - 4); }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            menuShown = e.Button == MouseButtons.Left && ContextMenuStrip != null && ArrowBounds.Contains(e.Location);
            if (menuShown)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseDown(e);
        }

        // The window still reports the press on the arrow as a click when the mouse is released.
        protected override void OnClick(System.EventArgs e)
        {
            if (!menuShown)
                base.OnClick(e);
            menuShown = false;
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Rectangle r = ArrowBounds;
            int x = r.X + r.Width / 2 - 3, y = r.Y + r.Height / 2 - 1;
            pevent.Graphics.DrawLine(SystemPens.ControlDark, r.X, r.Y + 2, r.X, r.Bottom - 2);
            pevent.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new Point[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
        }
    }
}
