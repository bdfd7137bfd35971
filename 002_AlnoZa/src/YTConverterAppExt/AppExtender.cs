using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace AlnoZa.YTConverterAppExt
{
    /// <summary>
    /// The base of the converters' extenders: it keeps what the main window gives it (log, window,
    /// settings), and on ModifyForm (Defs.ACT.ModifyForm, with the presets) finds the window's
    /// controls it works with: the combos "cmbCategory" and "cmbPreset" and the button "btnPaste".
    /// </summary>
    public class AppExtender : IAppExtender
    {
        protected ILogWriter Log;
        protected Form parentMainForm;
        protected PropsProvider provider;
        protected PresetCollection presets;
        protected bool firstTimeModifyFormCall = true;
        protected ComboBox cmbCategory;
        protected ComboBox cmbPreset;
        protected Control btnPaste;

        public virtual void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
        {
            Log = log;
            parentMainForm = mainForm;
            provider = (PropsProvider)propsCacheAndProvider;
        }

        public virtual object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null)
        {
            return DoAction(Helper<Defs.ACT>.StringToEnum(action), form, obj1, obj2, obj3);
        }

        public virtual object DoAction(Defs.ACT action, Form form, object obj1, object obj2, object obj3 = null)
        {
            if (action == Defs.ACT.ModifyForm)
            {
                presets = obj1 as PresetCollection;
                ModifyForm();
            }
            return null;
        }

        public virtual object Get(Defs.PN name)
        {
            return null;
        }

        protected virtual void ModifyForm()
        {
            cmbCategory = parentMainForm.Controls["cmbCategory"] as ComboBox;
            cmbPreset = parentMainForm.Controls["cmbPreset"] as ComboBox;
            btnPaste = parentMainForm.Controls["btnPaste"];
        }
    }
}
