/*
 * Reloads the options dialog's localized list and combo contents when the culture changes or
 * before control values are set, and rebuilds the ordered list of file-name parts. SetCulture
 * first lets the base class apply the culture. It then refreshes combos and layout and writes the
 * current part order as a string. LoadNamePattern parses that string and refills the list with
 * clones of six template items, each checked from the provider. The ItemChecked handler is
 * detached for the whole rebuild.
 */
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FreeAllDownload
{
  public partial class OptionsForm : OptionsFormBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetCulture(string culture)
    {
      base.SetCulture(culture);
      OptionsForm.BuildSeparatorMap();
      this.LoadProfileItems();
      this.LoadProxyCombo();
      this.LoadDateFormat();
      this.LoadClearHistoryCombo();
      this.LoadCookiePolicyCombo();
      this.LoadUpdateCheckSettings();
      // Subscription links are set up only once a provider is assigned.
      if (this.provider != null)
        this.SetupSubscriptionLinks();
      this.hintLabel.Text = this.parent.Text;
      this.TertiaryIconButton.AdjustSize();
      // Init may leave the helper uninitialized, so the DPI adjustment below checks the flag again
      // rather than assuming Init succeeded.
      if (!this.layoutHelper.Initialized)
        this.layoutHelper.Init(this);
      if (this.layoutHelper.Initialized)
        this.layoutHelper.AdjustOnDpiChange();
      // Passes false only for the exact culture string "ru"; every other value, including regional
      // variants, passes true.
      this.LayoutPanelControls(culture != "ru");
      // Detached so that clearing, cloning and re-adding checked items does not run
      // OnListItemChecked until the list is consistent again.
      this.PresetList.ItemChecked -= new ItemCheckedEventHandler(this.OnListItemChecked);
      // Captures the user's current order before the list is cleared, so the rebuild keeps it.
      // Items with a null Tag are skipped; tags 0, 1, 4 become "0", the separator, "1", the
      // separator, "4".
      string str = "";
      foreach (ListViewItem listViewItem in this.PresetList.Items)
      {
        if (listViewItem.Tag != null)
          str = str + (!string.IsNullOrEmpty(str) ? StringTable.StringResources2.N1mX7xnWqy(58506) : "") + (int) listViewItem.Tag;
      }
      this.LoadNamePattern(str);
      // Gives each rebuilt clone the text of its matching template item, so the visible names
      // follow the new culture.
      foreach (ListViewItem listViewItem in this.PresetList.Items)
      {
        switch ((OptionsForm.NamePart) listViewItem.Tag)
        {
          case OptionsForm.NamePart.Numbering:
            listViewItem.Text = this.FirstListItem.Text;
            continue;
          case OptionsForm.NamePart.Title:
            listViewItem.Text = this.ListItemMiddle.Text;
            continue;
          case OptionsForm.NamePart.DownloadDate:
            listViewItem.Text = this.ListItemSecondary.Text;
            continue;
          case OptionsForm.NamePart.UploadDate:
            listViewItem.Text = this.FourthListItem.Text;
            continue;
          case OptionsForm.NamePart.Author:
            listViewItem.Text = this.FifthListItem.Text;
            continue;
          case OptionsForm.NamePart.ResolutionStandard:
            listViewItem.Text = this.ListItemLast.Text;
            continue;
          default:
            continue;
        }
      }
      this.PresetList.ItemChecked += new ItemCheckedEventHandler(this.OnListItemChecked);
    }

    /// <summary>
    /// Refills the same combos as SetCulture, plus the video-site combo, but leaves the name-part
    /// list and layout untouched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeSetControlValues()
    {
      OptionsForm.logger.Debug("BeforeSetControlValues");
      this.LoadProfileItems();
      this.LoadProxyCombo();
      this.LoadClearHistoryCombo();
      this.ResetVideoSiteCombo();
      this.LoadCookiePolicyCombo();
      this.LoadUpdateCheckSettings();
      OptionsForm.logger.Debug("BeforeSetControlValues done");
    }

    /// <summary>
    /// Rebuilds the name-part list from the NamePart values (e.g. 0, 1, 4, 5, 2, 3) joined by the
    /// separator RememberControlValues writes. The list is filled with clones of the template
    /// items, so those templates stay detached and keep the current texts.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadNamePattern(string e)
    {
      this.PresetList.BeginUpdate();
      this.PresetList.Items.Clear();
      // RemoveEmptyEntries drops doubled separators. A result with any count other than six falls
      // back to the default order 0, 1, 4, 5, 2, 3.
      string[] strArray = e.Split(new string[] { StringTable.StringResources2.N1mX7xnWqy(58506) }, StringSplitOptions.RemoveEmptyEntries);
      if (strArray.Length != 6)
        strArray = new string[6]{ "0", "1", "4", "5", "2", "3" };
      foreach (string s in strArray)
      {
        // A non-numeric entry makes int.Parse throw, and the empty catch skips it, so the list can
        // end up with fewer than six items. Numbers outside the enum cases are skipped the same
        // way.
        try
        {
          switch ((OptionsForm.NamePart) int.Parse(s))
          {
            case OptionsForm.NamePart.Numbering:
              // The template's Checked state is set from the stored setting before cloning, so the
              // clone in the list carries it.
              this.FirstListItem.Checked = this.provider.getBool(Main.PropertyNames.EnumerateOutputFileNames.ToString());
              this.PresetList.Items.Add(this.FirstListItem.Clone() as ListViewItem);
              continue;
            case OptionsForm.NamePart.Title:
              this.ListItemMiddle.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeOriginalFileName.ToString());
              this.PresetList.Items.Add(this.ListItemMiddle.Clone() as ListViewItem);
              continue;
            case OptionsForm.NamePart.DownloadDate:
              this.ListItemSecondary.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeDownloadDate.ToString());
              this.PresetList.Items.Add(this.ListItemSecondary.Clone() as ListViewItem);
              continue;
            case OptionsForm.NamePart.UploadDate:
              this.FourthListItem.Checked = this.provider.getBool(AlnoZa.AppFxApi.Defs.PN.IncludeUploadDate.ToString());
              this.PresetList.Items.Add(this.FourthListItem.Clone() as ListViewItem);
              continue;
            case OptionsForm.NamePart.Author:
              this.FifthListItem.Checked = this.provider.getBool(Main.PropertyNames.IncludeAuthorName.ToString());
              this.PresetList.Items.Add(this.FifthListItem.Clone() as ListViewItem);
              continue;
            case OptionsForm.NamePart.ResolutionStandard:
              this.ListItemLast.Checked = this.provider.getBool(Main.PropertyNames.IncludeResolutionStandard.ToString());
              this.PresetList.Items.Add(this.ListItemLast.Clone() as ListViewItem);
              continue;
            default:
              continue;
          }
        }
        catch (Exception ex)
        {
        }
      }
      // Pairs with BeginUpdate so the list repaints once after all items are added.
      this.PresetList.EndUpdate();
    }
  }
}
