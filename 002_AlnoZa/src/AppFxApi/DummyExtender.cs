using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>The extender of a program that has none: it does nothing and knows no value.</summary>
    public class DummyExtender : IAppExtender
    {
        public void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
        {
        }

        public object DoAction(Defs.ACT action, Form form, object obj1, object obj2, object obj3 = null)
        {
            return null;
        }

        public object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null)
        {
            return null;
        }

        public object Get(Defs.PN name)
        {
            return null;
        }
    }
}
