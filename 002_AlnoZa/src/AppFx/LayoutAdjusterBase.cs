using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Places a window's controls again for the screen resolution (DPI) and the language: Init
    /// once, then Adjust or its steps. A window's own adjuster overrides the steps.
    /// </summary>
    public class LayoutAdjusterBase
    {
        public bool Initialized { get; private set; }

        /// <summary>Records the window's layout; the adjustments are made from it.</summary>
        public virtual void Init(Form form = null)
        {
            Initialized = true;
        }

        public virtual void Adjust(bool borderless, bool cultureChanged)
        {
        }

        public virtual void AdjustOnCultureChange(bool borderless)
        {
        }

        public virtual void AdjustOnDpiChange()
        {
        }

        /// <summary>The adjustment that only the program of this id needs.</summary>
        public virtual void AdjustOnDpiChange(string programId)
        {
        }

        /// <summary>A value of the adjusted layout, by index; null when there is none.</summary>
        public virtual object Get(int index)
        {
            return null;
        }
    }
}
