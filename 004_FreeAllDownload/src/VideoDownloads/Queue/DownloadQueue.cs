/*
 * Keeps a download list on disk as XML in a queue subfolder of the given folder, along with a
 * separate XML list of popular formats. SaveToFile parses the queue file. It gathers the URLs of
 * Ready entries into urls, rebuilds Completed entries into LoadedItems, and copies those into the
 * temp file through WriteItems(true). LoadItems later reads the temp file back into LoadedItems,
 * and WriteItems(false) writes LoadedItems, completed Items and the older entries of the shared
 * collection to the queue file. SaveToDisk writes PopularFormats and LoadFromFile reads it back.
 * Every reading method advances the one reader field, and LoadItems, SaveToFile and WriteItems
 * serialize on lockObject.
 */
namespace VideoDownloads.Queue
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using AlnoZa.AppFx;
using AlnoZa.Controls.Dl2View;
using AlnoZa.Utils;
using YouTubeStrings = AlnoZa.YouTubeResources.Strings;

internal partial class DownloadQueue
{
	/// <summary>
	/// Element and attribute names of both XML files, filled in by the static constructor. The
	/// writers and readers below use the same fields, so a file reads back only while both sides
	/// keep using them unchanged.
	/// </summary>
	public static readonly string RootElementName;
	public static readonly string VersionAttributeName;
	public static readonly string ItemElementName;
	public static readonly string SingleItemElementName;
	public static readonly string PlaylistElementName;
	public static readonly string FormatTagName;
	public static readonly string PopularTagName;
	public static readonly string ProgressTagName;
	public static readonly string ErrorTagName;
	public static readonly string InfoTagName;
	public static readonly string ThumbnailTagName;
	public static readonly string VideoCountAttributeName;
	public static readonly string CheckedVideoCountAttributeName;
	public static readonly string EstimatedSizeAttributeName;
	public static readonly string DefaultFormatAttributeName;
	public static readonly string KindAttributeName;
	public static readonly string StateAttributeName;
	public static readonly string StatusAttributeName;
	public static readonly string UrlAttributeName;
	public static readonly string TitleAttributeName;
	public static readonly string DurationAttributeName;
	public static readonly string SelectedFormatAttributeName;
	public static readonly string ImagePathAttributeName;
	public static readonly string OutputFileAttributeName;
	public static readonly string CheckedAttributeName;
	public static readonly string LastErrorAttributeName;
	public static readonly string LastErrorMessageAttributeName;
	public static readonly string DownloadDateAttributeName;
	public static readonly string CultureAttributeName;
	public static readonly string GroupIdAttributeName;
	public static readonly string ImageResourceAttributeName;
	public static readonly string CategoryAttributeName;

	/// <summary>
	/// Entries of the current session. WriteItems copies only the Completed ones, and
	/// WriteItems(false) skips them when it meets them again in the collection.
	/// </summary>
	public List<DliItem> Items;
	/// <summary>
	/// Completed entries rebuilt from a file by ReadItem. SaveToFile fills and then empties it,
	/// LoadItems appends to it, and WriteItems writes it before anything else.
	/// </summary>
	public List<DliItem> LoadedItems;
	/// <summary>
	/// Filled by LoadFromFile and written by SaveToDisk, keeping the same order in both directions.
	/// </summary>
	public List<MediaFormatHelper.PopularListItem> PopularFormats;

	/// <summary>
	/// Set by ReadItem when it reads a Completed entry and by the two setters below. Cleared by
	/// ClearItems and ClearTempFolder.
	/// </summary>
	private bool hasUnsavedChanges;
	/// <summary>
	/// Static, so the first instance creates it and every later instance shares it.
	/// </summary>
	private static ILogWriter logger;
	private static readonly string QueueName;
	private static readonly string PopularName;
	private static readonly string FormatVersion;
	private string queueFolder;
	private string queueFilePath;
	private string popularFilePath;
	private string tempFilePath;
	/// <summary>
	/// One reader shared by LoadItems, LoadFromFile, SaveToFile and the private Read helpers, which
	/// all advance it node by node.
	/// </summary>
	private XmlTextReader reader;
	/// <summary>
	/// Assigned only in SaveToFile, so GetUrls and JoinUrls need SaveToFile to have run first.
	/// ReadItem appends to it.
	/// </summary>
	private List<string> urls;
	/// <summary>
	/// Supplied by the caller. WriteItems(false) walks it backward from CurrentItem.
	/// </summary>
	private DliItemCollection collection;
	private static string DateFormat;
	/// <summary>
	/// Taken around the reader in LoadItems and SaveToFile and around the writer in WriteItems.
	/// LoadFromFile and SaveToDisk do not take it.
	/// </summary>
	private object lockObject;
	/// <summary>
	/// Marks where WriteItems(false) starts its backward walk of the collection. ClearItems resets
	/// it to null.
	/// </summary>
	private DliItem currentItem;

	/// <summary>
	/// Runs once before any member is used, so every name field is set before the first read or
	/// write.
	/// </summary>
	static DownloadQueue()
	{
		RootElementName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74490);
		VersionAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74508);
		ItemElementName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74526);
		SingleItemElementName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74552);
		PlaylistElementName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74566);
		FormatTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74586);
		PopularTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74612);
		ProgressTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74642);
		ErrorTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74668);
		InfoTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74684);
		ThumbnailTagName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74706);
		VideoCountAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74722);
		CheckedVideoCountAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74760);
		EstimatedSizeAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74800);
		DefaultFormatAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74830);
		KindAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74886);
		StateAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74898);
		StatusAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74912);
		UrlAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74928);
		TitleAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74938);
		DurationAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74952);
		SelectedFormatAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74972);
		ImagePathAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74988);
		OutputFileAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75010);
		CheckedAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75034);
		LastErrorAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75052);
		LastErrorMessageAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75074);
		DownloadDateAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75102);
		CultureAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75130);
		GroupIdAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75162);
		ImageResourceAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75180);
		CategoryAttributeName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75212);
		QueueName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75254);
		PopularName = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75272);
		FormatVersion = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75290);
		// DateFormat is used by WriteItem to format the download date and by ParseDate to read it
		// back, both with the invariant culture.
		DateFormat = M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(75300);
	}

	/// <summary>
	/// Builds the queue, temp and popular file paths under folder joined with QueueName. When the
	/// queue or popular file is missing there, it looks for it under a folder with the same last
	/// name beneath an AppData path from FileUtils and moves that older folder into place.
	/// </summary>
	public DownloadQueue(DliItemCollection itemCollection, string folder)
	{
		Items = new List<DliItem>();
		LoadedItems = new List<DliItem>();
		PopularFormats = new List<MediaFormatHelper.PopularListItem>();
		lockObject = new object();
		GMJLngcEfTC2XrPnbDJ(this);
		// Created only once, by the first instance, because the field is static.
		if (logger == null)
		{
			logger = Logger.GetLogger(typeof(DownloadQueue).Name);
		}
		collection = itemCollection;
		// The queue, temp and popular files all live in this folder, and WriteItem also saves
		// thumbnails here.
		queueFolder = Path.Combine(folder, QueueName);
		queueFilePath = Path.Combine(queueFolder, QueueName + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(70946));
		popularFilePath = Path.Combine(queueFolder, PopularName + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(70958));
		tempFilePath = Path.Combine(queueFolder, QueueName + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(70970));
		if (!File.Exists(queueFilePath))
		{
			try
			{
				string oldRoot = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(70990)) + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71006);
				// If folder ends with the given suffix, those characters are trimmed from its end
				// before Path.GetFileName takes the last path segment.
				string trimmedFolder = folder.EndsWith(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71012)) ? folder.TrimEnd(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71018).ToCharArray()) : folder;
				string folderName = Path.GetFileName(trimmedFolder);
				string oldFolder = Path.Combine(Path.Combine(oldRoot, folderName), QueueName);
				string oldQueueFile = Path.Combine(oldFolder, QueueName + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71024));
				// Only the queue file's presence is checked, but Directory.Move relocates the
				// whole older folder, including anything else inside it. A failure, such as a
				// target folder that already exists, is caught and logged.
				if (File.Exists(oldQueueFile))
				{
					Directory.Move(oldFolder, queueFolder);
				}
			}
			catch (Exception ex)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71036) + ex.Message);
			}
		}
		// Runs the same move for the popular file. It still runs after the block above has moved
		// the folder, but only if the popular file is still missing at the new location.
		if (!File.Exists(popularFilePath))
		{
			try
			{
				string oldRoot = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.AppData, M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71112)) + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71128);
				string trimmedFolder = folder.EndsWith(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71134)) ? folder.TrimEnd(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71140).ToCharArray()) : folder;
				string folderName = Path.GetFileName(trimmedFolder);
				string oldFolder = Path.Combine(Path.Combine(oldRoot, folderName), QueueName);
				string oldPopularFile = Path.Combine(oldFolder, PopularName + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71146));
				if (File.Exists(oldPopularFile))
				{
					Directory.Move(oldFolder, queueFolder);
				}
			}
			catch (Exception ex)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71158) + ex.Message);
			}
		}
	}

	public DliItem CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			currentItem = value;
		}
	}

	public bool HasPendingChanges
	{
		get
		{
			// True when the flag is set or Items holds at least one entry in any state. For
			// example, a single Ready entry in Items makes it true even with the flag cleared.
			return hasUnsavedChanges || (Items != null && Items.Count > 0);
		}
	}

	/// <summary>
	/// This setter and SaveRequired write the same flag. Neither has a getter, so the flag is read
	/// through HasPendingChanges and HasCompletedItems.
	/// </summary>
	public bool HasUnsavedChanges
	{
		set
		{
			hasUnsavedChanges = value;
		}
	}

	public bool SaveRequired
	{
		set
		{
			hasUnsavedChanges = value;
		}
	}

	/// <summary>
	/// Returns true as soon as one entry in Items is Completed. Otherwise it falls back to the
	/// flag, so it can be true with no completed entry in Items after ReadItem has loaded one from
	/// a file.
	/// </summary>
	public bool HasCompletedItems()
	{
		if (Items != null && Items.Count > 0)
		{
			foreach (DliItem item in Items)
			{
				if (item.State == DliItem.ItemState.Completed)
				{
					return true;
				}
			}
		}
		return hasUnsavedChanges;
	}

	/// <summary>
	/// Returns the popular-format file path, not the queue file path.
	/// </summary>
	public string GetFilePath()
	{
		return popularFilePath;
	}

	public IList<string> GetUrls()
	{
		// Read-only wrapper over the list that SaveToFile last built.
		return urls.AsReadOnly();
	}

	/// <summary>
	/// Joins urls with a separator that is added only after a non-empty result, so ["a","b"] gives
	/// a, separator, b. An empty list returns null, and a leading empty URL is not followed by a
	/// separator.
	/// </summary>
	public string JoinUrls()
	{
		string result = null;
		foreach (string url in urls)
		{
			if (!string.IsNullOrEmpty(result))
			{
				result = result + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71234);
			}
			result = result + url;
		}
		return result;
	}

	/// <summary>
	/// Resets only in-memory state; the files on disk are left as they are.
	/// </summary>
	public void ClearItems()
	{
		Items.Clear();
		LoadedItems.Clear();
		CurrentItem = null;
		hasUnsavedChanges = false;
	}

	public void ClearTempFolder()
	{
		if (logger.IsInfoEnabled)
		{
			logger.Info(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71240));
		}
		// Passes the whole queue folder to FileUtils.EmptyDirectory; that folder also holds the
		// queue, temp and popular files and the saved thumbnails.
		FileUtils.EmptyDirectory(queueFolder, null);
		hasUnsavedChanges = false;
	}

	/// <summary>
	/// Reads the temp file written by SaveToFile and appends its Completed entries to LoadedItems
	/// without clearing it first. Returns with no change when the file does not exist. Any read
	/// error discards everything in LoadedItems.
	/// </summary>
	public void LoadItems()
	{
		if (logger.IsDebugEnabled)
		{
			logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71282));
		}
		if (!File.Exists(tempFilePath))
		{
			return;
		}
		lock (lockObject)
		{
			try
			{
				reader = new XmlTextReader(tempFilePath);
				// With a null XmlResolver, DTDs and external entities referenced by the file are
				// not fetched.
				reader.XmlResolver = null;
			}
			catch (Exception ex)
			{
				if (logger.IsWarningEnabled)
				{
					logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71334), ex.Message));
				}
			}
			try
			{
				// These three calls must run in this order because each one advances the shared
				// reader: the declaration, then the root start tag, then the entries up to the
				// root's end tag.
				ReadXmlDeclaration();
				ReadStartElement(RootElementName);
				ReadItemElements();
			}
			catch (XmlException ex)
			{
				if (logger.IsWarningEnabled)
				{
					logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71492), ex.Message));
				}
				// Partial results are dropped, so a damaged file yields no entries rather than
				// only some of them.
				LoadedItems.Clear();
			}
			catch (Exception ex)
			{
				if (logger.IsWarningEnabled)
				{
					logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71650), ex.Message));
				}
				LoadedItems.Clear();
			}
			finally
			{
				reader.Close();
			}
		}
	}

	/// <summary>
	/// Reads the popular-format file written by SaveToDisk into PopularFormats. The root element
	/// and each entry both use ItemElementName.
	/// </summary>
	public void LoadFromFile()
	{
		if (logger.IsDebugEnabled)
		{
			logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71772));
		}
		if (!File.Exists(popularFilePath))
		{
			return;
		}
		try
		{
			reader = new XmlTextReader(popularFilePath);
			reader.XmlResolver = null;
		}
		catch (Exception ex)
		{
			if (logger.IsWarningEnabled)
			{
				logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71824), ex.Message));
			}
		}
		try
		{
			// Cleared before parsing, so a read that fails midway keeps only the formats read
			// before the error.
			PopularFormats.Clear();
			ReadXmlDeclaration();
			ReadStartElement(ItemElementName);
			// Any element other than ItemElementName aborts the read. End tags and whitespace are
			// passed over without checks.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name.Equals(ItemElementName))
					{
						ReadPopularFormat();
					}
					else
					{
						throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(71982) + reader.Name);
					}
				}
			}
		}
		catch (XmlException ex)
		{
			if (logger.IsWarningEnabled)
			{
				logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72036), ex.Message));
			}
			LoadedItems.Clear();
		}
		catch (Exception ex)
		{
			if (logger.IsWarningEnabled)
			{
				logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72194), ex.Message));
			}
			LoadedItems.Clear();
		}
		finally
		{
			reader.Close();
		}
	}

	/// <summary>
	/// Despite its name, this first parses the queue file. URLs of Ready entries go into a fresh
	/// urls list and Completed entries into LoadedItems. WriteItems(true) then copies those entries
	/// into the temp file, and LoadedItems is emptied again.
	/// </summary>
	public void SaveToFile()
	{
		if (logger.IsDebugEnabled)
		{
			logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72316));
		}
		lock (lockObject)
		{
			try
			{
				reader = new XmlTextReader(queueFilePath);
				reader.XmlResolver = null;
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72368), ex.Message));
				}
			}
			try
			{
				// urls is replaced on each call, so URLs from an earlier run are not kept.
				urls = new List<string>();
				LoadedItems.Clear();
				ReadXmlDeclaration();
				ReadStartElement(RootElementName);
				ReadItemElements();
				WriteItems(true);
				// Emptied after the copy, so these entries stay only in the temp file until
				// LoadItems reads them back.
				LoadedItems.Clear();
			}
			catch (XmlException ex)
			{
				if (logger.IsWarningEnabled)
				{
					logger.Warning(string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72526), ex.Message));
				}
				LoadedItems.Clear();
			}
			catch
			{
				if (logger.IsWarningEnabled)
				{
					logger.Warning(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72684));
				}
				LoadedItems.Clear();
			}
			finally
			{
				reader.Close();
			}
		}
	}

	/// <summary>
	/// Reads one node and requires it to be the XML declaration, which WriteStartDocument emits. A
	/// file that lacks it is rejected.
	/// </summary>
	private void ReadXmlDeclaration()
	{
		reader.Read();
		if (reader.NodeType != XmlNodeType.XmlDeclaration)
		{
			throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72766));
		}
	}

	/// <summary>
	/// Advances one node; IsStartElement then moves to content and checks for a start tag with the
	/// given name.
	/// </summary>
	private void ReadStartElement(string name)
	{
		reader.Read();
		if (!reader.IsStartElement(name))
		{
			throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72828) + name);
		}
	}

	/// <summary>
	/// Walks the rest of the document after the root start tag. Each recognized entry element goes
	/// to ReadItem along with its kind attribute, and whitespace and comments are ignored; any
	/// other element, end tag or node type throws XmlException. The file counts as complete only if
	/// the root's end tag was seen, so a truncated file throws after the loop.
	/// </summary>
	private void ReadItemElements()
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
					// A missing or non-numeric kind yields 0, because int.TryParse overwrites the
					// -1 that ParseNumber starts with. ReadItem treats 0 as a single video and 1
					// as a playlist.
					ParseNumber(reader.GetAttribute(KindAttributeName), out kind);
					ReadItem(kind);
				}
				else if (!reader.Name.Equals(ItemElementName))
				{
					throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72898) + reader.Name);
				}
			}
			else if (nodeType != XmlNodeType.Comment)
			{
				switch (nodeType)
				{
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						// End tags of entries are expected here because WriteItem's callers close
						// every entry with a full end tag. Only the root's end tag marks the
						// document as finished.
						if (!IsItemElementName(reader.Name) && !reader.Name.Equals(ItemElementName))
						{
							if (!reader.Name.Equals(RootElementName))
							{
								throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(72952) + reader.Name);
							}
							rootClosed = true;
						}
						break;
					default:
						throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73002) + reader.NodeType.ToString());
				}
			}
			// Pumps the Windows Forms message queue after every node, so the UI keeps handling
			// messages during a long read.
			System.Windows.Forms.Application.DoEvents();
		}
		if (!rootClosed)
		{
			throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73048));
		}
	}

	/// <summary>
	/// Decides by state what an entry contributes. A Ready entry only adds its URL to urls, with a
	/// playlist's children skipped; Failed and Cancelled entries are dropped; a Completed entry
	/// becomes a new DliItem in LoadedItems. For example, state Completed with kind 1 is rebuilt
	/// through ReadPlaylist, while state Ready with kind 1 only adds its URL.
	/// </summary>
	private void ReadItem(int kind)
	{
		DliItem.ItemState state = ParseState(reader.GetAttribute(StateAttributeName));
		if (state == DliItem.ItemState.Ready)
		{
			urls.Add(reader.GetAttribute(UrlAttributeName));
			// The playlist's child nodes must be consumed here; otherwise ReadItemElements would
			// meet them as top-level entries.
			if (kind > 0)
			{
				SkipPlaylist();
			}
			return;
		}
		if (state != DliItem.ItemState.Completed)
		{
			return;
		}
		HasUnsavedChanges = true;
		DliItem item = new DliItem(reader.GetAttribute(UrlAttributeName));
		item.State = state;
		// A Completed entry with a kind other than 0 or 1 is still added, holding only its URL and
		// state.
		if (kind == 0)
		{
			ReadItemAttributes(item, false);
		}
		else if (kind == 1)
		{
			ReadPlaylist(item);
		}
		LoadedItems.Add(item);
	}

	/// <summary>
	/// Builds one popular-format entry from the current element. Entries whose lowercased title
	/// contains a fixed text are skipped. A missing or non-numeric group id or category becomes 0
	/// before the category is cast to the enum.
	/// </summary>
	private void ReadPopularFormat()
	{
		string url = reader.GetAttribute(UrlAttributeName);
		string title = reader.GetAttribute(TitleAttributeName);
		if (title.ToLower().Contains(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73146)))
		{
			return;
		}
		string groupIdText = reader.GetAttribute(GroupIdAttributeName);
		string imageResource = reader.GetAttribute(ImageResourceAttributeName);
		string categoryText = reader.GetAttribute(CategoryAttributeName);
		uint groupId = 0;
		uint.TryParse(groupIdText, out groupId);
		uint category = 0;
		uint.TryParse(categoryText, out category);
		MediaFormatHelper.PopularListItem format = new MediaFormatHelper.PopularListItem(url, title, groupId, (MediaFormatHelper.PopularListCategory)category, imageResource);
		PopularFormats.Add(format);
	}

	/// <summary>
	/// Turns a stored download date into a DateTime, and an empty or missing value gives the
	/// current time. Five text replacements are applied first, then ParseExact with DateFormat and
	/// the invariant culture, the same pair WriteItem formats with. A value that still does not
	/// match is logged, and the current time is returned instead.
	/// </summary>
	private DateTime ParseDate(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73168));
			return DateTime.Now;
		}
		DateTime result = DateTime.Now;
		CultureInfo culture = CultureInfo.InvariantCulture;
		value = value.Replace(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73272), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73278));
		value = value.Replace(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73284), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73290));
		value = value.Replace(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73296), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73302));
		value = value.Replace(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73308), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73314));
		value = value.Replace(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73320), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73326));
		try
		{
			result = DateTime.ParseExact(value, DateFormat, culture);
		}
		catch (Exception ex)
		{
			logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73332) + value + M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73394) + ex.ToString());
		}
		return result;
	}

	/// <summary>
	/// Copies one video's attributes onto item and attaches a new DliItemInfo as UserData.
	/// Durations are stored as TimeSpan text, so "00:03:25" becomes 205 seconds. A missing or
	/// unparsable duration or last error stays 0.
	/// </summary>
	private void ReadItemAttributes(DliItem item, bool belongsToPlaylist)
	{
		string title = reader.GetAttribute(TitleAttributeName);
		string duration = reader.GetAttribute(DurationAttributeName);
		string selectedFormat = reader.GetAttribute(SelectedFormatAttributeName);
		string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
		string imagePath = reader.GetAttribute(ImagePathAttributeName);
		string status = reader.GetAttribute(StatusAttributeName);
		string outputFile = reader.GetAttribute(OutputFileAttributeName);
		string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
		string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
		uint lastError = 0;
		TimeSpan durationSpan = TimeSpan.FromSeconds(0D);
		item.Title = title;
		item.EstimatedSize = estimatedSize;
		item.ImagePath = imagePath;
		try
		{
			uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
			TimeSpan.TryParse(duration, out durationSpan);
		}
		catch
		{
		}
		item.Duration = (int)durationSpan.TotalSeconds;
		item.SelectedFormat = selectedFormat;
		DliItemInfo info = new DliItemInfo();
		info.InfoDetectedSuccessfully = true;
		info.BelongsToPlaylist = belongsToPlaylist;
		info.OutputFileNameAfterDownloading = outputFile;
		info.DownloadDate = ParseDate(downloadDate);
		// Only playlist children take their checked flag and state from the element; a top-level
		// entry keeps the state ReadItem already set. The checked flag is true only for the exact
		// value 1.
		if (belongsToPlaylist)
		{
			int checkedValue;
			ParseNumber(reader.GetAttribute(CheckedAttributeName), out checkedValue);
			item.Checked = checkedValue == 1;
			item.State = ParseState(reader.GetAttribute(StateAttributeName));
		}
		item.Status = status;
		// A Failed entry without status text gets NoVideoToDownload, which the next check then
		// marks as a fatal failure.
		if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
		{
			item.Status = YouTubeStrings.NoVideoToDownload;
		}
		// Any of these three status texts sets IsFailedFatally, whatever the item's state.
		if (item.Status.Equals(YouTubeStrings.NoVideoToDownload) || item.Status.Equals(YouTubeStrings.DownloadingError) || item.Status.Equals(YouTubeStrings.ConversionError))
		{
			item.IsFailedFatally = true;
		}
		info.LastError = lastError;
		info.LastErrorMessage = lastErrorMessage;
		item.UserData = info;
	}

	/// <summary>
	/// Fills the playlist item from its attributes, then reads each child entry as a sub-item with
	/// belongsToPlaylist true and adds it to the playlist's info. Reading stops at the playlist's
	/// end tag. An empty playlist element has no end tag, so the method returns right after the
	/// attributes.
	/// </summary>
	private void ReadPlaylist(DliItem item)
	{
		DliItemInfo info = ReadPlaylistAttributes(item);
		if (reader.IsEmptyElement)
		{
			return;
		}
		while (reader.Read())
		{
			XmlNodeType nodeType = reader.NodeType;
			if (nodeType == XmlNodeType.Element)
			{
				if (!IsItemElementName(reader.Name))
				{
					throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73410) + reader.Name);
				}
				DliItem subItem = new DliItem(reader.GetAttribute(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73400)));
				ReadItemAttributes(subItem, true);
				info.AddSubItem(subItem);
			}
			else if (nodeType != XmlNodeType.Comment)
			{
				switch (nodeType)
				{
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						// The playlist's end tag ends the loop, and ReadItemElements carries on
						// from the next node.
						if (reader.Name == PlaylistElementName)
						{
							return;
						}
						if (reader.Name != SingleItemElementName)
						{
							throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73464) + reader.Name);
						}
						break;
					default:
						throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73514) + reader.NodeType.ToString());
				}
			}
			System.Windows.Forms.Application.DoEvents();
		}
	}

	/// <summary>
	/// Marks item as a playlist and sets its counts, duration, format and state. Returns a
	/// DliItemInfo marked ready to download, whose OutputFolder and OutputFileNameAfterDownloading
	/// both come from the one output attribute. Counts and the default format become 0 when missing
	/// or non-numeric.
	/// </summary>
	private DliItemInfo ReadPlaylistAttributes(DliItem item)
	{
		string title = reader.GetAttribute(TitleAttributeName);
		string imagePath = reader.GetAttribute(ImagePathAttributeName);
		string status = reader.GetAttribute(StatusAttributeName);
		string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
		string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
		string duration = reader.GetAttribute(DurationAttributeName);
		int videoCount = 0;
		int checkedVideoCount = 0;
		int defaultFormat = 0;
		string outputFile = reader.GetAttribute(OutputFileAttributeName);
		string selectedFormat = reader.GetAttribute(SelectedFormatAttributeName);
		string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
		uint lastError = 0;
		TimeSpan durationSpan = TimeSpan.FromSeconds(0D);
		try
		{
			uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
			int.TryParse(reader.GetAttribute(VideoCountAttributeName), out videoCount);
			int.TryParse(reader.GetAttribute(CheckedVideoCountAttributeName), out checkedVideoCount);
			int.TryParse(reader.GetAttribute(DefaultFormatAttributeName), out defaultFormat);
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
		item.State = ParseState(reader.GetAttribute(StateAttributeName));
		item.Status = status;
		if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
		{
			item.Status = YouTubeStrings.NoVideoToDownload;
		}
		if (item.Status.Equals(YouTubeStrings.NoVideoToDownload) || item.Status.Equals(YouTubeStrings.DownloadingError) || item.Status.Equals(YouTubeStrings.ConversionError))
		{
			item.IsFailedFatally = true;
		}
		DliItemInfo info = new DliItemInfo();
		info.InfoDetectedSuccessfully = true;
		info.BelongsToPlaylist = false;
		info.ItemsReadyToDownload = true;
		info.OutputFolder = outputFile;
		info.OutputFileNameAfterDownloading = outputFile;
		info.LastErrorMessage = lastErrorMessage;
		info.LastError = lastError;
		info.DefaultFormatForPlaylist = defaultFormat;
		info.DownloadDate = ParseDate(downloadDate);
		item.UserData = info;
		return info;
	}

	/// <summary>
	/// Consumes a Ready playlist's children without building items. Child elements must be single
	/// entries, and their end tags are passed over. Reading stops at the end tag with a fixed name;
	/// any other end tag or node type throws.
	/// </summary>
	private void SkipPlaylist()
	{
		while (reader.Read())
		{
			XmlNodeType nodeType = reader.NodeType;
			if (nodeType == XmlNodeType.Element)
			{
				if (reader.Name != SingleItemElementName)
				{
					throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73560) + reader.Name);
				}
			}
			else if (nodeType != XmlNodeType.Comment)
			{
				switch (nodeType)
				{
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						if (reader.Name == SingleItemElementName)
						{
							break;
						}
						if (reader.Name != M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73626))
						{
							throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73646) + reader.Name);
						}
						return;
					default:
						throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73712) + reader.NodeType.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Matches the exact, case-sensitive enum name. Null, any other text, and states other than the
	/// four listed all map to Ready, so a missing state attribute makes ReadItem treat the entry as
	/// Ready and collect its URL.
	/// </summary>
	private DliItem.ItemState ParseState(string value)
	{
		if (DliItem.ItemState.Ready.ToString().Equals(value))
		{
			return DliItem.ItemState.Ready;
		}
		if (DliItem.ItemState.Completed.ToString().Equals(value))
		{
			return DliItem.ItemState.Completed;
		}
		if (DliItem.ItemState.Failed.ToString().Equals(value))
		{
			return DliItem.ItemState.Failed;
		}
		if (DliItem.ItemState.Cancelled.ToString().Equals(value))
		{
			return DliItem.ItemState.Cancelled;
		}
		return DliItem.ItemState.Ready;
	}

	/// <summary>
	/// True for any of the seven entry element names. The list is rebuilt on every call.
	/// </summary>
	private bool IsItemElementName(string name)
	{
		string[] names = new string[]
		{
			PlaylistElementName,
			FormatTagName,
			PopularTagName,
			ProgressTagName,
			ErrorTagName,
			InfoTagName,
			SingleItemElementName
		};
		List<string> list = new List<string>(names);
		return list.IndexOf(name) != -1;
	}

	/// <summary>
	/// Sets number with int.TryParse, which leaves 0 on failure: "1" gives 1, while null or "x"
	/// gives 0.
	/// </summary>
	private void ParseNumber(string value, out int number)
	{
		number = -1;
		try
		{
			int.TryParse(value, out number);
		}
		catch (Exception)
		{
			throw new XmlException(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73758) + value);
		}
	}

	/// <summary>
	/// Writes the queue file, not the temp file, from LoadedItems, Items and the collection.
	/// </summary>
	public void ReloadItems()
	{
		logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73796));
		WriteItems(false);
		logger.Debug(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73852));
	}

	/// <summary>
	/// File.Delete does not throw for a file that does not exist, so only other failures are
	/// logged.
	/// </summary>
	public void DeleteTempFile()
	{
		try
		{
			File.Delete(tempFilePath);
		}
		catch (Exception)
		{
			if (logger.IsErrorEnabled)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73910) + tempFilePath);
			}
		}
	}

	/// <summary>
	/// Writes PopularFormats to the popular-format file, creating the queue folder first. If the
	/// folder cannot be created, it logs and returns without writing. The root and each entry use
	/// ItemElementName, matching what LoadFromFile expects.
	/// </summary>
	public void SaveToDisk()
	{
		if (logger.IsInfoEnabled)
		{
			logger.Info(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(73962));
		}
		if (!Directory.Exists(queueFolder))
		{
			try
			{
				Directory.CreateDirectory(queueFolder);
			}
			catch (Exception)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74004) + queueFolder);
				}
				return;
			}
		}
		try
		{
			using (XmlTextWriter writer = new XmlTextWriter(popularFilePath, null))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement(ItemElementName);
				writer.WriteAttributeString(VersionAttributeName, FormatVersion);
				foreach (MediaFormatHelper.PopularListItem format in PopularFormats)
				{
					writer.WriteStartElement(ItemElementName);
					writer.WriteAttributeString(UrlAttributeName, format.Url);
					writer.WriteAttributeString(TitleAttributeName, format.Title);
					writer.WriteAttributeString(GroupIdAttributeName, format.GroupId.ToString());
					writer.WriteAttributeString(ImageResourceAttributeName, format.ImageResourceName);
					// Category is written as its integer value; LoadFromFile parses it as uint and
					// casts it back.
					writer.WriteAttributeString(CategoryAttributeName, ((int)format.Category).ToString());
					writer.WriteFullEndElement();
				}
				writer.WriteFullEndElement();
				writer.Flush();
				writer.Close();
			}
		}
		catch (Exception ex)
		{
			if (logger.IsErrorEnabled)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74036) + ex.Message);
			}
		}
		if (logger.IsInfoEnabled)
		{
			logger.Info(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74096));
		}
	}

	/// <summary>
	/// Writes the queue file, or the temp file when toTempFile is true. Completed entries of
	/// LoadedItems always come first; only the queue file also gets the Completed entries of Items
	/// and then the collection's entries before CurrentItem. Each entry is closed here only when
	/// WriteItem returns true, because WriteItem leaves its element open.
	/// </summary>
	public void WriteItems(bool toTempFile = false)
	{
		if (logger.IsInfoEnabled)
		{
			logger.Info(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74138));
		}
		if (!Directory.Exists(queueFolder))
		{
			try
			{
				Directory.CreateDirectory(queueFolder);
			}
			catch (Exception)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74158) + queueFolder);
				}
				return;
			}
		}
		try
		{
			lock (lockObject)
			{
				// The writer is created inside the lock, so it cannot overlap with the reads in
				// SaveToFile and LoadItems that take the same lock.
				using (XmlTextWriter writer = new XmlTextWriter(toTempFile ? tempFilePath : queueFilePath, null))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(RootElementName);
					writer.WriteAttributeString(VersionAttributeName, FormatVersion);
					for (int i = 0; i < LoadedItems.Count; i++)
					{
						DliItem item = LoadedItems[i];
						// Only Completed entries are written here, so Failed or Cancelled entries
						// in LoadedItems are left out.
						if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item))
						{
							writer.WriteFullEndElement();
						}
					}
					if (!toTempFile)
					{
						for (int i = 0; i < Items.Count; i++)
						{
							DliItem item = Items[i];
							if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item))
							{
								writer.WriteFullEndElement();
							}
						}
						// Starts just before CurrentItem and walks toward index 0. With 5 entries
						// and CurrentItem at index 3, indexes 2, 1 and 0 are written; with no
						// CurrentItem, 4 down to 0. If CurrentItem is not in the collection,
						// IndexOf gives -1, the start is -2, and nothing is written.
						int index = CurrentItem == null ? collection.Count - 1 : collection.IndexOf(CurrentItem) - 1;
						for (; index >= 0; index--)
						{
							DliItem item = collection[index];
							// Skips entries already written from Items as Completed, so they do
							// not appear twice. Entries in any other state are written from here.
							if (Items.Count > 0 && Items.IndexOf(item) >= 0 && item.State == DliItem.ItemState.Completed)
							{
								continue;
							}
							if (WriteItem(writer, item))
							{
								writer.WriteFullEndElement();
							}
						}
					}
					writer.WriteFullEndElement();
					writer.Flush();
					writer.Close();
				}
			}
		}
		catch (Exception ex)
		{
			if (logger.IsErrorEnabled)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74190) + ex.Message);
			}
		}
		if (logger.IsInfoEnabled)
		{
			logger.Info(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74250));
		}
	}

	/// <summary>
	/// Starts an element for item and writes its attributes but leaves the element open; the caller
	/// writes the end tag only when this returns true. An item still Opening is stored as a Ready
	/// single entry with empty image, status and output, so the next SaveToFile collects its URL.
	/// Any other item needs a DliItemInfo from EJfVshM1f0, and nothing is written when that returns
	/// false.
	/// </summary>
	private bool WriteItem(XmlTextWriter writer, DliItem item)
	{
		if (item.State == DliItem.ItemState.Opening)
		{
			writer.WriteStartElement(SingleItemElementName);
			writer.WriteAttributeString(KindAttributeName, M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74394));
			writer.WriteAttributeString(StateAttributeName, DliItem.ItemState.Ready.ToString());
			writer.WriteAttributeString(UrlAttributeName, item.Url);
			writer.WriteAttributeString(TitleAttributeName, item.Title);
			writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
			writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
			writer.WriteAttributeString(ImagePathAttributeName, string.Empty);
			writer.WriteAttributeString(StatusAttributeName, string.Empty);
			writer.WriteAttributeString(OutputFileAttributeName, string.Empty);
			return true;
		}
		DliItemInfo info;
		if (!DM071USXNdmx7eCvsk.osXixtYUiPE5js4dJV.EJfVshM1f0(item, out info))
		{
			return false;
		}
		writer.WriteStartElement(item.IsMultiItem ? PlaylistElementName : SingleItemElementName);
		writer.WriteAttributeString(KindAttributeName, item.IsMultiItem ? M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74406) : M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74400));
		writer.WriteAttributeString(StateAttributeName, item.State.ToString());
		writer.WriteAttributeString(UrlAttributeName, item.Url);
		writer.WriteAttributeString(TitleAttributeName, item.Title);
		writer.WriteAttributeString(EstimatedSizeAttributeName, item.EstimatedSize);
		if (item.IsMultiItem)
		{
			writer.WriteAttributeString(VideoCountAttributeName, item.VideoCount.ToString());
			// Uses the count of checked sub-items when that list exists, otherwise the stored
			// count. Sub-items themselves are not written, only the counts.
			int checkedCount = info.CheckedSubItems != null ? info.CheckedSubItems.Count : item.CheckedVideoCount;
			writer.WriteAttributeString(CheckedVideoCountAttributeName, checkedCount.ToString());
			writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
			writer.WriteAttributeString(DefaultFormatAttributeName, info.DefaultFormatForPlaylist.ToString());
		}
		else
		{
			writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
			writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
		}
		// A thumbnail is saved only when the item has no image file on disk but does have a
		// thumbnail. The file name comes from the title made safe, with an index appended if that
		// name is taken. ImagePath is updated so later writes reuse the file. If saving fails, no
		// image attribute is written.
		if ((string.IsNullOrEmpty(item.ImagePath) || !File.Exists(item.ImagePath)) && item.Thumbnail != null)
		{
			string fileName = string.Format(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74412), FileUtils.MakeSafeName(item.Title), M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74428));
			string imagePath = Path.Combine(queueFolder, fileName);
			if (File.Exists(imagePath))
			{
				imagePath = FileUtils.AppendIndexToFileName(imagePath);
			}
			try
			{
				item.Thumbnail.Save(imagePath);
				writer.WriteAttributeString(ImagePathAttributeName, imagePath);
				item.ImagePath = imagePath;
			}
			catch (Exception ex)
			{
				logger.Error(M86lDhjXQOpZFqZJNE.IaIthjAKKGV71xf5o4.hGrjhdLGUT(74440) + ex.ToString());
			}
		}
		else
		{
			writer.WriteAttributeString(ImagePathAttributeName, item.ImagePath);
		}
		writer.WriteAttributeString(StatusAttributeName, item.Status);
		writer.WriteAttributeString(OutputFileAttributeName, info.OutputFileNameAfterDownloading);
		// Error details are written only for Failed entries, and the download date and UI culture
		// only for Completed ones. A Completed entry read back without a date gets the current
		// time from ParseDate.
		if (item.State == DliItem.ItemState.Failed)
		{
			writer.WriteAttributeString(LastErrorAttributeName, info.LastError.ToString());
			writer.WriteAttributeString(LastErrorMessageAttributeName, info.LastErrorMessage);
		}
		if (item.State == DliItem.ItemState.Completed)
		{
			// Uses DateFormat with the invariant culture, the same pair ParseDate reads with.
			writer.WriteAttributeString(DownloadDateAttributeName, info.DownloadDate.ToString(DateFormat, CultureInfo.InvariantCulture));
			writer.WriteAttributeString(CultureAttributeName, Thread.CurrentThread.CurrentUICulture.Name);
		}
		return true;
	}
}
}
