/*
 * Sets up the controls of an options dialog built on a shared options form base, then fills its
 * combo boxes from stored settings read through a provider. InitializeControls loads button images
 * from the form's resources, builds six named and tagged list items, and places four labels around
 * the preset list, which the selection handler colours. The fill methods clear a combo, add
 * entries from presets, property pairs or fixed texts, and pick a valid index.
 * FillAdvancedVideoPresets returns without change while presets or provider is null.
 */
namespace FreeAllDownload
{
    public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
    {
        private void InitializeControls()
        {
            PrimaryIconButton.ImageNorm = (System.Drawing.Image)GetResourceImage("OKDis");
            PrimaryIconButton.ImageOver = (System.Drawing.Image)GetResourceImage(StringTable.StringResources2.N1mX7xnWqy(44290));
            SecondaryIconButton.ImageNorm = (System.Drawing.Image)GetResourceImage(StringTable.StringResources2.N1mX7xnWqy(44312));
            SecondaryIconButton.ImageOver = (System.Drawing.Image)GetResourceImage(StringTable.StringResources2.N1mX7xnWqy(44320));
            TertiaryIconButton.ImageNorm = (System.Drawing.Image)GetResourceImage("CancelDis");

            PresetList.Items.Clear();
            // Removing the handler before adding it keeps it attached once, even if
            // InitializeControls runs more than once.
            PresetList.SelectedIndexChanged -= new System.EventHandler(OnListSelectionChanged);
            PresetList.SelectedIndexChanged += new System.EventHandler(OnListSelectionChanged);

            FirstListItem = new System.Windows.Forms.ListViewItem(GetNumberText());
            FirstListItem.Name = "Label_Language";
            ListItemMiddle = new System.Windows.Forms.ListViewItem(GetTitleText());
            ListItemMiddle.Name = "Ls";
            FifthListItem = new System.Windows.Forms.ListViewItem(GetAuthorText());
            FifthListItem.Name = StringTable.StringResources2.N1mX7xnWqy(44414);
            ListItemLast = new System.Windows.Forms.ListViewItem(GetResolutionText());
            ListItemLast.Name = "Label_Options";
            ListItemSecondary = new System.Windows.Forms.ListViewItem(GetDownloadDateText());
            ListItemSecondary.Name = "Label_Location";
            FourthListItem = new System.Windows.Forms.ListViewItem(GetUploadDateText());
            FourthListItem.Name = "Label_AddingPresetsToTheEnd";

            // Each tag holds an index that is separate from the creation order; for example, the
            // author item is created third but gets 4.
            FirstListItem.Tag = 0;
            ListItemMiddle.Tag = 1;
            FifthListItem.Tag = 4;
            ListItemLast.Tag = 5;
            ListItemSecondary.Tag = 2;
            FourthListItem.Tag = 3;

            // The labels sit along the list's edges: status and subtitle at its top-left corner,
            // the footer on its last pixel row, and the title on its last pixel column. A list at
            // top 10 with height 100 puts the footer at y 109.
            StatusLabel.Location = PresetList.Location;
            FooterLabel.Location = new System.Drawing.Point(PresetList.Left, PresetList.Top + PresetList.Height - 1);
            SubtitleLabel.Location = PresetList.Location;
            TitleLabel.Location = new System.Drawing.Point(PresetList.Left + PresetList.Width - 1, PresetList.Top);

            // Calling the handler directly applies the colours now instead of at the first
            // selection; it reads neither sender nor args, so null is accepted.
            OnListSelectionChanged(PresetList, null);
            HintTooltip.SetToolTip(ShowHintCheck, GetCookiesHintText());
            // Setting the maximum to decimal.MaxValue leaves the count with no practical upper
            // limit.
            MaxCountUpDown.Maximum = decimal.MaxValue;
        }

        /// <summary>
        /// A picture of the form's resources, or null when they have none of that name.
        /// </summary>
        private static object GetResourceImage(string name)
        {
            // A new ComponentResourceManager tied to the OptionsForm type is created on every
            // call, and callers cast the result to an Image.
            return GetResourceObject(new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm)), name);
        }

        // The texts of the name parts, the check box hint and the format sources.
        private static string GetNumberText() { return "Number"; }
        private static string GetTitleText() { return "Title"; }
        private static string GetAuthorText() { return "Author"; }
        private static string GetResolutionText() { return "Resolution"; }
        private static string GetDownloadDateText() { return "Download date"; }
        private static string GetUploadDateText() { return "Upload date"; }
        private static string GetCookiesHintText() { return "Sends the browser's cookies with each request"; }
        private static string GetBestQualityText() { return "Best quality"; }
        private static string GetSmallestSizeText() { return "Smallest size"; }

        private void OnListSelectionChanged(object sender, System.EventArgs e)
        {
            // The same four colours are set whatever is selected, so the handler's outcome never
            // depends on the selection.
            StatusLabel.BackColor = DisabledBorderColor;
            FooterLabel.BackColor = HoverBackColor;
            SubtitleLabel.BackColor = BorderColor;
            TitleLabel.BackColor = BorderColor;
        }

        public void FillAdvancedVideoPresets()
        {
            if (presets == null)
            {
                return;
            }
            if (provider == null)
            {
                return;
            }

            LastIndexCombo.Items.Clear();
            System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(StringTable.StringResources2.N1mX7xnWqy(44576), typeof(AlnoZa.Resources.CommonData).Assembly);

            // Presets in the category named "CommonCategory" are left out while the stored last
            // preset index is above zero. The others are shown under their localized name, or
            // under their raw name when the lookup gives null or empty.
            foreach (AlnoZa.Presets.Preset preset in presets)
            {
                if (preset.Category.ToString() == "CommonCategory" && provider.getInt(AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString()) > 0)
                {
                    continue;
                }
                string text = resourceManager.GetString(preset.Name);
                LastIndexCombo.Items.Add(string.IsNullOrEmpty(text) ? preset.Name : text);
            }

            int quality = provider.getInt(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString());
            // The stored quality is used as the index only while it is below the item count. With
            // 3 items, quality 1 selects item 1, quality 5 falls back to 0, and an empty list
            // gives -1.
            LastIndexCombo.SelectedIndex = LastIndexCombo.Items.Count > 0 && quality < LastIndexCombo.Items.Count ? quality : LastIndexCombo.Items.Count > 0 ? 0 : -1;
        }

        protected override System.Windows.Forms.ComboBox GetLanguageCombo()
        {
            return (LanguageCombo);
        }

        protected override System.Windows.Forms.ComboBox GetLogLevelCombo()
        {
            return (LogLevelCombo);
        }

        private void LoadDateFormat()
        {
            // The stored date format is read, or the default format when none is stored.
            string format = provider.@get<string>(Main.PropertyNames.DateFormat.ToString(), Main.DEFAULT_DATE_FORMAT);
            DateFormatCombo.Items.Clear();
            DateFormatCombo.Items.AddRange(DefaultFormats);
            int index = DateFormatCombo.Items.IndexOf(format);
            // A stored format that is not among DefaultFormats falls back to the default's
            // position; if that is missing too, the index stays -1 and nothing is selected.
            if (index < 0)
            {
                index = DateFormatCombo.Items.IndexOf(Main.DEFAULT_DATE_FORMAT);
            }
            DateFormatCombo.SelectedIndex = index;
        }

        private void LayoutControls()
        {
            // Each control is placed to the right of its neighbour with a fixed gap; a check box
            // at left 12 with width 80 puts the next control at 122. RefreshControlStates runs
            // last, after every position is set.
            EnableShadowCheck.Left = EnableOutlineCheck.Left + EnableOutlineCheck.Width + 30;
            OutlineSizeUpDown.Left = DelayLabel.Left + DelayLabel.Width + 20;
            ShadowSizeUpDown.Left = OffsetLabel.Left + OffsetLabel.Width + 20;
            SpacingUpDown.Left = EnableSubtitleCheck.Left + EnableSubtitleCheck.Width + 20;
            EncodingCombo.Left = ThresholdLabel.Left + ThresholdLabel.Width + 10;
            SecondaryActionButton.Width = 186;
            PrimaryActionButton.Width = 186;
            MarginUpDown.Left = CaptionLabel.Left + CaptionLabel.Width + 24;
            RefreshControlStates();
        }

        private void LoadProfileItems()
        {
            // The selection is saved before clearing, because Items.Clear resets it.
            int selectedIndex = ProfileCombo.SelectedIndex;
            ProfileCombo.Items.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, string> pair in PropertyValues)
            {
                // Each entry keeps the pair's key as its name, and its text joins the key and the
                // value with two resource strings.
                ProfileCombo.Items.Add(new AlnoZa.Utils.NamedStr(pair.Key, string.Concat(pair.Key, StringTable.StringResources2.N1mX7xnWqy(44538), pair.Value, StringTable.StringResources2.N1mX7xnWqy(44546))));
            }
            // The saved index is kept only if it is above zero and still in range; otherwise the
            // first item is chosen, or -1 when there are none. A saved index of 3 with two items
            // gives 0.
            ProfileCombo.SelectedIndex = selectedIndex > 0 && ProfileCombo.Items.Count > selectedIndex ? selectedIndex : ProfileCombo.Items.Count > 0 ? 0 : -1;
        }

        private string FormatPresetName(AlnoZa.Presets.Preset preset)
        {
            string name = preset.Name;
            // The name and description are joined as "name - description".
            return string.Format("{0} - {1}", name, preset.Description);
        }

        private void LoadProviders()
        {
            ProviderCombo.Items.Clear();
            ProviderCombo.Items.Add(GetBestQualityText());
            ProviderCombo.Items.Add(GetSmallestSizeText());
            ProviderCombo.Items.Add(GetPreferVideoFormatText());
            // The third entry is selected and the combo is disabled, so the choice is shown but
            // can't be changed.
            ProviderCombo.SelectedIndex = 2;
            ProviderCombo.Enabled = false;
        }
    }
}
