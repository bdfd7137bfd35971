using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The program's language: the culture chosen (kept in the settings, applied to the UI thread)
    /// and the windows that change with it.
    /// </summary>
    public class LocalizationManager : ILocalizedFormList
    {
        /// <summary>The language the texts are written in, which every program has.</summary>
        private const string NeutralLanguage = "en-US";
        private const string LanguagePN = "Language";

        private readonly PropsProvider provider;
        private readonly List<LocalizableForm> forms = new List<LocalizableForm>();

        /// <summary>
        /// Reads the chosen culture from the settings and applies it; with none chosen, the system's
        /// when the texts exist in it, else the neutral one.
        /// </summary>
        public LocalizationManager(PropsProvider provider)
        {
            this.provider = provider;
            string systemCulture = Thread.CurrentThread.CurrentUICulture.Name;
            provider.addStorableValue(LanguagePN, GetAvailableLanguages(null).Contains(systemCulture) ? systemCulture : NeutralLanguage);
            CurrentCulture = provider.getString(LanguagePN);
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(CurrentCulture);
        }

        public string CurrentCulture { get; private set; }

        public void Add(LocalizableForm form)
        {
            forms.Add(form);
        }

        /// <summary>Makes culture the UI culture and has every window put its texts again.</summary>
        public void ApplyCultureForAll(string culture)
        {
            CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
            foreach (LocalizableForm form in forms)
            {
                form.BeforeSetCulture();
                form.SetCulture(culture);
            }
        }

        /// <summary>Keeps the current culture in the settings.</summary>
        public void WriteCurrentCulture()
        {
            provider.set(LanguagePN, CurrentCulture);
        }

        /// <summary>
        /// The cultures the texts of assembly (null: the framework's) exist in: the neutral one and
        /// each satellite assembly beside it.
        /// </summary>
        public static IList<string> GetAvailableLanguages(Assembly assembly)
        {
            if (assembly == null)
                assembly = typeof(CommonData).Assembly;
            List<string> languages = new List<string> { NeutralLanguage };
            string satellite = assembly.GetName().Name + ".resources.dll";
            foreach (string folder in Directory.GetDirectories(Path.GetDirectoryName(assembly.Location)))
            {
                if (File.Exists(Path.Combine(folder, satellite)))
                    languages.Add(Path.GetFileName(folder));
            }
            return languages;
        }
    }
}
