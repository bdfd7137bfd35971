using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The base of a program's options window. ShowModal puts the values of a props provider into
    /// the controls (BeforeSetControlValues, then DoSetControlValues), shows the window and, on
    /// OK, has RememberControlValues save them into the provider. Picking a language in the
    /// language combo raises CultureChanged with its culture name. Log levels in the provider:
    /// 0 off, 1 Fatal ... 6 Trace (GetLogginLevels in that order).
    /// </summary>
    public class OptionsFormBase : LocalizableForm
    {
        private static readonly object[] LogLevels = { "Fatal", "Error", "Warning", "Info", "Debug", "Trace" };

        public event VoidStringDelegate CultureChanged;
        public event EventHandler CheckUpdatesClicked;

        protected PropsProvider provider;
        protected Form parent;

        private readonly List<string> languages = new List<string>();
        private Graphics graphics;

        public OptionsFormBase(Form parent)
        {
            this.parent = parent;
        }

        public DialogResult ShowModal(PropsProvider provider)
        {
            this.provider = provider;
            SetControlValues();
            DialogResult result = ShowDialog(parent);
            if (result == DialogResult.OK)
                RememberControlValues();
            else
                OnFormClosedByCancel();
            return result;
        }

        public virtual void BeforeSetControlValues()
        {
        }

        public virtual void RememberControlValues()
        {
        }

        public virtual void OnFormClosedByCancel()
        {
        }

        protected virtual void DoSetControlValues()
        {
        }

        protected virtual ComboBox GetLanguageCombo()
        {
            return null;
        }

        protected virtual ComboBox GetLogLevelCombo()
        {
            return null;
        }

        /// <summary>Fills the language combo with the languages the program has.</summary>
        protected void Init()
        {
            ComboBox combo = GetLanguageCombo();
            if (combo == null)
                return;
            languages.Clear();
            combo.Items.Clear();
            foreach (string culture in LocalizationManager.GetAvailableLanguages(null))
            {
                languages.Add(culture);
                combo.Items.Add(LocaleUtils.GetLanguageNameNoCountry(culture));
            }
            combo.SelectedIndexChanged += OnLanguageSelected;
        }

        /// <summary>Selects the current language, then puts the provider's values into the controls.</summary>
        protected void SetControlValues()
        {
            ComboBox combo = GetLanguageCombo();
            if (combo != null)
            {
                combo.SelectedIndexChanged -= OnLanguageSelected;
                combo.SelectedIndex = languages.IndexOf(Thread.CurrentThread.CurrentUICulture.Name);
                combo.SelectedIndexChanged += OnLanguageSelected;
            }
            BeforeSetControlValues();
            DoSetControlValues();
        }

        /// <summary>Puts the provider's values into the controls again, e.g. after they changed.</summary>
        protected void UpdateControlValues()
        {
            DoSetControlValues();
        }

        protected object[] GetLogginLevels()
        {
            return LogLevels;
        }

        protected int GetComboIndexByLogLevel(int logLevel)
        {
            return logLevel >= 1 && logLevel <= LogLevels.Length ? logLevel - 1 : -1;
        }

        protected int GetLogLevelFromCombo()
        {
            return GetLogLevelCombo().SelectedIndex + 1;
        }

        protected void OnCheckUpdatesClick()
        {
            if (CheckUpdatesClicked != null)
                CheckUpdatesClicked(this, EventArgs.Empty);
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

        private void OnLanguageSelected(object sender, EventArgs e)
        {
            int index = GetLanguageCombo().SelectedIndex;
            if (index >= 0 && CultureChanged != null)
                CultureChanged(languages[index]);
        }
    }
}
