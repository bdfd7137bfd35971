using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>The program's product name, as its assembly gives it.</summary>
        public static string ApplicationName
        {
            get { return Application.ProductName; }
        }
    }
}
