using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// A plug-in that adds a job to a program's main window: the window initialises it, sends it
    /// actions and asks it for values.
    /// </summary>
    public interface IAppExtender
    {
        void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey);

        object DoAction(Defs.ACT action, Form form, object obj1, object obj2, object obj3 = null);

        /// <summary>The action by its name in Defs.ACT.</summary>
        object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null);

        object Get(Defs.PN name);
    }
}
