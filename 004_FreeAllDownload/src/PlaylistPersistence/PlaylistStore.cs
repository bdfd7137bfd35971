/*
 * Keeps download list items in XML files under a subfolder of the given folder and reads them
 * back. The temp file and the playlist file share one item format, and the output file holds a
 * flat list of popular entries. The constructor fixes all paths and, when a file is missing, moves
 * an older copy of the folder from the app data location into place. Each Load method opens the
 * shared reader field, then calls ReadXmlDeclaration, ReadStartTag and ReadItems in that order;
 * Completed entries become PendingItems and Ready entries only add their URL to itemNames.
 * SaveItems writes PendingItems, Items and part of the external collection back out through
 * WriteItem, and syncRoot is held while the temp and playlist files are read or written.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AlnoZa.Utils;
using static AlnoZa.Controls.Dl2View;

namespace PlaylistPersistence
{
    internal partial class PlaylistStore
    {
        /// <summary>
        /// Element and attribute names of both file formats, typed object and cast to string at
        /// each use. The readers and WriteItem both take them from here, so changing one name
        /// changes what is written and what is expected on load alike.
        /// </summary>
        public static readonly object RootElement = StringTable.StringResources2.N1mX7xnWqy(70004);
        public static readonly object VersionAttribute = StringTable.StringResources2.N1mX7xnWqy(70022);
        public static readonly object ItemElement = StringTable.StringResources2.N1mX7xnWqy(70040);
        public static readonly object SingleItemElement = StringTable.StringResources2.N1mX7xnWqy(70066);
        public static readonly object MultiItemElement = StringTable.StringResources2.N1mX7xnWqy(70080);
        public static readonly object OpeningItemElement = StringTable.StringResources2.N1mX7xnWqy(70100);
        public static readonly object ProcessingItemElement = StringTable.StringResources2.N1mX7xnWqy(70126);
        public static readonly object FailedItemElement = StringTable.StringResources2.N1mX7xnWqy(70156);
        public static readonly object ReadyItemElement = StringTable.StringResources2.N1mX7xnWqy(70182);
        public static readonly object CompletedItemElement = StringTable.StringResources2.N1mX7xnWqy(70198);
        public static readonly object InfoElement = StringTable.StringResources2.N1mX7xnWqy(70220);
        public static readonly object VideoCountAttribute = StringTable.StringResources2.N1mX7xnWqy(70236);
        public static readonly object CheckedVideoCountAttribute = StringTable.StringResources2.N1mX7xnWqy(70274);
        public static readonly object EstimatedSizeAttribute = StringTable.StringResources2.N1mX7xnWqy(70314);
        public static readonly object DefaultFormatAttribute = StringTable.StringResources2.N1mX7xnWqy(70344);
        public static readonly object MultiItemAttribute = StringTable.StringResources2.N1mX7xnWqy(70400);
        public static readonly object StateAttribute = StringTable.StringResources2.N1mX7xnWqy(70412);
        public static readonly object StatusAttribute = StringTable.StringResources2.N1mX7xnWqy(70426);
        public static readonly object UrlAttribute = StringTable.StringResources2.N1mX7xnWqy(70442);
        public static readonly object TitleAttribute = StringTable.StringResources2.N1mX7xnWqy(70452);
        public static readonly object DurationAttribute = StringTable.StringResources2.N1mX7xnWqy(70466);
        public static readonly object SelectedFormatAttribute = StringTable.StringResources2.N1mX7xnWqy(70486);
        public static readonly object ImagePathAttribute = StringTable.StringResources2.N1mX7xnWqy(70502);
        public static readonly object OutputFileNameAttribute = StringTable.StringResources2.N1mX7xnWqy(70524);
        public static readonly object CheckedAttribute = StringTable.StringResources2.N1mX7xnWqy(70548);
        public static readonly object LastErrorAttribute = StringTable.StringResources2.N1mX7xnWqy(70566);
        public static readonly object LastErrorMessageAttribute = StringTable.StringResources2.N1mX7xnWqy(70588);
        public static readonly object DownloadDateAttribute = StringTable.StringResources2.N1mX7xnWqy(70616);
        public static readonly object CultureAttribute = StringTable.StringResources2.N1mX7xnWqy(70644);
        public static readonly object GroupIdAttribute = StringTable.StringResources2.N1mX7xnWqy(70676);
        public static readonly object ImageResourceAttribute = StringTable.StringResources2.N1mX7xnWqy(70694);
        public static readonly object CategoryAttribute = StringTable.StringResources2.N1mX7xnWqy(70726);

        /// <summary>
        /// Shared by all instances and created by the first constructor call; every method casts it
        /// to ILogWriter before use.
        /// </summary>
        private static object log;

        /// <summary>
        /// Names both the subfolder that holds all files and the stem of the temp and playlist file
        /// names.
        /// </summary>
        private static readonly object FileBaseName = StringTable.StringResources2.N1mX7xnWqy(70768);
        private static readonly object OutputBaseName = StringTable.StringResources2.N1mX7xnWqy(70786);
        /// <summary>
        /// Written as the version attribute of each root element.
        /// </summary>
        private static readonly object FormatVersion = StringTable.StringResources2.N1mX7xnWqy(70804);
        /// <summary>
        /// Used by WriteItem to format the download date and by ParseDate to parse it, both with
        /// the invariant culture, so saved dates read back the same whatever the machine locale.
        /// </summary>
        private static object DateFormat = StringTable.StringResources2.N1mX7xnWqy(70814);

        /// <summary>
        /// Live items: SaveItems writes those in Completed state and also uses this list to avoid
        /// writing the same item a second time from the external collection.
        /// </summary>
        public List<DliItem> Items = new List<DliItem>();
        /// <summary>
        /// Completed items read from a file and waiting to be written out again; every load failure
        /// clears it, so a half-read file leaves nothing behind here.
        /// </summary>
        public List<DliItem> PendingItems = new List<DliItem>();
        /// <summary>
        /// Entries of the output file, filled by LoadOutputFile and written by WritePopularItems.
        /// </summary>
        public List<MediaFormatHelper.PopularListItem> popularItems = new List<MediaFormatHelper.PopularListItem>();

        /// <summary>
        /// Backing flag for both NeedsSave and AllItemsCompleted, so setting either property
        /// changes what the other reports.
        /// </summary>
        private bool needsSave;

        /// <summary>
        /// tempDirectory is folder combined with FileBaseName, and the three file paths below all
        /// sit inside it.
        /// </summary>
        private string tempDirectory;
        private string tempFilePath;
        private string outputPath;
        private string playlistFilePath;
        /// <summary>
        /// Single reader shared by the Read helpers; each Load method replaces it, so the helpers
        /// always read from the file opened last.
        /// </summary>
        private XmlTextReader reader;

        /// <summary>
        /// Created only by LoadTempFile. ReadItem appends the URL of each Ready entry, so
        /// GetItemNames, JoinNames and reading Ready entries through LoadPlaylist all need
        /// LoadTempFile to have run first.
        /// </summary>
        private List<string> itemNames;
        /// <summary>
        /// Collection passed to the constructor; its order decides which of its items SaveItems
        /// writes and in what order.
        /// </summary>
        private DliItemCollection dliItems;

        /// <summary>
        /// Held while the temp or playlist file is read or written. Monitor locks are reentrant on
        /// the same thread, so LoadTempFile can call SaveItems while already holding it.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Position marker inside dliItems: SaveItems writes only the entries that come before it.
        /// </summary>
        private DliItem currentItem;

        public DliItem CurrentItem
        {
            get { return currentItem; }
            set { currentItem = value; }
        }

        public bool NeedsSave
        {
            // True when the flag is set or Items holds anything, so clearing the flag still
            // reports true while Items is non-empty.
            get { return needsSave || (Items != null && Items.Count > 0); }
            set { needsSave = value; }
        }

        /// <summary>
        /// True if at least one item is completed; otherwise the saved flag.
        /// </summary>
        public bool AllItemsCompleted
        {
            get
            {
                if (Items != null && Items.Count > 0)
                {
                    foreach (DliItem item in Items)
                    {
                        if (item.State == DliItem.ItemState.Completed) return true;
                    }
                }

                return needsSave;
            }
            // Writes the same field as the NeedsSave setter.
            set { needsSave = value; }
        }

        /// <summary>
        /// Builds every path from folder, then checks the temp file and the output file separately.
        /// When one is missing but an older copy exists under the app data folder, the whole older
        /// directory is moved to tempDirectory. Errors there are logged and construction carries
        /// on.
        /// </summary>
        public PlaylistStore(DliItemCollection collection, string folder)
        {
            AttachInstance(this);

            // Only the first instance creates the logger; later instances reuse the static one.
            if (log == null)
                log = AlnoZa.AppFx.Logger.GetLogger(typeof(PlaylistStore).Name);

            dliItems = collection;
            tempDirectory = System.IO.Path.Combine(folder, (string)FileBaseName);
            tempFilePath = System.IO.Path.Combine(tempDirectory, (string)FileBaseName + StringTable.StringResources2.N1mX7xnWqy(66460));
            outputPath = System.IO.Path.Combine(tempDirectory, (string)OutputBaseName + StringTable.StringResources2.N1mX7xnWqy(66472));
            playlistFilePath = System.IO.Path.Combine(tempDirectory, (string)FileBaseName + StringTable.StringResources2.N1mX7xnWqy(66484));

            // Migration runs only when tempFilePath is absent, so an existing temp file stops the
            // move.
            if (!System.IO.File.Exists(tempFilePath))
            {
                try
                {
                    string appDataFolder = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, StringTable.StringResources2.N1mX7xnWqy(66504)) +
                                           StringTable.StringResources2.N1mX7xnWqy(66520);
                    // The older location is keyed by the last path segment of folder, taken after
                    // trimming the tested ending.
                    string trimmedFolder = folder.EndsWith(StringTable.StringResources2.N1mX7xnWqy(66526))
                        ? folder.TrimEnd(StringTable.StringResources2.N1mX7xnWqy(66532).ToCharArray())
                        : folder;
                    string folderName = System.IO.Path.GetFileName(trimmedFolder);
                    string oldDirectory = System.IO.Path.Combine(System.IO.Path.Combine(appDataFolder, folderName), (string)FileBaseName);
                    string oldFile = System.IO.Path.Combine(oldDirectory, (string)FileBaseName + StringTable.StringResources2.N1mX7xnWqy(66538));
                    // Moves only when the old file is present. Directory.Move throws if
                    // tempDirectory already exists, and that exception lands in the catch below,
                    // which only logs it.
                    if (System.IO.File.Exists(oldFile))
                        System.IO.Directory.Move(oldDirectory, tempDirectory);
                }
                catch (Exception ex)
                {
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(66550) + ex.Message);
                }
            }

            // Same migration, tested on the output file instead. If the first block has already
            // moved the directory, the old file is gone and this block does nothing.
            if (!System.IO.File.Exists(outputPath))
            {
                try
                {
                    string appDataFolder = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, StringTable.StringResources2.N1mX7xnWqy(66626)) +
                                           StringTable.StringResources2.N1mX7xnWqy(66642);
                    string trimmedFolder = folder.EndsWith(StringTable.StringResources2.N1mX7xnWqy(66648))
                        ? folder.TrimEnd(StringTable.StringResources2.N1mX7xnWqy(66654).ToCharArray())
                        : folder;
                    string folderName = System.IO.Path.GetFileName(trimmedFolder);
                    string oldDirectory = System.IO.Path.Combine(System.IO.Path.Combine(appDataFolder, folderName), (string)FileBaseName);
                    string oldFile = System.IO.Path.Combine(oldDirectory, (string)OutputBaseName + StringTable.StringResources2.N1mX7xnWqy(66660));
                    if (System.IO.File.Exists(oldFile))
                        System.IO.Directory.Move(oldDirectory, tempDirectory);
                }
                catch (Exception ex)
                {
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(66672) + ex.Message);
                }
            }
        }

        public string OutputPath
        {
            get { return outputPath; }
        }

        /// <summary>
        /// Read-only view over itemNames, usable only after LoadTempFile has created the list.
        /// </summary>
        public IList<string> GetItemNames()
        {
            return itemNames.AsReadOnly();
        }

        /// <summary>
        /// Joins itemNames with the separator string, adding it only once the result is non-empty.
        /// Example: a, b, c gives a, separator, b, separator, c. An empty list returns null, and an
        /// empty first name adds no leading separator.
        /// </summary>
        public string JoinNames()
        {
            string result = null;
            foreach (string name in itemNames)
            {
                if (!String.IsNullOrEmpty(result))
                    result = result + StringTable.StringResources2.N1mX7xnWqy(66748);
                result = result + name;
            }

            return result;
        }

        /// <summary>
        /// Clears the in-memory lists and the current position but leaves every file on disk
        /// untouched.
        /// </summary>
        public void Reset()
        {
            Items.Clear();
            PendingItems.Clear();
            CurrentItem = null;
            needsSave = false;
        }

        /// <summary>
        /// Empties tempDirectory on disk, where the temp, playlist and output files and any saved
        /// thumbnails live. NeedsSave still reports true afterwards while Items is non-empty.
        /// </summary>
        public void CleanTempDirectory()
        {
            if (((ILogWriter)log).IsInfoEnabled)
                ((ILogWriter)log).Info(StringTable.StringResources2.N1mX7xnWqy(66754));
            FileUtils.EmptyDirectory(tempDirectory, null);
            needsSave = false;
        }

        /// <summary>
        /// Reads Completed entries from the playlist file into PendingItems. A missing file returns
        /// at once. Ready entries append to itemNames, which must already exist from LoadTempFile.
        /// </summary>
        public void LoadPlaylist()
        {
            if (((ILogWriter)log).IsDebugEnabled)
                ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(66796));
            if (!System.IO.File.Exists(playlistFilePath))
                return;

            lock (syncRoot)
            {
                try
                {
                    // XmlResolver is null, so the reader fetches no external DTDs or entities.
                    reader = new XmlTextReader(playlistFilePath) { XmlResolver = null };
                }
                catch (Exception ex)
                {
                    if (((ILogWriter)log).IsWarningEnabled)
                        ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(66848), ex.Message));
                }

                // The three reads must run in this order, since each one consumes the node that
                // the next one starts after.
                try
                {
                    ReadXmlDeclaration();
                    ReadStartTag((string)RootElement);
                    ReadItems();
                }
                catch (XmlException ex)
                {
                    if (((ILogWriter)log).IsWarningEnabled)
                        ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(67006), ex.Message));
                    // Drops anything read before the failure, so callers never see a partial list.
                    PendingItems.Clear();
                }
                catch (Exception ex)
                {
                    if (((ILogWriter)log).IsWarningEnabled)
                        ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(67164), ex.Message));
                    PendingItems.Clear();
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Rebuilds popularItems from the output file. The root and every child share the name
        /// ItemElement, matching what WritePopularItems writes; any other element name aborts the
        /// read. Unlike the other loads, this one does not take syncRoot.
        /// </summary>
        public void LoadOutputFile()
        {
            if (((ILogWriter)log).IsDebugEnabled)
                ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(67286));
            if (!System.IO.File.Exists(outputPath))
                return;

            try
            {
                reader = new XmlTextReader(outputPath) { XmlResolver = null };
            }
            catch (Exception ex)
            {
                if (((ILogWriter)log).IsWarningEnabled)
                    ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(67338), ex.Message));
            }

            try
            {
                // Cleared before parsing, so a failed read leaves only the entries read up to the
                // error.
                popularItems.Clear();
                ReadXmlDeclaration();
                ReadStartTag((string)ItemElement);

                // Walks the whole document. End tags, whitespace and text nodes fall through
                // without a check.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals((string)ItemElement))
                        {
                            ReadPopularItem();
                        }
                        else
                        {
                            throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(67496) + reader.Name);
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                if (((ILogWriter)log).IsWarningEnabled)
                    ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(67550), ex.Message));
                PendingItems.Clear();
            }
            catch (Exception ex)
            {
                if (((ILogWriter)log).IsWarningEnabled)
                    ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(67708), ex.Message));
                PendingItems.Clear();
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Reads the temp file, then copies its Completed entries into the playlist file through
        /// SaveItems(true) and clears PendingItems again. Ready entries survive only as URLs in
        /// itemNames.
        /// </summary>
        public void LoadTempFile()
        {
            if (((ILogWriter)log).IsDebugEnabled)
                ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(67830));

            lock (syncRoot)
            {
                try
                {
                    reader = new XmlTextReader(tempFilePath) { XmlResolver = null };
                }
                catch (Exception ex)
                {
                    if (((ILogWriter)log).IsErrorEnabled)
                        ((ILogWriter)log).Error(string.Format(StringTable.StringResources2.N1mX7xnWqy(67882), ex.Message));
                }

                try
                {
                    // A fresh list on each call, so names from an earlier load are dropped.
                    itemNames = new List<string>();
                    PendingItems.Clear();
                    ReadXmlDeclaration();
                    ReadStartTag((string)RootElement);
                    ReadItems();
                    // With toPlaylist true only PendingItems reach the playlist file; Items and
                    // the external collection are skipped.
                    SaveItems(true);
                    PendingItems.Clear();
                }
                catch (XmlException ex)
                {
                    if (((ILogWriter)log).IsWarningEnabled)
                        ((ILogWriter)log).Warning(string.Format(StringTable.StringResources2.N1mX7xnWqy(68040), ex.Message));
                    PendingItems.Clear();
                }
                catch
                {
                    // Catches everything else, including non-CLS exceptions, logs without details
                    // and clears PendingItems.
                    if (((ILogWriter)log).IsWarningEnabled)
                        ((ILogWriter)log).Warning(StringTable.StringResources2.N1mX7xnWqy(68198));
                    PendingItems.Clear();
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        #region ReadFile helpers

        /// <summary>
        /// The first node must be the XML declaration. WriteStartDocument emits one for every file
        /// this class writes, and a file lacking it is rejected.
        /// </summary>
        private void ReadXmlDeclaration()
        {
            reader.Read();
            if (reader.NodeType != XmlNodeType.XmlDeclaration)
            {
                throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68280));
            }
        }

        /// <summary>
        /// IsStartElement moves past whitespace and comments to the next content node before
        /// comparing the name, so blank lines may sit between the declaration and the root.
        /// </summary>
        private void ReadStartTag(string tagName)
        {
            reader.Read();
            if (!reader.IsStartElement(tagName))
            {
                throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68342) + tagName);
            }
        }

        /// <summary>
        /// Consumes the rest of the document. Item elements go to ReadItem together with their kind
        /// attribute. ItemElement elements are accepted and ignored. Any other element, a stray end
        /// tag or another node type such as text aborts with XmlException. The end of RootElement
        /// only sets a flag, and reading continues to end of input.
        /// </summary>
        private void ReadItems()
        {
            bool rootClosed = false;

            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;

                if (nodeType == XmlNodeType.Element)
                {
                    if (IsItemElementName(reader.Name))
                    {
                        int kind;
                        // A missing or non-numeric kind leaves 0, because TryParse writes 0 on
                        // failure, so such entries read as single items. Example: with the
                        // attribute absent, GetAttribute gives null, TryParse returns false and
                        // kind is 0.
                        ParseInt(reader.GetAttribute((string)MultiItemAttribute), out kind);
                        ReadItem(kind);
                    }
                    else if (!reader.Name.Equals((string)ItemElement))
                    {
                        throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68412) + reader.Name);
                    }
                }
                else if (nodeType == XmlNodeType.Comment || nodeType == XmlNodeType.Whitespace)
                {
                }
                else if (nodeType == XmlNodeType.EndElement)
                {
                    // Item end tags arrive here because ReadSingleItem does not consume them;
                    // ReadMultiItem and SkipItem consume their own closing tag.
                    if (!IsItemElementName(reader.Name) && !reader.Name.Equals((string)ItemElement))
                    {
                        if (!reader.Name.Equals((string)RootElement))
                            throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68466) + reader.Name);
                        rootClosed = true;
                    }
                }
                else
                {
                    throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68516) + nodeType.ToString());
                }

                // Pumps pending Windows messages between nodes so the window keeps repainting
                // during a long read. Event handlers can therefore run in the middle of a load.
                System.Windows.Forms.Application.DoEvents();
            }

            // A truncated file reaches end of input without closing the root and is rejected here.
            if (!rootClosed)
                throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68562));
        }

        /// <summary>
        /// Keeps two states only. A Ready entry contributes its URL to itemNames, and its children
        /// are skipped when it is a multi entry. A Completed entry becomes a new item in
        /// PendingItems, filled by ReadSingleItem for kind 0 or ReadMultiItem for kind 1; any other
        /// kind keeps only URL and state. Entries in other states add nothing, though their child
        /// elements are still visited by ReadItems.
        /// </summary>
        private void ReadItem(int kind)
        {
            DliItem.ItemState state = ParseState(reader.GetAttribute((string)StateAttribute));

            // WriteItem saves Opening items with state Ready, so they come back here as plain
            // URLs.
            if (state == DliItem.ItemState.Ready)
            {
                itemNames.Add(reader.GetAttribute((string)UrlAttribute));
                if (kind > 0)
                    SkipItem();
                return;
            }

            if (state == DliItem.ItemState.Completed)
            {
                // Any Completed entry marks the store as needing a save.
                NeedsSave = true;
                string url = reader.GetAttribute((string)UrlAttribute);
                DliItem item = new DliItem(url);
                item.State = state;

                if (kind == 0)
                    ReadSingleItem(item, false);
                else if (kind == 1)
                    ReadMultiItem(item);

                PendingItems.Add(item);
            }
        }

        /// <summary>
        /// Builds one PopularListItem from the current element's attributes. Entries whose
        /// lowercased title contains the filter string are skipped. Group id or category values
        /// that fail to parse become 0, and category is cast from uint to int to the enum.
        /// </summary>
        private void ReadPopularItem()
        {
            string url = reader.GetAttribute((string)UrlAttribute);
            string title = reader.GetAttribute((string)TitleAttribute);
            if (title.ToLower().Contains(StringTable.StringResources2.N1mX7xnWqy(68660)))
                return;

            string groupIdText = reader.GetAttribute((string)GroupIdAttribute);
            string imageResourceName = reader.GetAttribute((string)ImageResourceAttribute);
            string categoryText = reader.GetAttribute((string)CategoryAttribute);

            uint groupId = 0;
            uint.TryParse(groupIdText, out groupId);
            uint category = 0;
            uint.TryParse(categoryText, out category);

            MediaFormatHelper.PopularListItem popularItem = new MediaFormatHelper.PopularListItem(
                url,
                title,
                groupId,
                (MediaFormatHelper.PopularListCategory)(int)category,
                imageResourceName);

            popularItems.Add(popularItem);
        }

        /// <summary>
        /// Converts a saved download date back to a DateTime. Empty input and any parse failure
        /// both yield the current time rather than an error, so a bad date never stops a load.
        /// </summary>
        private DateTime ParseDate(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(68682));
                return DateTime.Now;
            }

            DateTime result = DateTime.Now;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            // Five substring replacements normalize the text before it is matched against
            // DateFormat.
            text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(68786), StringTable.StringResources2.N1mX7xnWqy(68792));
            text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(68798), StringTable.StringResources2.N1mX7xnWqy(68804));
            text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(68810), StringTable.StringResources2.N1mX7xnWqy(68816));
            text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(68822), StringTable.StringResources2.N1mX7xnWqy(68828));
            text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(68834), StringTable.StringResources2.N1mX7xnWqy(68840));

            try
            {
                result = DateTime.ParseExact(text, (string)DateFormat, culture);
            }
            catch (Exception ex)
            {
                ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(68846) + text +
                                        StringTable.StringResources2.N1mX7xnWqy(68908) + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Copies one entry's attributes onto item and attaches a new DliItemInfo as UserData.
        /// belongsToPlaylist is true for children of a multi entry, and only then are Checked and
        /// State read from the element; top-level entries keep the state ReadItem set.
        /// </summary>
        private void ReadSingleItem(DliItem item, bool belongsToPlaylist)
        {
            string title = reader.GetAttribute((string)TitleAttribute);
            string duration = reader.GetAttribute((string)DurationAttribute);
            string selectedFormat = reader.GetAttribute((string)SelectedFormatAttribute);
            string downloadDate = reader.GetAttribute((string)DownloadDateAttribute);
            string imagePath = reader.GetAttribute((string)ImagePathAttribute);
            string status = reader.GetAttribute((string)StatusAttribute);
            string outputFileName = reader.GetAttribute((string)OutputFileNameAttribute);
            string lastErrorMessage = reader.GetAttribute((string)LastErrorMessageAttribute);
            string estimatedSize = reader.GetAttribute((string)EstimatedSizeAttribute);
            uint lastError = 0;
            TimeSpan durationSpan = TimeSpan.FromSeconds(0);

            item.Title = title;
            item.EstimatedSize = estimatedSize;
            item.ImagePath = imagePath;
            try
            {
                uint.TryParse(reader.GetAttribute((string)LastErrorAttribute), out lastError);
                // Duration is read back with TimeSpan.TryParse, the inverse of the
                // TimeSpan.ToString used by WriteItem. Example: 90 seconds is written as 00:01:30
                // and read back as 90. Bad or missing text leaves zero.
                TimeSpan.TryParse(duration, out durationSpan);
            }
            catch
            {
            }

            // Stored as whole seconds; the int cast drops any fraction of a second.
            item.Duration = (int)durationSpan.TotalSeconds;
            item.SelectedFormat = selectedFormat;

            DliItemInfo info = new DliItemInfo();
            info.InfoDetectedSuccessfully = true;
            info.BelongsToPlaylist = belongsToPlaylist;
            info.OutputFileNameAfterDownloading = outputFileName;
            info.DownloadDate = ParseDate(downloadDate);

            if (belongsToPlaylist)
            {
                int isChecked;
                ParseInt(reader.GetAttribute((string)CheckedAttribute), out isChecked);
                // Only the value 1 counts as checked; a missing attribute or any other value gives
                // false.
                item.Checked = isChecked == 1;
                item.State = ParseState(reader.GetAttribute((string)StateAttribute));
            }

            item.Status = status;

            // A Failed entry with no status gets the no-video message, so the check below marks it
            // fatal.
            if (item.State == DliItem.ItemState.Failed && String.IsNullOrEmpty(item.Status))
            {
                item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
            }

            // Any of these three statuses marks the item as failed for good.
            if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload) ||
                item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError) ||
                item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
            {
                item.IsFailedFatally = true;
            }

            info.LastError = lastError;
            info.LastErrorMessage = lastErrorMessage;
            item.UserData = info;
        }

        /// <summary>
        /// Reads a multi entry: first its own attributes, then each child element as a sub-item,
        /// until the MultiItemElement end tag. A self-closing element has no children and no end
        /// tag, so it returns at once.
        /// </summary>
        private void ReadMultiItem(DliItem item)
        {
            DliItemInfo info = ReadMultiItemInfo(item);
            if (reader.IsEmptyElement)
                return;

            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;

                if (nodeType == XmlNodeType.Element)
                {
                    if (!IsItemElementName(reader.Name))
                        throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68924) + reader.Name);

                    DliItem subItem = new DliItem(reader.GetAttribute(StringTable.StringResources2.N1mX7xnWqy(68914)));
                    ReadSingleItem(subItem, true);
                    info.AddSubItem(subItem);
                }
                else if (nodeType == XmlNodeType.EndElement)
                {
                    // The multi entry ends at its own end tag, consumed here so ReadItems never
                    // sees it. A closing SingleItemElement is rejected, so children with that name
                    // must be self-closing; end tags with other names pass.
                    if (reader.Name == (string)MultiItemElement)
                        return;
                    if (reader.Name == (string)SingleItemElement)
                        throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(68978) + reader.Name);
                }
                else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
                {
                    throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(69028) + nodeType.ToString());
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Fills item from a multi entry's attributes, marks it as a Playlist and returns the
        /// DliItemInfo to which ReadMultiItem then adds sub-items. Numeric attributes that fail to
        /// parse stay 0. One attribute value feeds both OutputFolder and
        /// OutputFileNameAfterDownloading.
        /// </summary>
        private DliItemInfo ReadMultiItemInfo(DliItem item)
        {
            string title = reader.GetAttribute((string)TitleAttribute);
            string imagePath = reader.GetAttribute((string)ImagePathAttribute);
            string status = reader.GetAttribute((string)StatusAttribute);
            string downloadDate = reader.GetAttribute((string)DownloadDateAttribute);
            string estimatedSize = reader.GetAttribute((string)EstimatedSizeAttribute);
            string duration = reader.GetAttribute((string)DurationAttribute);
            int videoCount = 0;
            int checkedVideoCount = 0;
            int defaultFormat = 0;
            string outputFileName = reader.GetAttribute((string)OutputFileNameAttribute);
            string selectedFormat = reader.GetAttribute((string)SelectedFormatAttribute);
            string lastErrorMessage = reader.GetAttribute((string)LastErrorMessageAttribute);
            uint lastError = 0;
            TimeSpan durationSpan = TimeSpan.FromSeconds(0);

            try
            {
                uint.TryParse(reader.GetAttribute((string)LastErrorAttribute), out lastError);
                int.TryParse(reader.GetAttribute((string)VideoCountAttribute), out videoCount);
                int.TryParse(reader.GetAttribute((string)CheckedVideoCountAttribute), out checkedVideoCount);
                int.TryParse(reader.GetAttribute((string)DefaultFormatAttribute), out defaultFormat);
                TimeSpan.TryParse(duration, out durationSpan);
            }
            catch (Exception)
            {
            }

            item.Kind = DliItem.ItemKind.Playlist;
            item.Title = title;
            item.VideoCount = videoCount;
            item.CheckedVideoCount = checkedVideoCount;
            item.Duration = (int)durationSpan.TotalSeconds;
            item.EstimatedSize = estimatedSize;
            item.SelectedFormat = selectedFormat;
            item.ImagePath = imagePath;
            // State comes from the attribute here, not from what ReadItem set.
            item.State = ParseState(reader.GetAttribute((string)StateAttribute));
            item.Status = status;

            if (item.State == DliItem.ItemState.Failed && String.IsNullOrEmpty(item.Status))
            {
                item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
            }

            if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload) ||
                item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError) ||
                item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
            {
                item.IsFailedFatally = true;
            }

            DliItemInfo info = new DliItemInfo();
            info.InfoDetectedSuccessfully = true;
            // The multi entry itself is a top-level item, while its children are read with
            // belongsToPlaylist true.
            info.BelongsToPlaylist = false;
            info.ItemsReadyToDownload = true;
            info.OutputFolder = outputFileName;
            info.OutputFileNameAfterDownloading = outputFileName;
            info.LastErrorMessage = lastErrorMessage;
            info.LastError = lastError;
            info.DefaultFormatForPlaylist = defaultFormat;
            info.DownloadDate = ParseDate(downloadDate);

            item.UserData = info;
            return info;
        }

        /// <summary>
        /// Consumes the children of a Ready multi entry whose contents are not needed. Only
        /// SingleItemElement children and their end tags are allowed. It returns at the end tag
        /// with the literal name, and any other element, end tag or node type throws. If input ends
        /// first, ReadItems then fails on the missing root end.
        /// </summary>
        private void SkipItem()
        {
            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;

                if (nodeType == XmlNodeType.Element)
                {
                    if (reader.Name != (string)SingleItemElement)
                        throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(69074) + reader.Name);
                }
                else if (nodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == (string)SingleItemElement)
                        continue;
                    if (reader.Name == StringTable.StringResources2.N1mX7xnWqy(69140))
                        return;
                    throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(69160) + reader.Name);
                }
                else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
                {
                    throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(69226) + nodeType.ToString());
                }
            }
        }

        /// <summary>
        /// Matches the exact, case-sensitive enum names of four states. Anything else becomes
        /// Ready, including null, other states and different casing. Example: Cancelled maps to
        /// Cancelled, while completed in lower case maps to Ready.
        /// </summary>
        private DliItem.ItemState ParseState(string state)
        {
            if (DliItem.ItemState.Ready.ToString().Equals(state))
            {
                return DliItem.ItemState.Ready;
            }

            if (DliItem.ItemState.Completed.ToString().Equals(state))
            {
                return DliItem.ItemState.Completed;
            }

            if (DliItem.ItemState.Failed.ToString().Equals(state))
            {
                return DliItem.ItemState.Failed;
            }

            if (DliItem.ItemState.Cancelled.ToString().Equals(state))
            {
                return DliItem.ItemState.Cancelled;
            }

            return DliItem.ItemState.Ready;
        }

        /// <summary>
        /// True when name is one of the seven item element names; the array is rebuilt on every
        /// call.
        /// </summary>
        private bool IsItemElementName(string name)
        {
            string[] names = new string[]
            {
                (string)MultiItemElement,
                (string)OpeningItemElement,
                (string)ProcessingItemElement,
                (string)FailedItemElement,
                (string)ReadyItemElement,
                (string)CompletedItemElement,
                (string)SingleItemElement,
            };

            List<string> nameList = new List<string>(names);

            return !(nameList.IndexOf(name) == -1);
        }

        /// <summary>
        /// Always leaves value set. TryParse overwrites the initial -1 and writes 0 when text is
        /// null or not a number, so callers see 0 for a missing attribute.
        /// </summary>
        private void ParseInt(string text, out int value)
        {
            value = -1;
            try
            {
                int.TryParse(text, out value);
            }
            catch (Exception)
            {
                throw new XmlException(StringTable.StringResources2.N1mX7xnWqy(69272) + text);
            }
        }

        #endregion

        #region WriteFile helpers

        /// <summary>
        /// Writes the temp file, with Items and the external collection included, not the playlist
        /// file.
        /// </summary>
        public void SaveOutput()
        {
            ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(69310));
            SaveItems(false);
            ((ILogWriter)log).Debug(StringTable.StringResources2.N1mX7xnWqy(69366));
        }

        /// <summary>
        /// Deletes playlistFilePath. File.Delete does not throw for an absent file, so the catch
        /// covers failures such as a locked file or a missing directory.
        /// </summary>
        public void DeleteTempFile()
        {
            try
            {
                System.IO.File.Delete(playlistFilePath);
            }
            catch (Exception)
            {
                if (((ILogWriter)log).IsErrorEnabled)
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69424) + playlistFilePath);
            }
        }

        /// <summary>
        /// Writes popularItems to outputPath in the shape LoadOutputFile expects: a root
        /// ItemElement carrying the version, with one ItemElement per entry holding URL, title,
        /// group id, image resource name and category as an integer. tempDirectory must exist
        /// first; if creating it fails, nothing is written.
        /// </summary>
        public void WritePopularItems()
        {
            if (((ILogWriter)log).IsInfoEnabled)
                ((ILogWriter)log).Info(StringTable.StringResources2.N1mX7xnWqy(69476));

            if (!System.IO.Directory.Exists(tempDirectory))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tempDirectory);
                }
                catch (Exception)
                {
                    if (((ILogWriter)log).IsErrorEnabled)
                        ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69518) + tempDirectory);
                    return;
                }
            }

            try
            {
                // With a null encoding XmlTextWriter writes UTF-8, and it replaces any existing
                // file.
                using (XmlTextWriter writer = new XmlTextWriter(outputPath, null))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement((string)ItemElement);
                    writer.WriteAttributeString((string)VersionAttribute, (string)FormatVersion);

                    foreach (MediaFormatHelper.PopularListItem popularItem in popularItems)
                    {
                        writer.WriteStartElement((string)ItemElement);
                        writer.WriteAttributeString((string)UrlAttribute, popularItem.Url);
                        writer.WriteAttributeString((string)TitleAttribute, popularItem.Title);
                        writer.WriteAttributeString((string)GroupIdAttribute, popularItem.GroupId.ToString());
                        writer.WriteAttributeString((string)ImageResourceAttribute, popularItem.ImageResourceName);
                        writer.WriteAttributeString((string)CategoryAttribute, ((int)popularItem.Category).ToString());
                        writer.WriteFullEndElement();
                    }

                    writer.WriteFullEndElement();
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                if (((ILogWriter)log).IsErrorEnabled)
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69550) + ex.Message);
            }

            if (((ILogWriter)log).IsInfoEnabled)
                ((ILogWriter)log).Info(StringTable.StringResources2.N1mX7xnWqy(69610));
        }

        /// <summary>
        /// Writes the item file: tempFilePath by default, playlistFilePath when toPlaylist is true.
        /// The order is Completed PendingItems first, then, for the temp file only, Completed
        /// Items, then dliItems walked backwards from just before CurrentItem. Write errors are
        /// logged and not rethrown.
        /// </summary>
        public void SaveItems(bool toPlaylist = false)
        {
            if (((ILogWriter)log).IsInfoEnabled)
                ((ILogWriter)log).Info(StringTable.StringResources2.N1mX7xnWqy(69652));

            if (!System.IO.Directory.Exists(tempDirectory))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tempDirectory);
                }
                catch (Exception)
                {
                    if (((ILogWriter)log).IsErrorEnabled)
                        ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69672) + tempDirectory);
                    return;
                }
            }

            try
            {
                lock (syncRoot)
                {
                    // The lock spans the whole write, so a locked load cannot read the file while
                    // it is half written.
                    using (XmlTextWriter writer = new XmlTextWriter(toPlaylist ? playlistFilePath : tempFilePath, null))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement((string)RootElement);
                        writer.WriteAttributeString((string)VersionAttribute, (string)FormatVersion);

                        for (int i = 0; i < PendingItems.Count; i++)
                        {
                            DliItem pendingItem = PendingItems[i];
                            // WriteItem opens an element only when it returns true, so the end
                            // element is written only then and a false return keeps the document
                            // balanced.
                            if (pendingItem.State == DliItem.ItemState.Completed && WriteItem(writer, pendingItem))
                            {
                                writer.WriteFullEndElement();
                            }
                        }

                        // The playlist file gets only the pending entries carried over from the
                        // temp file.
                        if (!toPlaylist)
                        {
                            for (int i = 0; i < Items.Count; i++)
                            {
                                DliItem item = Items[i];
                                if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item))
                                {
                                    writer.WriteFullEndElement();
                                }
                            }

                            // Example: with five entries and CurrentItem at index 3 the walk
                            // covers 2, 1, 0; with no CurrentItem it starts at 4. A CurrentItem
                            // not in the collection gives IndexOf -1, a start of -2, and nothing
                            // is written.
                            int index = CurrentItem != null
                                ? dliItems.IndexOf(CurrentItem) - 1
                                : dliItems.Count - 1;

                            for (; index >= 0; index--)
                            {
                                DliItem listItem = dliItems[index];
                                // Skips entries already written by the Items loop above. All other
                                // entries are written whatever their state; on reload only Ready
                                // and Completed ones are kept.
                                if (Items.Count > 0 && Items.IndexOf(listItem) >= 0 && listItem.State == DliItem.ItemState.Completed)
                                {
                                    continue;
                                }

                                if (WriteItem(writer, listItem))
                                {
                                    writer.WriteFullEndElement();
                                }
                            }
                        }

                        // Closes RootElement, which ReadItems requires before it accepts the file.
                        writer.WriteFullEndElement();
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (((ILogWriter)log).IsErrorEnabled)
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69704) + ex.Message);
            }

            if (((ILogWriter)log).IsInfoEnabled)
                ((ILogWriter)log).Info(StringTable.StringResources2.N1mX7xnWqy(69764));
        }

        /// <summary>
        /// Writes the start element and attributes of one item and returns true, leaving the end
        /// element to the caller. Opening items are saved as single entries in Ready state with
        /// empty paths, so they reload as plain URLs. Other items need a DliItemInfo from
        /// TryGetItemInfo; without one nothing is written and false is returned.
        /// </summary>
        private bool WriteItem(XmlTextWriter writer, DliItem item)
        {
            if (item.State == DliItem.ItemState.Opening)
            {
                writer.WriteStartElement((string)SingleItemElement);
                writer.WriteAttributeString((string)MultiItemAttribute, StringTable.StringResources2.N1mX7xnWqy(69908));
                writer.WriteAttributeString((string)StateAttribute, DliItem.ItemState.Ready.ToString());
                writer.WriteAttributeString((string)UrlAttribute, item.Url);
                writer.WriteAttributeString((string)TitleAttribute, item.Title);
                writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
                writer.WriteAttributeString((string)SelectedFormatAttribute, item.SelectedFormat);
                writer.WriteAttributeString((string)ImagePathAttribute, string.Empty);
                writer.WriteAttributeString((string)StatusAttribute, string.Empty);
                writer.WriteAttributeString((string)OutputFileNameAttribute, string.Empty);
                return true;
            }

            DliItemInfo info;
            if (!MediaDownloader.DownloadHelpers.TryGetItemInfo(item, out info))
            {
                return false;
            }

            // Multi items get MultiItemElement and the multi kind value, which ReadItem uses on
            // load to choose ReadMultiItem.
            writer.WriteStartElement((string)(item.IsMultiItem ? MultiItemElement : SingleItemElement));
            writer.WriteAttributeString((string)MultiItemAttribute,
                item.IsMultiItem
                    ? StringTable.StringResources2.N1mX7xnWqy(69920)
                    : StringTable.StringResources2.N1mX7xnWqy(69914));
            writer.WriteAttributeString((string)StateAttribute, item.State.ToString());
            writer.WriteAttributeString((string)UrlAttribute, item.Url);
            writer.WriteAttributeString((string)TitleAttribute, item.Title);
            writer.WriteAttributeString((string)EstimatedSizeAttribute, item.EstimatedSize);

            if (item.IsMultiItem)
            {
                writer.WriteAttributeString((string)VideoCountAttribute, item.VideoCount.ToString());
                // Prefers the live count of checked sub-items when the info holds that list.
                writer.WriteAttributeString((string)CheckedVideoCountAttribute,
                    info.CheckedSubItems != null
                        ? info.CheckedSubItems.Count.ToString()
                        : item.CheckedVideoCount.ToString());
                writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
                writer.WriteAttributeString((string)DefaultFormatAttribute, info.DefaultFormatForPlaylist.ToString());
            }
            else
            {
                writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
                writer.WriteAttributeString((string)SelectedFormatAttribute, item.SelectedFormat);
            }

            // When there is no usable image file but a thumbnail is in memory, the thumbnail is
            // saved into tempDirectory under a name built from the safe title. An existing file of
            // that name gets an index appended instead of being overwritten. ImagePath is updated
            // so that the next save reuses the file.
            if ((String.IsNullOrEmpty(item.ImagePath) || !System.IO.File.Exists(item.ImagePath)) && item.Thumbnail != null)
            {
                string thumbnailName = string.Format(StringTable.StringResources2.N1mX7xnWqy(69926),
                    FileUtils.MakeSafeName(item.Title), StringTable.StringResources2.N1mX7xnWqy(69942));
                string thumbnailPath = System.IO.Path.Combine(tempDirectory, thumbnailName);
                if (System.IO.File.Exists(thumbnailPath))
                {
                    thumbnailPath = FileUtils.AppendIndexToFileName(thumbnailPath);
                }

                try
                {
                    item.Thumbnail.Save(thumbnailPath);
                    // The attribute is written only after the save succeeds; if saving fails, the
                    // entry carries no image path.
                    writer.WriteAttributeString((string)ImagePathAttribute, thumbnailPath);
                    item.ImagePath = thumbnailPath;
                }
                catch (Exception ex)
                {
                    ((ILogWriter)log).Error(StringTable.StringResources2.N1mX7xnWqy(69954) + ex.ToString());
                }
            }
            else
            {
                writer.WriteAttributeString((string)ImagePathAttribute, item.ImagePath);
            }

            writer.WriteAttributeString((string)StatusAttribute, item.Status);
            writer.WriteAttributeString((string)OutputFileNameAttribute, info.OutputFileNameAfterDownloading);

            // Error details are written only for Failed items.
            if (item.State == DliItem.ItemState.Failed)
            {
                writer.WriteAttributeString((string)LastErrorAttribute, info.LastError.ToString());
                writer.WriteAttributeString((string)LastErrorMessageAttribute, info.LastErrorMessage);
            }

            // Completed items record the download date in DateFormat with the invariant culture,
            // matching ParseDate, plus the name of the current UI culture.
            if (item.State == DliItem.ItemState.Completed)
            {
                writer.WriteAttributeString((string)DownloadDateAttribute, info.DownloadDate.ToString((string)DateFormat, System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString((string)CultureAttribute,
                    System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            }

            return true;
        }

        #endregion
    }
}
