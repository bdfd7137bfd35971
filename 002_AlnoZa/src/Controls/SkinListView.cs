using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A ListView whose BackgroundImage is shown only while DrawBackgroundImage is set.
    /// </summary>
    public class SkinListView : ListView
    {
        private Image backgroundImage;
        private bool drawBackgroundImage;

        public bool DrawBackgroundImage
        {
            get { return drawBackgroundImage; }
            set
            {
                drawBackgroundImage = value;
                base.BackgroundImage = value ? backgroundImage : null;
            }
        }

        public override Image BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                backgroundImage = value;
                base.BackgroundImage = drawBackgroundImage ? value : null;
            }
        }
    }
}
