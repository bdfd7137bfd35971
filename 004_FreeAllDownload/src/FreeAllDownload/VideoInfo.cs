/*
 * Holds error-code constants with a function that maps component error codes onto them, plain
 * holders for download progress and counts, and a static command-line parser. ReadCmdArgs has to
 * run first, because it fills the static dictionary that every CommandLineHelper property reads.
 * Before that call the properties return their defaults: null strings, zero presets, AutoDownload
 * true and the other flags false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
	public abstract class VssErrCodes
	{
		public const UInt32 Success = 0;
		public const UInt32 UnknownError = 1;

		public const UInt32 ERROR_HTTP_BAD_REQUEST = 400;
		public const UInt32 ERROR_HTTP_NOT_FOUND = 404;

		public const UInt32 GetVideoInfoFailed = 1000;
		public const UInt32 MustBeLoggedInToGetVideo = 1001;
		public const UInt32 VideoIsUnavailable = 1002;
		public const UInt32 VideoIsPaid = 1003;
		public const UInt32 UnsupportedUrl = 1005;
		public const UInt32 NotAvailableInYourCountry = 1006;
		public const UInt32 VideoRemovedByUser = 1007;
		public const UInt32 VideoIsPrivate = 1008;
		public const UInt32 VideoNoLongerAvailable = 1009;
		public const UInt32 AgeRestrictedContent = 3000;
		public const UInt32 EnterVerificationCode = 3001;

		public const UInt32 ProtocolNotSupported = 4000;
		public const UInt32 RtmpNotSupported = 4001;
		public const UInt32 AdobePluginMissed = 4002;
		public const UInt32 SignatureNotFound = 4003;

		public const Int32 ProbablyMustBeLoggedInToGetRtmpVideo = 825;

		public static UInt32 HttpErrorCodeBase = 100;
		public static UInt32 BrareniaErrorCodeBase = GetVideoInfoFailed;
		public static UInt32 WinInetErrorCodeBase = 12000;

		public const UInt32 ERROR_INTERNET_TIMEOUT = 12002;
		public const UInt32 ERROR_INTERNET_LOGIN_FAILURE = 12015;
		public const UInt32 ERROR_INTERNET_CONNECTION_ABORTED = 12030;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UInt32 ComponentErrorToInternalError(UInt32 errorCode)
		{
			// The range checks read the static base fields at call time. With the current values,
			// 12002 is returned unchanged.
			if (errorCode >= VssErrCodes.WinInetErrorCodeBase)
			{
				return errorCode;
			}
			else if (errorCode >= VssErrCodes.HttpErrorCodeBase && errorCode < VssErrCodes.BrareniaErrorCodeBase)
			{
				// Codes from 100 to 999 count as HTTP status codes and are returned unchanged, so
				// 404 stays 404.
				return errorCode;
			}

			// Codes that are not in the switch fall to UnknownError. With the current ranges this
			// covers 1005, 4002, 4003 and anything else below 100 or between 1000 and 11999 that
			// is not listed, such as 2.
			switch (errorCode)
			{
				case 0:
					return VssErrCodes.Success;
				case 1:
					return VssErrCodes.UnknownError;
				case 1000:
					return VssErrCodes.GetVideoInfoFailed;
				case 1001:
					return VssErrCodes.MustBeLoggedInToGetVideo;
				case 1002:
					return VssErrCodes.VideoIsUnavailable;
				case 1003:
					return VssErrCodes.VideoIsPaid;
				case 1006:
					return VssErrCodes.NotAvailableInYourCountry;
				case 1007:
					return VssErrCodes.VideoRemovedByUser;
				case 1008:
					return VssErrCodes.VideoIsPrivate;
				case 1009:
					return VssErrCodes.VideoNoLongerAvailable;
				case 3000:
					return VssErrCodes.AgeRestrictedContent;
				case 3001:
					return VssErrCodes.EnterVerificationCode;
				case 4000:
					return VssErrCodes.ProtocolNotSupported;
				case 4001:
					return VssErrCodes.RtmpNotSupported;
				default:
					return VssErrCodes.UnknownError;
			}
		}

		protected VssErrCodes() { }
	}

	public class DownloadProgressData
	{
		/// <summary>
		/// These are stored exactly as the caller passed them; the constructor does no scaling or
		/// checking.
		/// </summary>
		public double dProgress, dElapsedTime, dSpeed;

		public DownloadProgressData(double progress, double elapsedTime, double speed)
		{
			dProgress = progress;
			dElapsedTime = elapsedTime;
			dSpeed = speed;
		}
	}

	public class DownloadStatistics
	{
		private Int32 downloadingVideosCount;
		private Int32 historyVideosCount;
		private Int32 downloadingPlaylistsCount;
		private Int32 historyPlaylistsCount;

		internal Int32 GetDownloadingVideosCount() { return downloadingVideosCount; }
		internal void SetDownloadingVideosCount(Int32 value) { downloadingVideosCount = value; }
		internal Int32 GetHistoryVideosCount() { return historyVideosCount; }
		internal void SetHistoryVideosCount(Int32 value) { historyVideosCount = value; }
		internal Int32 GetDownloadingPlaylistsCount() { return downloadingPlaylistsCount; }
		internal void SetDownloadingPlaylistsCount(Int32 value) { downloadingPlaylistsCount = value; }
		internal Int32 GetHistoryPlaylistsCount() { return historyPlaylistsCount; }
		internal void SetHistoryPlaylistsCount(Int32 value) { historyPlaylistsCount = value; }

		/// <summary>
		/// A new instance starts with all four counts at zero.
		/// </summary>
		internal DownloadStatistics()
		{
			downloadingVideosCount = 0;
			historyVideosCount = 0;
			downloadingPlaylistsCount = 0;
			historyPlaylistsCount = 0;
		}

		internal DownloadStatistics(Int32 downloadingVideosCount, Int32 historyVideosCount, Int32 downloadingPlaylistsCount, Int32 historyPlaylistsCount)
		{
			this.downloadingVideosCount = downloadingVideosCount;
			this.historyVideosCount = historyVideosCount;
			this.downloadingPlaylistsCount = downloadingPlaylistsCount;
			this.historyPlaylistsCount = historyPlaylistsCount;
		}
	}

	public class CommandLineHelper
	{
		/// <summary>
		/// This static dictionary is shared across the process. It maps each option name, including
		/// its leading dashes, to its joined value text, or to an empty string for a flag with no
		/// value.
		/// </summary>
		private static IDictionary<String, String> parsedOptions = new Dictionary<String, String>();

		#region Read
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Boolean ReadCmdArgs()
		{
			// Index 0 of the returned array is the program path, so the loop starts at 1. Tokens
			// that come before the first option starting with "--" are ignored.
			var args = Environment.GetCommandLineArgs();
			String key = "";
			String value = "";
			for (Int32 i = 1; i < args.Length; i++)
			{
				if (args[i].StartsWith("--"))
				{
					key = args[i];
					value = "";
					// Gathers every following token up to the next option. For example, "--url a b
					// --fast" stores "--url" as "a b" and "--fast" as an empty string.
					i++;
					for (; i < args.Length; i++)
					{
						if (args[i].StartsWith("--"))
						{
							// Steps back one token so that the outer loop's increment lands on the
							// option that ended this value.
							i--;
							break;
						}
						else
							value += args[i] + " ";
					}
					if (value.EndsWith(" "))
						value = value.TrimEnd(' ');
					// If an option appears more than once, the first occurrence is kept and later
					// values are dropped.
					if (!parsedOptions.ContainsKey(key))
						parsedOptions.Add(key, value);
				}
			}

			// Returns true whenever any argument follows the program path, even if none of them
			// starts with "--".
			return args.Length > 1;
		}
		#endregion

		#region Get
		public static Boolean Exit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return parsedOptions.ContainsKey("--exit"); }
		}
		public static Boolean RemoveUrlAfterProcessing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return parsedOptions.ContainsKey("--delete") || parsedOptions.ContainsKey("--remove"); }
		}
		public static String OutputDir
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String value = "";
				// Prefers "--output-dir" and falls back to "--output-path". If neither is present,
				// TryGetValue leaves null, so the property returns null.
				if (!parsedOptions.TryGetValue("--output-dir", out value))
					parsedOptions.TryGetValue("--output-path", out value);
				if (!String.IsNullOrEmpty(value))
					value = value.Replace("'", "\"");
				return value;
			}
		}
		public static Int32 PresetDIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String value = "";
				Int32 preset = 0;
				if (!parsedOptions.TryGetValue("--preset-d", out value))
					value = "";
				// A missing option or a value that does not parse leaves preset at 0, so
				// "--preset-d abc" yields 0.
				Int32.TryParse(value, out preset);
				return preset;
			}
		}
		public static Int32 PresetCIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String value = "";
				if (!parsedOptions.TryGetValue("--preset-c", out value))
					value = "";
				Int32 preset = 0;
				Int32.TryParse(value, out preset);
				return preset;
			}
		}
		public static String Urls
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String value = "";
				// Returns null when "--url" is absent. If several URLs follow the option, they
				// come back as one string joined by spaces.
				parsedOptions.TryGetValue("--url", out value);
				return value;
			}
		}
		public static String UrlsFilePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String value = "";
				parsedOptions.TryGetValue("--urls-file", out value);
				return value;
			}
		}
		public static Boolean AutoDownload
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return !parsedOptions.ContainsKey("--no-auto-download"); }
		}
		public static Boolean Fast
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return parsedOptions.ContainsKey("--fast"); }
		}
		#endregion
	}
}
