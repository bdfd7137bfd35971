/*
 * Keeps a download list and a separate list of popular entries as XML files in a folder under the
 * given path, reading them into in-memory lists and writing them back. The constructor works out
 * three file paths and, when a file is missing, tries to move an older folder from an
 * application-data location into place. Loading walks the XML node by node through ReadItems,
 * ReadItem and the detail readers. It keeps only Completed entries as DliItem objects in RootItems
 * and collects the URLs of Ready entries in itemUrls. Saving runs the other way through Save2 and
 * WriteItem, drawing entries from RootItems, Items and the view's item collection. All load
 * methods share the single reader field, and syncRoot serializes Load, LoadFromAlternatePath and
 * Save2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MediaLinkHelpers;

namespace DownloadStorage
{
    internal partial class DownloadListStore
    {
        /// <summary>
        /// Element and attribute names for both XML layouts, all assigned once in the static
        /// constructor; they are typed object but are only ever used as strings, through casts or
        /// the object-taking helpers below.
        /// </summary>
        public static readonly object RootElementName;
        public static readonly object VersionAttributeName;
        public static readonly object ItemElementName;
        public static readonly object GroupElementName;
        public static readonly object MultiItemElementName;
        public static readonly object SizeElementName;
        public static readonly object StatusElementName;
        public static readonly object ProgressElementName;
        public static readonly object FormatElementName;
        public static readonly object CheckedFlagName;
        public static readonly object ExtraElementName;
        public static readonly object VideoCountName;
        public static readonly object CheckedCountName;
        public static readonly object EstimatedSizeName;
        public static readonly object DefaultFormatName;
        public static readonly object KindName;
        public static readonly object StateName;
        public static readonly object StatusName;
        public static readonly object UrlName;
        public static readonly object TitleName;
        public static readonly object DurationName;
        public static readonly object SelectedFormatName;
        public static readonly object ImagePathName;
        public static readonly object OutputFileName;
        public static readonly object CheckedAttributeName;
        public static readonly object LastErrorName;
        public static readonly object LastErrorMessageName;
        public static readonly object DownloadDateName;
        public static readonly object CultureName;
        public static readonly object GroupIdName;
        public static readonly object ImageResourceName;
        public static readonly object CategoryName;

        private object stateLock;

        /// <summary>
        /// Public list: ResetItems clears it, HasCompletedItems scans it, and Save2 writes its
        /// Completed entries when saving the main list.
        /// </summary>
        public List<AlnoZa.Utils.DliItem> Items;

        /// <summary>
        /// Receives the Completed entries parsed by ReadItem; every failed load clears it, and
        /// LoadFromAlternatePath empties it again after copying it to the restore file.
        /// </summary>
        public List<AlnoZa.Utils.DliItem> RootItems;

        /// <summary>
        /// Filled by LoadPrimary through ReadPopularItem and written out entry by entry by
        /// SavePopularItems.
        /// </summary>
        public List<AlnoZa.Utils.MediaFormatHelper.PopularListItem> PopularItems;

        /// <summary>
        /// Set by ReadItem once a Completed entry is read, and cleared by ResetItems and
        /// ClearDownloadFolder; GetHasItems and HasCompletedItems fall back to it when Items gives
        /// no answer.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Shared by all instances and created by the first constructor call; every method that
        /// logs is an instance method, so it is set by the time any of them runs.
        /// </summary>
        private static AlnoZa.Utils.ILogWriter log;

        /// <summary>
        /// Names both the data subfolder and the base of the main and restore list file names.
        /// </summary>
        private static readonly string listBaseName;

        private static readonly string popularBaseName;

        /// <summary>
        /// Written as the version attribute of both root elements; none of the readers checks it.
        /// </summary>
        private static readonly string fileVersion;

        /// <summary>
        /// The folder passed to the constructor combined with listBaseName; it holds all three list
        /// files and any thumbnails WriteItem saves.
        /// </summary>
        private string dataFolder;

        /// <summary>
        /// Main list: read by LoadFromAlternatePath and written by Save2(false).
        /// </summary>
        private string listPath;

        /// <summary>
        /// Popular list: read by LoadPrimary, written by SavePopularItems and returned by
        /// GetListPath.
        /// </summary>
        private string popularListPath;

        /// <summary>
        /// Restore list: read by Load, written by Save2(true) and removed by DeleteListFile.
        /// </summary>
        private string restoreListPath;

        /// <summary>
        /// One reader shared by every load method; each assigns a new one and closes it in its
        /// finally. Load and LoadFromAlternatePath hold syncRoot while using it, but LoadPrimary
        /// does not.
        /// </summary>
        private XmlTextReader reader;

        /// <summary>
        /// Created only in LoadFromAlternatePath and filled by ReadItem with the URLs of Ready
        /// entries; GetItemUrls and JoinItemUrls read it, so that load must have run before either
        /// is called.
        /// </summary>
        private List<string> itemUrls;

        /// <summary>
        /// The view collection passed to the constructor; Save2 writes its entries in reverse
        /// order, stopping short of the selected item.
        /// </summary>
        private AlnoZa.Controls.Dl2View.DliItemCollection itemCollection;

        /// <summary>
        /// Custom format used both to write download dates in WriteItem and to parse them in
        /// ParseDownloadDate, with the invariant culture each way.
        /// </summary>
        private static string dateFormat;

        private object syncRoot;

        /// <summary>
        /// Save2 uses this as the cut-off point when writing entries from itemCollection.
        /// </summary>
        private AlnoZa.Utils.DliItem selectedItem;

        public AlnoZa.Utils.DliItem GetSelectedItem()
        {
            return selectedItem;
        }
        public void SetSelectedItem(AlnoZa.Utils.DliItem item)
        {
            selectedItem = item;
        }
        /// <summary>
        /// True when a Completed entry has been loaded or when Items holds anything at all,
        /// whatever its state.
        /// </summary>
        public bool GetHasItems()
        {
            return loaded
                || (Items != null && Items.Count > 0);
        }
        public void SetLoaded(bool value)
        {
            loaded = value;
        }
        /// <summary>
        /// Returns true on the first Completed entry in Items; otherwise the loaded flag decides.
        /// Example: Items holding one Ready and one Failed entry with loaded false gives false; the
        /// same Items after a load that read a Completed entry gives true.
        /// </summary>
        public bool HasCompletedItems()
        {
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    if (item.State == AlnoZa.Utils.DliItem.ItemState.Completed)
                    {
                        return true;
                    }
                }
            }
            return loaded;
        }
        public void SetLoadedState(bool value)
        {
            loaded = value;
        }
        /// <summary>
        /// Order matters: PrepareEnvironment and the list and lock objects come first, the logger
        /// before any path work because the migration catch blocks log through it, and the paths
        /// before the migration checks that use them.
        /// </summary>
        public DownloadListStore(
            AlnoZa.Controls.Dl2View.DliItemCollection collection,
            string folder)
        {
            PrepareEnvironment();
            stateLock = new object();
            Items = new List<AlnoZa.Utils.DliItem>();
            RootItems = new List<AlnoZa.Utils.DliItem>();
            PopularItems = new List<AlnoZa.Utils.MediaFormatHelper
                .PopularListItem>();
            syncRoot = new object();
            InitializeInstance(this);
            // The logger is named after this type's name and is created only once, for all
            // instances.
            if (log == null)
                log = (AlnoZa.Utils.ILogWriter)AlnoZa.AppFx.Logger.GetLogger(
                    (string)GetMemberName(ToType(typeof(DownloadListStore).TypeHandle)));
            itemCollection = collection;
            // Example: a folder of C:\Data gives dataFolder C:\Data followed by listBaseName; the
            // three list files sit inside it, each named by a base name plus a looked-up suffix.
            dataFolder = (string)CombinePath(folder, listBaseName);
            listPath = (string)CombinePath(
                dataFolder,
                ConcatStrings(listBaseName, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70716)));
            popularListPath = (string)CombinePath(
                dataFolder,
                ConcatStrings(popularBaseName, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70728)));
            // The restore file shares listBaseName with the main list and differs only in its
            // suffix.
            restoreListPath = (string)CombinePath(
                dataFolder,
                ConcatStrings(listBaseName, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70740)));

            // Migration of the main list is tried only when no main list file exists at the new
            // location.
            if (!FileExists(listPath))
            {
                try
                {
                    string appDataFolder = (string)ConcatStrings(
                        AlnoZa.Utils.FileUtils.GetBrareniaPath(
                            AlnoZa.Utils.FileUtils.BrareniaFolderType.AppData,
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70760)),
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70776));

                    // The trimmed folder is used only to get its last path segment, which names
                    // the old subfolder under the application-data location.
                    object trimmed = folder;
                    if (EndsWithText(folder, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70782)))
                    {
                        trimmed = TrimEndChars(
                            folder,
                            ToCharArray2(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70788)));
                    }

                    string folderName = (string)GetFileNameOf((string)trimmed);

                    // The old layout mirrors the new one: the application-data path, then the
                    // folder's last segment, then listBaseName.
                    string oldFolder = (string)CombinePath(
                        CombinePath(appDataFolder, folderName),
                        listBaseName);

                    string oldListPath = (string)CombinePath(
                        oldFolder,
                        ConcatStrings(listBaseName, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70794)));

                    // The whole old folder is moved, so a popular list or thumbnails inside it go
                    // along with the main list. Directory.Move throws if dataFolder already
                    // exists, and the catch below only logs that.
                    if (FileExists(oldListPath))
                    {
                        MoveDirectory(oldFolder, dataFolder);
                    }
                }
                catch (Exception ex)
                {
                    log.Error((string)ConcatStrings(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70806),
                        GetExceptionMessage(ex)));
                }
            }

            // A second migration pass for the popular list, skipped when the popular file is
            // already present, including the case where the first pass has just moved in a folder
            // that holds it.
            if (FileExists(popularListPath))
            {
                return;
            }

            // Same path derivation as above, with its own looked-up pieces; when dataFolder
            // already exists, the move here throws and the failure is only logged.
            try
            {
                string appDataFolder = (string)ConcatStrings(
                    AlnoZa.Utils.FileUtils.GetBrareniaPath(
                        AlnoZa.Utils.FileUtils.BrareniaFolderType.AppData,
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70882)),
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70898));

                object trimmed = folder;
                if (EndsWithText(folder, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70904)))
                {
                    trimmed = TrimEndChars(
                        folder,
                        ToCharArray2(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70910)));
                }

                string folderName = (string)GetFileNameOf((string)trimmed);

                string oldFolder = (string)CombinePath(
                    CombinePath(appDataFolder, folderName),
                    listBaseName);

                string oldPopularPath = (string)CombinePath(
                    oldFolder,
                    ConcatStrings(popularBaseName, StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70916)));

                if (FileExists(oldPopularPath))
                {
                    MoveDirectory(oldFolder, dataFolder);
                }
            }
            catch (Exception ex)
            {
                log.Error((string)ConcatStrings(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(70928),
                    GetExceptionMessage(ex)));
            }
        }
        /// <summary>
        /// Returns the popular list path, the file that LoadPrimary reads and SavePopularItems
        /// writes.
        /// </summary>
        public string GetListPath()
        {
            return popularListPath;
        }
        /// <summary>
        /// The read-only wrapper views the current list object; LoadFromAlternatePath replaces that
        /// object, so a wrapper taken earlier keeps showing the old URLs.
        /// </summary>
        public IList<string> GetItemUrls()
        {
            return itemUrls.AsReadOnly();
        }
        /// <summary>
        /// Joins the URLs with a looked-up separator and returns null when there are none.
        /// string.Concat treats null as empty, so the first URL simply starts the result; example:
        /// [a, b] becomes a, separator, b. An empty first URL leaves the result empty, so no
        /// separator goes before the second.
        /// </summary>
        public string JoinItemUrls()
        {
            string result = null;
            foreach (var url in itemUrls)
            {
                if (!IsNullOrEmpty(result))
                    result = (string)ConcatStrings(
                        result,
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71004));
                result = (string)ConcatStrings(result, url);
            }
            return result;
        }
        /// <summary>
        /// Clears in-memory list state only; PopularItems, itemUrls and the files on disk are left
        /// untouched.
        /// </summary>
        public void ResetItems()
        {
            ClearItems(Items);
            ClearItems(RootItems);
            SetSelectedItem(null);
            loaded = false;
        }
        /// <summary>
        /// Passes dataFolder to FileUtils.EmptyDirectory with a null second argument, then clears
        /// loaded; the in-memory lists are left as they are.
        /// </summary>
        public void ClearDownloadFolder()
        {
            if (log.IsInfoEnabled)
            {
                log.Info(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71010));
            }

            AlnoZa.Utils.FileUtils.EmptyDirectory(dataFolder, (IList<string>)null);
            loaded = false;
        }
        /// <summary>
        /// Reads the restore file into RootItems, doing nothing when the file is missing. RootItems
        /// is not cleared first, so entries are appended to what it already holds; any parse
        /// failure clears it, so a failed load leaves no partial entries behind.
        /// </summary>
        public void Load()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71052));
            }
            if (FileExists(restoreListPath) == false)
            {
                return;
            }
            lock (syncRoot)
            {
                try
                {
                    // A failure to open is only logged; the parsing step below still runs, and the
                    // catches that follow handle its errors.
                    reader = new XmlTextReader(restoreListPath);
                    // With no resolver, external resources referenced by the document are not
                    // fetched.
                    reader.XmlResolver = null;
                }
                catch (Exception ex)
                {
                    if (log.IsWarningEnabled)
                    {
                        log.Warning((string)FormatText(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71104),
                            GetExceptionMessage(ex)));
                    }
                }
                try
                {
                    // Expected layout: the XML declaration, then a root element named
                    // RootElementName, then the entries.
                    ReadXmlDeclaration();
                    ReadStartElement((string)RootElementName);
                    ReadItems();
                }
                catch (XmlException ex)
                {
                    if (log.IsWarningEnabled)
                    {
                        log.Warning((string)FormatText(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71262),
                            GetExceptionMessage(ex)));
                    }
                    // Discards the entries read before the error, together with anything RootItems
                    // held before this call.
                    ClearItems(RootItems);
                }
                catch (Exception ex)
                {
                    if (log.IsWarningEnabled)
                    {
                        log.Warning((string)FormatText(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71420),
                            GetExceptionMessage(ex)));
                    }
                    ClearItems(RootItems);
                }
                finally
                {
                    // Runs on every path, including when opening the reader failed.
                    CloseReader(reader);
                }
            }
        }
        /// <summary>
        /// Rebuilds PopularItems from the popular file without taking syncRoot. The root element
        /// and each entry share ItemElementName, matching what SavePopularItems writes; only
        /// element nodes are checked, so end tags, whitespace, text and comments all pass.
        /// </summary>
        public void LoadPrimary()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71542));
            }
            if (FileExists(popularListPath) == false)
            {
                return;
            }
            try
            {
                reader = new XmlTextReader(popularListPath);
                reader.XmlResolver = null;
            }
            catch (Exception ex)
            {
                if (log.IsWarningEnabled)
                {
                    log.Warning((string)FormatText(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71594),
                        GetExceptionMessage(ex)));
                }
            }
            try
            {
                // Cleared inside the try, before the declaration check, so the list is reset even
                // when the file then turns out to be invalid.
                ClearPopularItemList(PopularItems);

                ReadXmlDeclaration();
                ReadStartElement((string)ItemElementName);

                // Any element other than an entry aborts the load with an XmlException.
                while (ReadNode(reader))
                {
                    XmlNodeType nodeType = GetNodeType(reader);
                    if (nodeType == XmlNodeType.Element)
                    {
                        if (EqualsText(GetNodeName(reader), ItemElementName))
                        {
                            ReadPopularItem();
                        }
                        else
                        {
                            throw new XmlException((string)ConcatStrings(
                                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71752),
                                GetNodeName(reader)));
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                if (log.IsWarningEnabled)
                {
                    log.Warning((string)FormatText(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71806),
                        GetExceptionMessage(ex)));
                }
                ClearItems(RootItems);
            }
            catch (Exception ex)
            {
                if (log.IsWarningEnabled)
                {
                    log.Warning((string)FormatText(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(71964),
                        GetExceptionMessage(ex)));
                }
                ClearItems(RootItems);
            }
            finally
            {
                CloseReader(reader);
            }
        }
        /// <summary>
        /// Turns the main list into the restore file. It parses listPath, sets itemUrls to the URLs
        /// of Ready entries, and writes the Completed entries now in RootItems to restoreListPath
        /// via Save2(true). It then empties RootItems again. Unlike Load there is no existence
        /// check, so a missing file shows up as a failure that is logged.
        /// </summary>
        public void LoadFromAlternatePath()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72086));
            }
            lock (syncRoot)
            {
                try
                {
                    reader = new XmlTextReader(listPath);
                    reader.XmlResolver = null;
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error((string)FormatText(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72138),
                            GetExceptionMessage(ex)));
                    }
                }
                try
                {
                    // A fresh list on each call, so URLs from an earlier call do not pile up.
                    itemUrls = new List<string>();

                    ClearItems(RootItems);
                    ReadXmlDeclaration();
                    ReadStartElement((string)RootElementName);
                    ReadItems();
                    // Save2 takes syncRoot again; Monitor locks are reentrant on the same thread,
                    // so this nested lock does not block.
                    Save2(true);
                    // RootItems is only a staging list here, and it ends empty whether or not the
                    // save succeeded, because Save2 catches its own errors.
                    ClearItems(RootItems);
                }
                catch (XmlException ex)
                {
                    if (log.IsWarningEnabled)
                    {
                        log.Warning((string)FormatText(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72296),
                            GetExceptionMessage(ex)));
                    }
                    ClearItems(RootItems);
                }
                catch
                {
                    if (log.IsWarningEnabled)
                    {
                        log.Warning(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72454));
                    }
                    ClearItems(RootItems);
                }
                finally
                {
                    CloseReader(reader);
                }
            }
        }
        /// <summary>
        /// The very first node must be the XML declaration; a file that starts with anything else,
        /// such as a comment, is rejected.
        /// </summary>
        private void ReadXmlDeclaration()
        {
            ReadNode(reader);
            if (GetNodeType(reader) != XmlNodeType.XmlDeclaration)
                throw new XmlException(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72536));
        }
        /// <summary>
        /// Read moves one node, then IsStartElement skips whitespace, comments and processing
        /// instructions to the next content node before checking that it is a start tag with
        /// exactly this name.
        /// </summary>
        private void ReadStartElement(string name)
        {
            ReadNode(reader);
            if (!IsStartElementNamed(reader, name))
            {
                throw new XmlException((string)ConcatStrings(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72598),
                    name));
            }
        }
        /// <summary>
        /// Walks the rest of the document after the root start tag, handing each entry element to
        /// ReadItem. Outer ItemElementName elements are accepted as wrappers and skipped, and end
        /// tags must belong to an entry, a wrapper or the root. Reading goes on to the end of the
        /// file, and the root's end tag must have been seen, so a truncated file throws at the end.
        /// </summary>
        private void ReadItems()
        {
            bool rootClosed = false;
            while (ReadNode(reader))
            {
                XmlNodeType nodeType = GetNodeType(reader);
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        // kind picks the reader: 0 for a single entry and 1 for a playlist with
                        // nested entries; a missing or non-numeric kind parses as 0.
                        if (IsKnownElement((string)GetNodeName(reader)))
                        {
                            int kind;
                            ParseNumber(
                                (string)GetAttributeValue(reader, KindName),
                                out kind);
                            ReadItem(kind);
                        }
                        else if (!EqualsText(GetNodeName(reader), ItemElementName))
                        {
                            throw new XmlException((string)ConcatStrings(
                                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72668),
                                GetNodeName(reader)));
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // An end tag that is not an entry, a wrapper or the root is an error; the
                        // root's end tag only sets the flag, and reading continues.
                        if (!IsKnownElement((string)GetNodeName(reader))
                            && !EqualsText(GetNodeName(reader), ItemElementName))
                        {
                            if (!EqualsText(GetNodeName(reader), RootElementName))
                            {
                                throw new XmlException((string)ConcatStrings(
                                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72722),
                                    GetNodeName(reader)));
                            }
                            rootClosed = true;
                        }
                        break;
                    case XmlNodeType.Comment:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                    // Text, CDATA and any other node type make the file invalid.
                    default:
                        throw new XmlException((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72772),
                            GetNodeType(reader).ToString()));
                }
                // Application.DoEvents after every node lets queued window messages run mid-parse
                // on this thread, so UI handlers can execute while the reader is open and syncRoot
                // is held.
                ProcessPendingEvents();
            }
            if (!rootClosed)
            {
                throw new XmlException(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72818));
            }
        }
        /// <summary>
        /// Only Completed entries become items. A Ready entry contributes just its URL, and for a
        /// playlist its nested entries are consumed so that ReadItems does not see them. Failed and
        /// Cancelled entries return here without an item being created.
        /// </summary>
        private void ReadItem(int kind)
        {
            AlnoZa.Utils.DliItem.ItemState state = ParseItemState(
                (string)GetAttributeValue(reader, StateName));
            if (state == AlnoZa.Utils.DliItem.ItemState.Ready)
            {
                // Adds to itemUrls, which must already exist; only LoadFromAlternatePath creates
                // it.
                itemUrls.Add((string)GetAttributeValue(reader, UrlName));
                if (kind > 0)
                {
                    SkipPlaylistItems();
                }
                return;
            }
            if (state != AlnoZa.Utils.DliItem.ItemState.Completed)
            {
                return;
            }
            // loaded is set before the details are read, so it stays true even if parsing the
            // details then throws.
            SetLoaded(true);
            string url = (string)GetAttributeValue(reader, UrlName);
            AlnoZa.Utils.DliItem item = new AlnoZa.Utils.DliItem(url);
            item.State = state;
            // A kind other than 0 or 1 still yields an item, holding only its URL and state.
            if (kind == 0)
            {
                ReadItemDetails(item, false);
            }
            else if (kind == 1)
            {
                ReadPlaylistItems(item);
            }
            RootItems.Add(item);
        }
        /// <summary>
        /// Builds a PopularListItem from one entry's attributes. Entries whose lower-cased title
        /// contains a looked-up text are skipped. A missing title attribute makes ToLower throw,
        /// which ends the load through LoadPrimary's general catch.
        /// </summary>
        private void ReadPopularItem()
        {
            string url = (string)GetAttributeValue(reader, UrlName);
            string title = (string)GetAttributeValue(reader, TitleName);
            if (ContainsText(
                ToLowerText(title),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72916)))
            {
                return;
            }
            string groupId = (string)GetAttributeValue(reader, GroupIdName);
            string imageResource = (string)GetAttributeValue(reader, ImageResourceName);
            string category = (string)GetAttributeValue(reader, CategoryName);
            uint groupNumber = 0;
            // Missing or unparsable numbers fall back to 0: a group of "12" gives 12, while "x" or
            // an absent attribute gives 0. The category number is then cast through int to the
            // enum, so a number with no named member still becomes an enum value.
            uint.TryParse(groupId, out groupNumber);
            uint categoryNumber = 0;
            uint.TryParse(category, out categoryNumber);
            AlnoZa.Utils.MediaFormatHelper.PopularListItem popularItem =
                new AlnoZa.Utils.MediaFormatHelper.PopularListItem(
                    url,
                    title,
                    groupNumber,
                    (AlnoZa.Utils.MediaFormatHelper.PopularListCategory)(int)categoryNumber,
                    imageResource);
            PopularItems.Add(popularItem);
        }
        /// <summary>
        /// Turns stored date text back into a DateTime, falling back to the current local time.
        /// Null or empty text returns now at once, and text that does not match dateFormat is
        /// logged at debug level and also gives now.
        /// </summary>
        private System.DateTime ParseDownloadDate(string text)
        {
            System.DateTime date;
            System.Globalization.CultureInfo culture;
            if (IsNullOrEmpty(text))
            {
                log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(72938));
                return GetNow();
            }
            date = GetNow();
            culture = (System.Globalization.CultureInfo)GetInvariantCulture();
            // Five plain substring replacements rewrite the text before parsing; each works on the
            // output of the one before, so their order matters.
            text = (string)ReplaceText(text,
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73042),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73048));
            text = (string)ReplaceText(text,
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73054),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73060));
            text = (string)ReplaceText(text,
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73066),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73072));
            text = (string)ReplaceText(text,
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73078),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73084));
            text = (string)ReplaceText(text,
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73090),
                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73096));
            try
            {
                // ParseExact with the invariant culture reverses the ToString call in WriteItem,
                // which uses the same format and culture.
                date = ParseDateExact(
                    text,
                    dateFormat,
                    culture);
            }
            catch (System.Exception ex)
            {
                log.Debug((string)ConcatFour(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73102),
                    text,
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73164),
                    ex.ToString()));
            }
            return date;
        }
        /// <summary>
        /// Copies one entry's attributes onto item and attaches a fresh DliItemInfo as UserData. It
        /// serves both top-level Completed entries and each entry inside a playlist. Only the
        /// playlist case reads the checked flag and takes the entry's state from the file.
        /// </summary>
        private void ReadItemDetails(
            AlnoZa.Utils.DliItem item,
            bool inPlaylist)
        {
            string title = (string)GetAttributeValue(reader, TitleName);
            string duration = (string)GetAttributeValue(reader, DurationName);
            string selectedFormat = (string)GetAttributeValue(reader, SelectedFormatName);
            string downloadDate = (string)GetAttributeValue(reader, DownloadDateName);
            // The culture attribute is read, and its value is discarded.
            GetAttributeValue(reader, CultureName);
            string imagePath = (string)GetAttributeValue(reader, ImagePathName);
            string status = (string)GetAttributeValue(reader, StatusName);
            string outputFile = (string)GetAttributeValue(reader, OutputFileName);
            string lastErrorMessage = (string)GetAttributeValue(reader, LastErrorMessageName);
            string estimatedSize = (string)GetAttributeValue(reader, EstimatedSizeName);
            uint lastError = 0;
            System.TimeSpan length = FromSeconds(0);

            item.Title = title;
            item.EstimatedSize = estimatedSize;
            item.ImagePath = imagePath;
            try
            {
                // TryParse does not throw on bad text, so lastError stays 0 and length becomes
                // TimeSpan.Zero when the attributes are absent or malformed.
                uint.TryParse(
                    (string)GetAttributeValue(reader, LastErrorName),
                    out lastError);
                System.TimeSpan.TryParse(duration, out length);
            }
            catch
            {
            }
            // Whole seconds, truncated: "00:03:25.9" gives 205. This matches WriteItem, which
            // writes FromSeconds(Duration).ToString().
            item.Duration = (int)length.TotalSeconds;
            item.SelectedFormat = selectedFormat;

            AlnoZa.Utils.DliItemInfo info = new AlnoZa.Utils.DliItemInfo();
            info.InfoDetectedSuccessfully = true;
            info.BelongsToPlaylist = inPlaylist;
            info.OutputFileNameAfterDownloading = outputFile;
            info.DownloadDate = ParseDownloadDate(downloadDate);

            if (inPlaylist)
            {
                int isChecked;
                ParseNumber(
                    (string)GetAttributeValue(reader, CheckedAttributeName),
                    out isChecked);
                // Only the exact value 1 counts as checked; "0", "true" or a missing attribute
                // leave the entry unchecked.
                item.Checked = isChecked == 1;
                item.State = ParseItemState(
                    (string)GetAttributeValue(reader, StateName));
            }
            item.Status = status;

            // A Failed entry with no status gets the no-video message, which the next check then
            // marks as fatal.
            if (item.State == AlnoZa.Utils.DliItem.ItemState.Failed
                && IsNullOrEmpty(item.Status))
            {
                item.Status = (string)GetNoVideoMessage();
            }
            // A status equal to any of the three resource messages marks the item as fatally
            // failed, whatever its state. Files written by WriteItem always carry the status
            // attribute, empty when the item had none, so Status is not null here for them.
            if (EqualsText(item.Status, GetNoVideoMessage())
                || EqualsText(item.Status, GetDownloadingErrorMessage())
                || EqualsText(item.Status, GetConversionErrorMessage()))
            {
                item.IsFailedFatally = true;
            }

            info.LastError = lastError;
            info.LastErrorMessage = lastErrorMessage;
            item.UserData = info;
        }
        /// <summary>
        /// Reads the playlist's own attributes, then its nested entries. Each nested entry becomes
        /// a sub-item through ReadItemDetails with inPlaylist true and is added to the playlist's
        /// info. The method returns at the playlist's end tag and passes over the end tags of
        /// nested entries; any other node ends the load with an XmlException.
        /// </summary>
        private void ReadPlaylistItems(AlnoZa.Utils.DliItem playlist)
        {
            AlnoZa.Utils.DliItemInfo info = ReadPlaylistInfo(playlist);
            // An empty element has no end tag to wait for. WriteItem closes elements with
            // WriteFullEndElement, so lists it writes never take this branch; the loop below meets
            // the playlist's end tag directly.
            if (IsEmptyXmlElement(reader))
            {
                return;
            }
            while (ReadNode(reader))
            {
                XmlNodeType nodeType = GetNodeType(reader);
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        {
                            if (!IsKnownElement((string)GetNodeName(reader)))
                            {
                                throw new XmlException((string)ConcatStrings(
                                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73180),
                                    GetNodeName(reader)));
                            }
                            // The sub-item's URL comes from an attribute named by its own
                            // looked-up text, not from UrlName.
                            AlnoZa.Utils.DliItem subItem = new AlnoZa.Utils.DliItem(
                                (string)GetAttributeValue(
                                    reader,
                                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73170)));
                            ReadItemDetails(subItem, true);
                            info.AddSubItem(subItem);
                            break;
                        }
                    case XmlNodeType.Comment:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                    case XmlNodeType.EndElement:
                        if (EqualsExact(GetNodeName(reader), MultiItemElementName))
                        {
                            return;
                        }
                        if (NotEqualsText(GetNodeName(reader), GroupElementName))
                        {
                            throw new XmlException((string)ConcatStrings(
                                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73234),
                                GetNodeName(reader)));
                        }
                        break;
                    default:
                        throw new XmlException((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73284),
                            GetNodeType(reader).ToString()));
                }
                ProcessPendingEvents();
            }
        }
        /// <summary>
        /// Applies the playlist element's attributes to the item and marks it as a playlist. It
        /// returns the new DliItemInfo it attaches as UserData, so the caller can add sub-items to
        /// it.
        /// </summary>
        private AlnoZa.Utils.DliItemInfo ReadPlaylistInfo(
            AlnoZa.Utils.DliItem playlist)
        {
            string title = (string)GetAttributeValue(reader, TitleName);
            string imagePath = (string)GetAttributeValue(reader, ImagePathName);
            string status = (string)GetAttributeValue(reader, StatusName);
            string downloadDate = (string)GetAttributeValue(reader, DownloadDateName);
            GetAttributeValue(reader, CultureName);
            string estimatedSize = (string)GetAttributeValue(reader, EstimatedSizeName);
            string duration = (string)GetAttributeValue(reader, DurationName);
            int videoCount = 0;
            int checkedCount = 0;
            int defaultFormat = 0;
            string outputFile = (string)GetAttributeValue(reader, OutputFileName);
            string selectedFormat = (string)GetAttributeValue(reader, SelectedFormatName);
            string lastErrorMessage = (string)GetAttributeValue(reader, LastErrorMessageName);
            uint lastError = 0;
            System.TimeSpan length = FromSeconds(0);
            try
            {
                // The counts and the default format fall back to 0 on missing or unparsable text.
                uint.TryParse(
                    (string)GetAttributeValue(reader, LastErrorName),
                    out lastError);
                int.TryParse(
                    (string)GetAttributeValue(reader, VideoCountName),
                    out videoCount);
                int.TryParse(
                    (string)GetAttributeValue(reader, CheckedCountName),
                    out checkedCount);
                int.TryParse(
                    (string)GetAttributeValue(reader, DefaultFormatName),
                    out defaultFormat);
                System.TimeSpan.TryParse(duration, out length);
            }
            catch (Exception)
            {
            }

            playlist.Kind = AlnoZa.Utils.DliItem.ItemKind.Playlist;
            playlist.Title = title;
            playlist.VideoCount = videoCount;
            playlist.CheckedVideoCount = checkedCount;
            playlist.Duration = (int)length.TotalSeconds;
            playlist.EstimatedSize = estimatedSize;
            playlist.SelectedFormat = selectedFormat;
            playlist.ImagePath = imagePath;
            // State is read from the file again even though the caller has already set it; both
            // come from the same attribute, and ReadItem reaches this only for Completed entries,
            // so they agree.
            playlist.State = ParseItemState(
                (string)GetAttributeValue(reader, StateName));
            playlist.Status = status;

            if (playlist.State == AlnoZa.Utils.DliItem.ItemState.Failed
                && IsNullOrEmpty(playlist.Status))
            {
                playlist.Status = (string)GetNoVideoMessage();
            }
            if (EqualsText(playlist.Status, GetNoVideoMessage())
                || EqualsText(playlist.Status, GetDownloadingErrorMessage())
                || EqualsText(playlist.Status, GetConversionErrorMessage()))
            {
                playlist.IsFailedFatally = true;
            }

            AlnoZa.Utils.DliItemInfo info = new AlnoZa.Utils.DliItemInfo();
            info.InfoDetectedSuccessfully = true;
            info.BelongsToPlaylist = false;
            info.ItemsReadyToDownload = true;
            // One attribute feeds both the output folder and the output file name.
            info.OutputFolder = outputFile;
            info.OutputFileNameAfterDownloading = outputFile;
            info.LastErrorMessage = lastErrorMessage;
            info.LastError = lastError;
            info.DefaultFormatForPlaylist = defaultFormat;
            info.DownloadDate = ParseDownloadDate(downloadDate);
            playlist.UserData = info;
            return info;
        }
        /// <summary>
        /// Consumes a Ready playlist's nested entries so that ReadItems does not treat them as
        /// top-level ones. Nested start tags must be GroupElementName, and their end tags are
        /// passed over. The first other end tag must carry a looked-up name: meeting it returns,
        /// and anything else throws.
        /// </summary>
        private void SkipPlaylistItems()
        {
            XmlNodeType nodeType;
            while (ReadNode(reader))
            {
                nodeType = GetNodeType(reader);
                if (nodeType == XmlNodeType.Element)
                {
                    if (NotEqualsText(GetNodeName(reader), GroupElementName))
                    {
                        throw new XmlException((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73330),
                            GetNodeName(reader)));
                    }
                    continue;
                }
                switch (nodeType)
                {
                    case XmlNodeType.Comment:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                    case XmlNodeType.EndElement:
                        if (EqualsExact(GetNodeName(reader), GroupElementName))
                        {
                            break;
                        }
                        if (!EqualsExact(
                            GetNodeName(reader),
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73396)))
                        {
                            throw new XmlException((string)ConcatStrings(
                                StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73416),
                                GetNodeName(reader)));
                        }
                        return;
                    default:
                        throw new XmlException((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73482),
                            GetNodeType(reader).ToString()));
                }
            }
        }
        /// <summary>
        /// Case-sensitive comparison with the names of four states; anything else, including null
        /// or another state's name, maps to Ready. Example: "Completed" gives Completed, while
        /// "completed" or "Opening" gives Ready.
        /// </summary>
        private AlnoZa.Utils.DliItem.ItemState ParseItemState(string text)
        {
            if (EqualsText(AlnoZa.Utils.DliItem.ItemState.Ready.ToString(), text))
            {
                return AlnoZa.Utils.DliItem.ItemState.Ready;
            }
            if (EqualsText(AlnoZa.Utils.DliItem.ItemState.Completed.ToString(), text))
            {
                return AlnoZa.Utils.DliItem.ItemState.Completed;
            }
            if (EqualsText(AlnoZa.Utils.DliItem.ItemState.Failed.ToString(), text))
            {
                return AlnoZa.Utils.DliItem.ItemState.Failed;
            }
            if (EqualsText(AlnoZa.Utils.DliItem.ItemState.Cancelled.ToString(), text))
            {
                return AlnoZa.Utils.DliItem.ItemState.Cancelled;
            }

            return AlnoZa.Utils.DliItem.ItemState.Ready;
        }
        /// <summary>
        /// Entry-element test for ReadItems and ReadPlaylistItems: an ordinal, case-sensitive match
        /// against seven names. ItemElementName and RootElementName are not among them, and the
        /// callers handle them separately.
        /// </summary>
        private bool IsKnownElement(string name)
        {
            string[] names = new string[]
            {
                (string)MultiItemElementName,
                (string)SizeElementName,
                (string)StatusElementName,
                (string)ProgressElementName,
                (string)FormatElementName,
                (string)CheckedFlagName,
                (string)GroupElementName
            };
            List<string> list = new List<string>(names);
            return (list.IndexOf(name) != -1);
        }
        /// <summary>
        /// The -1 start value never survives, because TryParse always assigns its output: it gives
        /// 0 for null or non-numeric text, so a missing attribute reads as 0.
        /// </summary>
        private void ParseNumber(string text, out int value)
        {
            value = -1;
            try
            {
                int.TryParse(text, out value);
            }
            catch (Exception)
            {
                throw new XmlException((string)ConcatStrings(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73528),
                    text));
            }
        }
        /// <summary>
        /// Writes the main list; Save2(false) takes in Items and the view collection as well as
        /// RootItems.
        /// </summary>
        public void Save()
        {
            log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73566));
            Save2(false);
            log.Debug(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73622));
        }
        /// <summary>
        /// Removes the restore file; File.Delete does not throw when the file is absent, so only
        /// other failures, such as access errors, get logged.
        /// </summary>
        public void DeleteListFile()
        {
            try
            {
                DeleteFile(restoreListPath);
            }
            catch (Exception)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error((string)ConcatStrings(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73680),
                        restoreListPath));
                }
            }
        }
        /// <summary>
        /// Overwrites the popular file with every entry in PopularItems. If dataFolder cannot be
        /// created, the method logs and returns without writing; write errors are logged rather
        /// than thrown.
        /// </summary>
        public void SavePopularItems()
        {
            if (log.IsInfoEnabled)
            {
                log.Info(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73732));
            }
            if (DirectoryExists(dataFolder) == false)
            {
                try
                {
                    CreateDirectory(dataFolder);
                }
                catch (Exception)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73774),
                            dataFolder));
                    }
                    return;
                }
            }
            try
            {
                // A null encoding makes XmlTextWriter write UTF-8, and creating the writer
                // truncates any existing file at this path.
                XmlTextWriter writer = new XmlTextWriter(
                    popularListPath,
                    null);
                try
                {
                    WriteStartDocument2(writer);
                    // The root and each entry both use ItemElementName, which is the layout
                    // LoadPrimary expects.
                    WriteStartElement2(writer, ItemElementName);
                    WriteAttribute(writer, VersionAttributeName, fileVersion);
                    foreach (AlnoZa.Utils.MediaFormatHelper.PopularListItem popularItem
                        in PopularItems)
                    {
                        WriteStartElement2(writer, ItemElementName);
                        WriteAttribute(writer, UrlName, popularItem.Url);
                        WriteAttribute(writer, TitleName, popularItem.Title);
                        WriteAttribute(writer, GroupIdName, popularItem.GroupId.ToString());
                        WriteAttribute(writer, ImageResourceName, popularItem.ImageResourceName);
                        WriteAttribute(writer, CategoryName, ((int)popularItem.Category).ToString());
                        WriteFullEndElement2(writer);
                    }
                    WriteFullEndElement2(writer);
                    FlushWriter(writer);
                    // The finally below runs even if writing throws, so the writer is disposed and
                    // the file released before the outer catch logs.
                    CloseWriter(writer);
                }
                finally
                {
                    if (writer != null)
                    {
                        DisposeObject(writer);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error((string)ConcatStrings(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73806),
                        GetExceptionMessage(ex)));
                }
            }
            if (log.IsInfoEnabled)
            {
                log.Info(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73866));
            }
        }
        /// <summary>
        /// Writes a list file, creating dataFolder on demand. With restoreList true it writes only
        /// the Completed entries of RootItems to restoreListPath. Otherwise it writes to listPath
        /// the Completed entries of RootItems, then those of Items, then entries taken from
        /// itemCollection. Errors are logged and never thrown.
        /// </summary>
        public void Save2(
            bool restoreList = false)
        {
            if (log.IsInfoEnabled)
            {
                log.Info(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73908));
            }
            if (!DirectoryExists(dataFolder))
            {
                try
                {
                    CreateDirectory(dataFolder);
                }
                catch (Exception)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error((string)ConcatStrings(
                            StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73928),
                            dataFolder));
                    }
                    return;
                }
            }
            try
            {
                lock (syncRoot)
                {
                    // Writing happens under syncRoot, so on another thread it waits for Load or
                    // LoadFromAlternatePath to finish.
                    XmlTextWriter writer = new XmlTextWriter(
                        restoreList ? restoreListPath : listPath,
                        null);
                    try
                    {
                        WriteStartDocument2(writer);
                        WriteStartElement2(writer, RootElementName);
                        WriteAttribute(writer, VersionAttributeName, fileVersion);
                        for (int i = 0; i < GetCount(RootItems); i++)
                        {
                            AlnoZa.Utils.DliItem rootItem = RootItems[i];
                            if (rootItem.State !=
                                AlnoZa.Utils.DliItem.ItemState.Completed)
                            {
                                continue;
                            }
                            // WriteItem only opens the element and writes its attributes; the
                            // caller closes it, and only when WriteItem reports that it wrote
                            // something.
                            if (WriteItem(writer, rootItem))
                            {
                                WriteFullEndElement2(writer);
                            }
                        }
                        if (!restoreList)
                        {
                            for (int i = 0; i < GetCount(Items); i++)
                            {
                                AlnoZa.Utils.DliItem listItem = Items[i];
                                if (listItem.State !=
                                    AlnoZa.Utils.DliItem.ItemState.Completed)
                                {
                                    continue;
                                }
                                if (WriteItem(writer, listItem))
                                {
                                    WriteFullEndElement2(writer);
                                }
                            }
                            // The view collection is walked backwards from just before the
                            // selected item. Example: five entries with the selected one at index
                            // 3 writes indices 2, 1, 0, while no selection writes 4 down to 0. A
                            // selected item missing from the collection gives IndexOf -1 and last
                            // -2, so nothing is written from the view.
                            int last;
                            if (this.GetSelectedItem() != null)
                            {
                                last = itemCollection.IndexOf(this.GetSelectedItem()) - 1;
                            }
                            else
                            {
                                last = itemCollection.Count - 1;
                            }
                            for (int i = last;
                                i >= 0;
                                i--)
                            {
                                AlnoZa.Utils.DliItem collectionItem = itemCollection[i];
                                // Completed entries already written from Items are skipped here so
                                // they do not appear twice; entries of Items in any other state
                                // are written by this loop instead.
                                if (GetCount(Items) > 0 && Items.IndexOf(collectionItem) >= 0 && collectionItem.State == AlnoZa.Utils.DliItem.ItemState.Completed)
                                {
                                    continue;
                                }
                                if (WriteItem(writer, collectionItem))
                                {
                                    WriteFullEndElement2(writer);
                                }
                            }
                        }
                        WriteFullEndElement2(writer);
                        FlushWriter(writer);
                        CloseWriter(writer);
                    }
                    finally
                    {
                        if (writer != null)
                        {
                            DisposeObject(writer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error((string)ConcatStrings(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(73960),
                        GetExceptionMessage(ex)));
                }
            }
            if (log.IsInfoEnabled)
            {
                log.Info(StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74020));
            }
        }
        /// <summary>
        /// Opens one entry element and writes its attributes, returning true when the caller must
        /// close it. Opening items need no item info: they are written as a Ready single entry with
        /// blank image, status and output attributes, so a later load counts only their URL. Other
        /// items need a DliItemInfo from DownloadHelpers.TryGetItemInfo; without one, nothing is
        /// written and false is returned.
        /// </summary>
        private bool WriteItem(
            XmlTextWriter writer,
            AlnoZa.Utils.DliItem item)
        {
            AlnoZa.Utils.DliItemInfo info;
            string fileName;
            string imagePath;
            if (item.State == AlnoZa.Utils.DliItem.ItemState.Opening)
            {
                WriteStartElement2(writer, GroupElementName);
                WriteAttribute(writer, KindName,
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74164));
                WriteAttribute(writer, StateName,
                    AlnoZa.Utils.DliItem.ItemState.Ready.ToString());
                WriteAttribute(writer, UrlName, item.Url);
                WriteAttribute(writer, TitleName, item.Title);
                // Duration is stored as a TimeSpan string: 205 seconds becomes "00:03:25", which
                // TimeSpan.TryParse in the readers turns back into 205.
                WriteAttribute(writer, DurationName,
                    FromSeconds(item.Duration).ToString());
                WriteAttribute(writer, SelectedFormatName, item.SelectedFormat);
                WriteAttribute(writer, ImagePathName, string.Empty);
                WriteAttribute(writer, StatusName, string.Empty);
                WriteAttribute(writer, OutputFileName, string.Empty);
                return true;
            }
            if (!DownloadHelpers.TryGetItemInfo(item, out info))
            {
                return false;
            }
            WriteStartElement2(writer,
                item.IsMultiItem ? MultiItemElementName : GroupElementName);
            WriteAttribute(writer, KindName,
                item.IsMultiItem
                    ? StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74176)
                    : StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74170));
            WriteAttribute(writer, StateName, item.State.ToString());
            WriteAttribute(writer, UrlName, item.Url);
            WriteAttribute(writer, TitleName, item.Title);
            WriteAttribute(writer, EstimatedSizeName, item.EstimatedSize);

            if (item.IsMultiItem)
            {
                WriteAttribute(writer, VideoCountName, item.VideoCount.ToString());
                // The checked count prefers the live CheckedSubItems list when info has one,
                // falling back to the stored CheckedVideoCount.
                WriteAttribute(writer, CheckedCountName,
                    info.CheckedSubItems == null
                        ? item.CheckedVideoCount.ToString()
                        : GetCount(info.CheckedSubItems).ToString());
                WriteAttribute(writer, DurationName,
                    FromSeconds(item.Duration).ToString());
                WriteAttribute(writer, DefaultFormatName,
                    info.DefaultFormatForPlaylist.ToString());
            }
            else
            {
                WriteAttribute(writer, DurationName,
                    FromSeconds(item.Duration).ToString());
                WriteAttribute(writer, SelectedFormatName, item.SelectedFormat);
            }

            // A thumbnail is saved only when the item has no image file on disk yet and does have
            // a thumbnail. The file goes into dataFolder, named from the sanitised title through a
            // looked-up template; when that path is taken, it is passed through
            // FileUtils.AppendIndexToFileName.
            if ((IsNullOrEmpty(item.ImagePath) || !FileExists(item.ImagePath))
                && item.Thumbnail != null)
            {
                fileName = (string)FormatTemplate(
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74182),
                    AlnoZa.Utils.FileUtils.MakeSafeName(item.Title),
                    StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74198));

                imagePath = (string)CombinePath(dataFolder, fileName);
                if (FileExists(imagePath))
                {
                    imagePath = AlnoZa.Utils.FileUtils.AppendIndexToFileName(imagePath);
                }

                // If saving the image fails, no image attribute is written for this entry and the
                // item keeps its old ImagePath; the error is logged and writing continues.
                try
                {
                    SaveImage(item.Thumbnail, imagePath);
                    WriteAttribute(writer, ImagePathName, imagePath);
                    item.ImagePath = imagePath;
                }
                catch (Exception ex)
                {
                    log.Error((string)ConcatStrings(
                        StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74210),
                        ex.ToString()));
                }
            }
            else
            {
                // Used when the image path names an existing file or when there is no thumbnail;
                // in the second case the stored path may name a file that does not exist.
                WriteAttribute(writer, ImagePathName, item.ImagePath);
            }

            WriteAttribute(writer, StatusName, item.Status);
            WriteAttribute(writer, OutputFileName, info.OutputFileNameAfterDownloading);
            // Error details are written only for Failed entries, and the date and culture only for
            // Completed ones. Save2 writes only Completed entries from RootItems and Items, so
            // Failed entries can come only from the view collection.
            if (item.State == AlnoZa.Utils.DliItem.ItemState.Failed)
            {
                WriteAttribute(writer, LastErrorName, info.LastError.ToString());
                WriteAttribute(writer, LastErrorMessageName, info.LastErrorMessage);
            }
            if (item.State == AlnoZa.Utils.DliItem.ItemState.Completed)
            {
                // Uses the same format and invariant culture that ParseDownloadDate reads back
                // with. The culture attribute records the current UI culture name, such as en-US,
                // and the readers read it but discard it.
                WriteAttribute(writer, DownloadDateName,
                    info.DownloadDate.ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture));
                WriteAttribute(writer, CultureName,
                    GetCultureName(GetUICulture(GetCurrentThread())));
            }

            return true;
        }

        /// <summary>
        /// Fills every name field once from the lookup table, after the same PrepareEnvironment
        /// call that the instance constructor makes.
        /// </summary>
        static DownloadListStore()
        {
            PrepareEnvironment();
            RootElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74260);
            VersionAttributeName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74278);
            ItemElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74296);
            GroupElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74322);
            MultiItemElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74336);
            SizeElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74356);
            StatusElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74382);
            ProgressElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74412);
            FormatElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74438);
            CheckedFlagName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74454);
            ExtraElementName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74476);
            VideoCountName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74492);
            CheckedCountName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74530);
            EstimatedSizeName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74570);
            DefaultFormatName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74600);
            KindName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74656);
            StateName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74668);
            StatusName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74682);
            UrlName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74698);
            TitleName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74708);
            DurationName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74722);
            SelectedFormatName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74742);
            ImagePathName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74758);
            OutputFileName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74780);
            CheckedAttributeName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74804);
            LastErrorName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74822);
            LastErrorMessageName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74844);
            DownloadDateName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74872);
            CultureName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74900);
            GroupIdName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74932);
            ImageResourceName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74950);
            CategoryName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(74982);
            listBaseName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(75024);
            popularBaseName = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(75042);
            fileVersion = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(75060);
            dateFormat = StringLookupTable.gqQZQhMfF9hYVrNE1v.JgfRFpaLvE(75070);
        }

        /// <summary>
        /// Accepts only a List&lt;DliItem&gt;; any other argument throws InvalidCastException.
        /// </summary>
        internal static int GetCount(object list)
        {
            return ((List<AlnoZa.Utils.DliItem>)list).Count;
        }
        /// <summary>
        /// Called first in both the static and the instance constructor, before any lookup-table
        /// access.
        /// </summary>
        internal static void PrepareEnvironment()
        {
            ExternalModuleHost.u8t8ys7aZorUTRqc4m
                .Q4u0daRzw9Rr8();
        }
        internal static Type ToType(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        internal static object GetMemberName(object member)
        {
            return ((System.Reflection.MemberInfo)member).Name;
        }
        /// <summary>
        /// Path.Combine returns the second part alone when that part is rooted, so a rooted second
        /// argument discards the first.
        /// </summary>
        internal static object CombinePath(object first, object second)
        {
            return System.IO.Path.Combine(
                (string)first,
                (string)second);
        }
        /// <summary>
        /// string.Concat treats null parts as empty, so concatenating onto a null result simply
        /// yields the other part; JoinItemUrls relies on this.
        /// </summary>
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat(
                (string)first,
                (string)second);
        }
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }
        /// <summary>
        /// String.EndsWith with a single string argument compares using the current culture.
        /// </summary>
        internal static bool EndsWithText(object text, object suffix)
        {
            return ((string)text).EndsWith((string)suffix);
        }
        internal static object ToCharArray2(object text)
        {
            return ((string)text).ToCharArray();
        }
        internal static object TrimEndChars(object text, object chars)
        {
            return ((string)text).TrimEnd((char[])chars);
        }
        internal static object GetFileNameOf(object path)
        {
            return Path.GetFileName((string)path);
        }
        /// <summary>
        /// Directory.Move throws when the destination already exists, and it cannot move a folder
        /// to a different volume.
        /// </summary>
        internal static void MoveDirectory(object source, object destination)
        {
            Directory.Move((string)source, (string)destination);
        }
        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }
        internal static bool IsNullOrEmpty(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }
        internal static void ClearItems(object list)
        {
            ((List<AlnoZa.Utils.DliItem>)list).Clear();
        }
        /// <summary>
        /// Monitor wrapper; each EnterLock must be paired with an ExitLock on the same object from
        /// the same thread.
        /// </summary>
        internal static void EnterLock(object target)
        {
            System.Threading.Monitor.Enter(target);
        }
        internal static object FormatText(object format, object argument)
        {
            return string.Format(
                (string)format,
                argument);
        }
        internal static void CloseReader(object xmlReader)
        {
            ((XmlReader)xmlReader).Close();
        }
        internal static void ExitLock(object target)
        {
            System.Threading.Monitor.Exit(target);
        }
        internal static void ClearPopularItemList(object list)
        {
            ((List<AlnoZa.Utils.MediaFormatHelper.PopularListItem>)list)
                .Clear();
        }
        internal static XmlNodeType GetNodeType(object xmlReader)
        {
            return ((XmlReader)xmlReader).NodeType;
        }
        internal static object GetNodeName(object xmlReader)
        {
            return ((XmlReader)xmlReader).Name;
        }
        /// <summary>
        /// Instance Equals is ordinal and case-sensitive, and it throws NullReferenceException when
        /// the first argument is null; EqualsExact and NotEqualsText use the operators, which
        /// accept null on either side.
        /// </summary>
        internal static bool EqualsText(object first, object second)
        {
            return ((string)first).Equals((string)second);
        }
        /// <summary>
        /// Returns false at the end of input, which is how every reading loop in this class ends.
        /// </summary>
        internal static bool ReadNode(object xmlReader)
        {
            return ((XmlReader)xmlReader).Read();
        }
        internal static bool IsStartElementNamed(object xmlReader, object name)
        {
            return ((XmlReader)xmlReader).IsStartElement((string)name);
        }
        internal static object GetAttributeValue(object xmlReader, object name)
        {
            return ((XmlReader)xmlReader).GetAttribute((string)name);
        }
        /// <summary>
        /// Application.DoEvents runs the queued window messages on the calling thread before
        /// returning.
        /// </summary>
        internal static void ProcessPendingEvents()
        {
            Application.DoEvents();
        }
        /// <summary>
        /// ToLower uses the current culture's casing rules.
        /// </summary>
        internal static object ToLowerText(object text)
        {
            return ((string)text).ToLower();
        }
        internal static bool ContainsText(object text, object part)
        {
            return ((string)text).Contains((string)part);
        }
        /// <summary>
        /// Local time, used as the fallback download date.
        /// </summary>
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }
        internal static object GetInvariantCulture()
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace(
                (string)oldValue,
                (string)newValue);
        }
        /// <summary>
        /// Throws FormatException when the text does not match the format exactly.
        /// </summary>
        internal static DateTime ParseDateExact(object text, object format, object provider)
        {
            return System.DateTime.ParseExact(
                (string)text,
                (string)format,
                (System.IFormatProvider)provider);
        }
        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            return string.Concat(
                (string)first,
                (string)second,
                (string)third,
                (string)fourth);
        }
        internal static TimeSpan FromSeconds(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }
        internal static object GetNoVideoMessage()
        {
            return AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
        }
        internal static object GetDownloadingErrorMessage()
        {
            return AlnoZa.YouTubeResources.Strings.DownloadingError;
        }
        internal static object GetConversionErrorMessage()
        {
            return AlnoZa.YouTubeResources.Strings.ConversionError;
        }
        /// <summary>
        /// True only for a self-closing start tag; an element written with a separate end tag reads
        /// as non-empty even when it has no children.
        /// </summary>
        internal static bool IsEmptyXmlElement(object xmlReader)
        {
            return ((XmlReader)xmlReader).IsEmptyElement;
        }
        internal static bool EqualsExact(object first, object second)
        {
            return (string)first == (string)second;
        }
        internal static bool NotEqualsText(object first, object second)
        {
            return (string)first != (string)second;
        }
        internal static void DeleteFile(object path)
        {
            File.Delete((string)path);
        }
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }
        /// <summary>
        /// Also creates any missing parent folders, and does nothing when the folder already
        /// exists.
        /// </summary>
        internal static object CreateDirectory(object path)
        {
            return Directory.CreateDirectory((string)path);
        }
        internal static void WriteStartDocument2(object xmlWriter)
        {
            ((XmlWriter)xmlWriter).WriteStartDocument();
        }
        internal static void WriteStartElement2(object xmlWriter, object name)
        {
            ((XmlWriter)xmlWriter).WriteStartElement((string)name);
        }
        /// <summary>
        /// A null value is written as an empty attribute, so every attribute WriteItem names
        /// appears in the file even when the item's field is null.
        /// </summary>
        internal static void WriteAttribute(object xmlWriter, object name, object value)
        {
            ((XmlWriter)xmlWriter).WriteAttributeString(
                (string)name,
                (string)value);
        }
        /// <summary>
        /// Always writes a separate closing tag, even for an element with no content, unlike
        /// WriteEndElement2.
        /// </summary>
        internal static void WriteFullEndElement2(object xmlWriter)
        {
            ((XmlWriter)xmlWriter).WriteFullEndElement();
        }
        internal static void FlushWriter(object xmlWriter)
        {
            ((XmlWriter)xmlWriter).Flush();
        }
        internal static void CloseWriter(object xmlWriter)
        {
            ((XmlWriter)xmlWriter).Close();
        }
        internal static void DisposeObject(object target)
        {
            ((IDisposable)target).Dispose();
        }
        internal static object FormatTemplate(object format, object first, object second)
        {
            return String.Format(
                (string)format,
                first,
                second);
        }
        internal static void SaveImage(object image, object path)
        {
            ((System.Drawing.Image)image).Save((string)path);
        }
        internal static object GetCurrentThread()
        {
            return System.Threading.Thread.CurrentThread;
        }
        /// <summary>
        /// CurrentUICulture is the culture used for resource lookups, not for number and date
        /// formatting.
        /// </summary>
        internal static object GetUICulture(object thread)
        {
            return ((System.Threading.Thread)thread).CurrentUICulture;
        }
        internal static object GetCultureName(object culture)
        {
            return ((System.Globalization.CultureInfo)culture).Name;
        }
        /// <summary>
        /// Closes the current element, writing a self-closing tag when the element has no content.
        /// </summary>
        internal static void WriteEndElement2(object xmlWriter)
        {
            ((XmlWriter)xmlWriter).WriteEndElement();
        }
    }
}
