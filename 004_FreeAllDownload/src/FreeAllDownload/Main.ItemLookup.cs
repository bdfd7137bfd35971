/*
 * Item lookups, size and duration estimates, processing checks and debug logging for the main
 * form's item list, plus a proxy-login prompt that runs on the UI thread. Lookups scan
 * itemView.Items in order and read each item's DliItemInfo from UserData. Sub-items of multi-items
 * are searched only by conversion id, or by id under an already matched parent.
 * EstimateDownloadSizeMb sums durations from GetActiveItems and passes them, with the selected
 * preset's bitrates, to GetEstimatedSize.
 */
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.TroubleShooter;
using FreeAllDownload.Properties;
using Newtonsoft.Json.Linq;
using System.Xml.XPath;
using System.Linq;

namespace FreeAllDownload
{
public partial class Main : BrareniaMain
{
protected override bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
{
bool bOk;
if (base.InvokeRequired)
{
// The ref values go into an array because Invoke can only return them through it. The re-entered
// call on the UI thread writes back into the array, and the values are copied out after Invoke
// returns.
object[] oPrms = { bRememberPasswd, userName, passwd, proxyServer };
Log.Debug("Invoke AskAboutProxyLogin");
bOk = (bool)Invoke(new AskAboutProxyLoginDelegate(AskAboutProxyLogin), oPrms);
bRememberPasswd = (bool)oPrms[0];
userName = (string)oPrms[1];
passwd = (string)oPrms[2];
}
else
{
AuthenticationForm dlg = new AuthenticationForm(this);
// Any dialog result other than Cancel counts as accepted.
bOk = dlg.ShowAuthenticationForm(ref userName, ref passwd, proxyServer, ref bRememberPasswd) != DialogResult.Cancel;
}
return bOk;
}
#region Items and Files
private bool TryFindItemById(UInt64 id, out DliItem item)
{
if (Log.IsDebugEnabled)
Log.Debug("Items.GetDliById() id=" + id + " numItems=" + itemView.Items.Count);
item = null;
IEnumerator enumr = itemView.Items.GetEnumerator();
while (enumr.MoveNext())
{
DliItem itTemp = (DliItem)enumr.Current;
if ((itTemp.UserData as DliItemInfo).Id == id)
{
item = itTemp;
return true;
}
}
return false;
}
private bool TryFindItemByConversionId(UInt64 id, out DliItem dli, out DliItem dliSub)
{
dli = null;
dliSub = null;
DliItemInfo dliInfo;
IEnumerator enumr = itemView.Items.GetEnumerator();
while (enumr.MoveNext())
{
DliItem it = (DliItem)enumr.Current;
dliInfo = it.UserData as DliItemInfo;
if (dliInfo == null)
continue;
// A multi-item is matched only through its sub-items, never its own ConversionId. The inner break
// leaves only the foreach, and the scan then continues. A later multi-item match overwrites dli
// and dliSub until a single-item match stops the loop.
if (it.IsMultiItem && dliInfo.SubItems != null)
{
foreach (DliItem itSub in dliInfo.SubItems)
{
DliItemInfo subDliInfo = itSub.UserData as DliItemInfo;
if (subDliInfo.ConversionId == id)
{
dliSub = itSub;
dli = it;
break;
}
}
continue;
}
else if (dliInfo.ConversionId == id)
{
dli = it;
break;
}
}
return dli != null;
}
/// <summary>
/// Same first-match scan by Id as TryFindItemById, without the debug logging.
/// </summary>
private bool TryLocateItemById(UInt64 id, out DliItem dli)
{
dli = null;
IEnumerator enumr = itemView.Items.GetEnumerator();
while (enumr.MoveNext())
{
DliItem it = (DliItem)enumr.Current;
if ((it.UserData as DliItemInfo).Id == id)
{
dli = it;
return true;
}
}
return false;
}
private bool TryFindItemAndSubItem(UInt64 idDli, UInt64 id, out DliItem dli, out DliItem dliSub)
{
dli = null;
dliSub = null;
//check the list item idDli
IEnumerator enumr = itemView.Items.GetEnumerator();
while (enumr.MoveNext())
{
DliItem itemDli = (DliItem)enumr.Current;
DliItemInfo dliInfo = (DliItemInfo)itemDli.UserData;
if (dliInfo.Id == idDli)
{
dli = itemDli;
// Sub-items are searched only when id > 0. If none matches, dliSub stays null, yet true is still
// returned because the parent matched.
if (dli.IsMultiItem && id > 0)
{
foreach (DliItem itemDliSub in ((DliItemInfo)dli.UserData).SubItems)
{
if (((DliItemInfo)itemDliSub.UserData).Id == id)
{
dliSub = itemDliSub;
break;
}
}
}
return true;
}
}
return false;
}
private IList<DliItem> GetActiveItems()
{
IList<DliItem> returnList = new List<DliItem>();
foreach (DliItem item in itemView.Items)
{
// Every state except Failed, Cancelled and Opening counts as active.
if (item.State != DliItem.ItemState.Failed && item.State != DliItem.ItemState.Cancelled && item.State != DliItem.ItemState.Opening)
returnList.Add(item);
}
return returnList;
}
float EstimateDownloadSizeMb()
{
double dblDuration = 0;
int iAudioBitrate = 0;
int iVideoBitrate = 0;
IEnumerator<DliItem> enumrDli = GetActiveItems().GetEnumerator();
while (enumrDli.MoveNext())
{
DliItem itDli = enumrDli.Current;
dblDuration += itDli.Duration;
}
double dbl;
// With no preset selected, the estimate is 0 whatever the durations.
if (GetSelectedPreset() != null)
{
iAudioBitrate = GetSelectedPreset().AudioBitrate;
iVideoBitrate = GetSelectedPreset().VideoBitrate;
}
else
{
return 0;
}
dbl = GetEstimatedSize(dblDuration, iAudioBitrate, iVideoBitrate);
// E.g. the 14300 from GetEstimatedSize becomes about 13.96.
return (float)(dbl / 1024);
}
public static double GetEstimatedSize(double commonDuration, int audioBitrate, int videoBitrate)
{
double estimatedSize = 0;
// Each bitrate is divided by 8 and gets 1 added. Example: 100 duration, audio 128, video 1000
// gives 100 × (16 + 1 + 125 + 1) = 14300.
estimatedSize = commonDuration * (audioBitrate / 8.0 + 1 + videoBitrate/ 8.0 + 1);
return estimatedSize;
}
#endregion
#region Logs
private void LogItems(string sMessage, DliItem item)
{
if (Log.IsDebugEnabled)
{
StringBuilder sBuilder = new StringBuilder();
sBuilder.AppendFormat("Items.LogItems | {0}", sMessage);
// A null item is logged as Id=null instead of being dereferenced.
if (item == null)
sBuilder.AppendFormat(" Id=null");
else
sBuilder.AppendFormat(" Id={0}", (item.UserData as DliItemInfo).Id);
Log.Debug(sBuilder.ToString());
}
}
private void LogCurrentPreset()
{
if (Log.IsDebugEnabled)
{
AlnoZa.Presets.Preset preset = GetSelectedPreset();
if (preset != null)
Log.Debug("Current preset=" + preset.AsString());
}
}
private bool CanProcessItem(DliItem item, bool userStart)
{
// Only Ready, Paused and PreReady items may be processed.
if (item.State != DliItem.ItemState.Ready &&
item.State != DliItem.ItemState.Paused &&
item.State != DliItem.ItemState.PreReady)
return false;
DliItemInfo dliInfo;
if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(item, out dliInfo))
return false;
// A multi-item with no checked sub-items is rejected. The message box appears only when the user
// started the item, so automatic checks fail silently.
if (dliInfo.CheckedSubItems.Count == 0 && item.IsMultiItem)
{
if (userStart)
{
MessageBoxEx.Show(this, String.Format(AlnoZa.YouTubeResources.Strings.STR_VIDEO_HAS_NO_FORMATS,
mediaHandlersManager.AllSupportedHosts), Text,
MessageBoxButtons.OK, MessageBoxIcon.Information);
}
return false;
}
return true;
}
#endregion
double GetSelectedDuration()
{
double res = 0;
if (Log.IsDebugEnabled)
Log.Debug("CalculateDuration() numProc=" + numProc + " numPP=" + numPP + " items.Count=" + itemView.Items.Count);
IEnumerator enumr = itemView.Items.GetEnumerator();
while (enumr.MoveNext())
{
DliItem it = (DliItem)enumr.Current;
// Converting or Failed items still in PendingItems are left out of the total. Items in any other
// state are counted.
if ((it.State == DliItem.ItemState.Converting ||
it.State == DliItem.ItemState.Failed) && PendingItems.Contains(it))
continue;
// A multi-item contributes only its selected videos' duration, not its own Duration.
if (it.IsMultiItem)
res += (it.UserData as DliItemInfo).SelectedVideosDuration;
else
res += it.Duration;
}
return res;
}
}
}
