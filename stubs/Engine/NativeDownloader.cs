// Stand-in for the native download engine: any http(s) link is one video (or, when its body is a list of links, a playlist), fetched with plain HTTP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AlnoZa;

public static class NativeDownloader
{
    public static string s_pszConfig_downloadThreadCount = "download.threadCount";
    public static string s_pszConfig_maxDownloadSpeed = "download.maxSpeed";
    public static string s_pszConfig_videoCountLimitForPlaylists = "speedUp.videoCountLimitForPlaylists";
    public static string s_pszConfig_instagramType = "instagram.type";
    public static string s_pszConfig_optionsShow3DFormats = "options.show3DFormats";

    private static readonly Dictionary<string, string> properties = new Dictionary<string, string>();
    private static readonly Dictionary<uint, string> jobs = new Dictionary<uint, string>();
    private static readonly Dictionary<uint, Transfer> transfers = new Dictionary<uint, Transfer>();
    private static IWebProxy proxy = WebRequest.DefaultWebProxy;
    private static int lastId;

    /// <summary>One download: its copy loop runs while Running is set.</summary>
    private class Transfer
    {
        public long Bytes;
        public volatile int Error;
        public volatile bool Done;
        public volatile bool Stopped;
        public volatile HttpWebRequest Request;
        public readonly ManualResetEvent Running = new ManualResetEvent(true);
    }

    /// <summary>Sets the proxy every request goes through; an empty address means none.</summary>
    public static void init(string address, string port, string user, string password)
    {
        WebProxy webProxy = string.IsNullOrEmpty(address) ? null : new WebProxy(string.IsNullOrEmpty(port) ? address : address + ":" + port);
        if (webProxy != null && !string.IsNullOrEmpty(user))
            webProxy.Credentials = new NetworkCredential(user, password);
        proxy = webProxy;
    }

    public static void setProperty(string name, string value)
    {
        lock (properties)
            properties[name] = value;
    }

    /// <summary>
    /// Writes the links found in the text, joined with the separator Main splits on. Links may
    /// also stand apart by the separator the saved list joins them with (PlaylistStore.JoinNames).
    /// </summary>
    public static void parseUrlsFromText(string text, StringBuilder buffer, uint size)
    {
        List<string> links = new List<string>();
        text = text.Replace(StringTable.StringResources2.N1mX7xnWqy(66748), "\n");
        foreach (Match match in Regex.Matches(text, @"https?://[^\s""'<>]+"))
            links.Add(match.Value.TrimEnd('.', ',', ';'));
        buffer.Length = 0;
        buffer.Append(string.Join(StringLookup.Get(11848), links));
    }

    /// <summary>
    /// Makes a job of the link and writes the link back. A link that is not http(s) is invalid
    /// (-1), one whose body is a list of links is a playlist, any other is one video (1).
    /// </summary>
    public static int addJob_raw(string url, StringBuilder buffer, uint size, ref int urlType, ref uint subType, ref uint jobId)
    {
        jobId = (uint)Interlocked.Increment(ref lastId);
        lock (jobs)
            jobs[jobId] = url;
        buffer.Length = 0;
        buffer.Append(url);
        urlType = !Regex.IsMatch(url, @"^https?://\S+$") ? -1 : ListedLinks(url) != null ? (int)dlhpr_extern.UrlType.k_DM_URL_PLIST : 1;
        subType = 0;
        return 0;
    }

    public static void parsePageWithEmbeddedLinks(string url, StringBuilder buffer, uint size)
    {
    }

    public static int normalizePlaylistUrl(uint jobId, string url, ref int urlType, ref int subType, StringBuilder buffer, uint size)
    {
        buffer.Length = 0;
        buffer.Append(url);
        return 0;
    }

    /// <summary>
    /// Writes one entry a link (the link, then its title), joined with the separators Main splits
    /// on, at most the playlist cap Main set (videoCountLimitForPlaylists). No header: Main reads only
    /// header lines that no placeholder can start.
    /// </summary>
    public static int parsePlaylist(string url, int urlType, int subType, StringBuilder header, uint headerSize, StringBuilder entries, uint entriesSize)
    {
        List<string> links = ListedLinks(url);
        if (links == null)
            return 1;
        string limitText;
        int limit;
        lock (properties)
            properties.TryGetValue(s_pszConfig_videoCountLimitForPlaylists, out limitText);
        if (int.TryParse(limitText, out limit) && limit > 0 && links.Count > limit)
            links.RemoveRange(limit, links.Count - limit);
        entries.Length = 0;
        foreach (string link in links)
            entries.Append(Utf8Chars(link + StringTable.StringResources2.GetString(12816) + TitleOf(new Uri(link)) + StringLookup.Get(11620)));
        return 0;
    }

    public static void stopParsingPlaylist(string url)
    {
    }

    /// <summary>
    /// Asks the server about the job's link and writes the description VideoInfoDeserializer
    /// reads: one stream whose code is the link, its size from Content-Length and its kind from
    /// Content-Type. On failure returns the HTTP status (or a 12000 code) and writes the message.
    /// </summary>
    public static int getMediaUrlInfo_raw(uint jobId, StringBuilder buffer, uint size)
    {
        string url = JobUrl(jobId);
        buffer.Length = 0;
        try
        {
            using (HttpWebResponse response = Open(url, "HEAD", null, null))
            {
                string type = response.ContentType ?? "";
                int videoType = type.StartsWith("video/") ? 0 : type.StartsWith("audio/") ? 3 : type.StartsWith("image/jpeg") ? 5 : -1;
                string streams = videoType == 0 ? Run("ffprobe", "-v quiet -show_entries stream=codec_type,width,height -of csv=p=0:s=x \"" + url + "\"") : "";
                Match frame = Regex.Match(streams, @"video\D*(\d+)x(\d+)");
                // A video without sound beside an audio file of its name (.m4a) is a video-only stream and an audio stream.
                string audio = frame.Success && !streams.Contains("audio") ? Path.ChangeExtension(response.ResponseUri.GetLeftPart(UriPartial.Path), ".m4a") : null;
                long audioSize = -1;
                try
                {
                    if (audio != null)
                        using (HttpWebResponse audioResponse = Open(audio, "HEAD", null, null))
                            audioSize = audioResponse.ContentLength;
                }
                catch (WebException)
                {
                }
                buffer.Append("{\"title\":").Append(Quote(TitleOf(response.ResponseUri)))
                    .Append(",\"formatDefs\":[{\"code\":").Append(Quote(url))
                    .Append(",\"video_type\":").Append(audioSize >= 0 ? 4 : videoType)
                    .Append(",\"length_seconds\":").Append(response.ContentLength)
                    .Append(",\"end_position\":").Append(frame.Success ? frame.Groups[1].Value : "0")
                    .Append(",\"start_position\":").Append(frame.Success ? frame.Groups[2].Value : "0")
                    .Append(audioSize >= 0 ? "},{\"code\":" + Quote(audio) + ",\"video_type\":3,\"length_seconds\":" + audioSize : "")
                    .Append("}]}");
            }
            return 0;
        }
        catch (Exception ex)
        {
            buffer.Length = 0;
            buffer.Append("Error text\"").Append(Utf8Chars(ex.Message)).Append('"');
            return ErrorCode(ex);
        }
    }

    /// <summary>Reports the caption track that sits beside the media under its name with .xml.</summary>
    public static int getCcUrls(uint jobId, StringBuilder buffer, uint size)
    {
        try
        {
            string track = Path.ChangeExtension(new Uri(JobUrl(jobId)).GetLeftPart(UriPartial.Path), ".xml");
            Open(track, "HEAD", null, null).Close();
            buffer.Length = 0;
            buffer.Append(track);
            return 0;
        }
        catch (Exception)
        {
            return 1;
        }
    }

    /// <summary>Forgets the job; unknown or repeated ids are ignored.</summary>
    public static void dlhpr_removeJob(uint jobId)
    {
        lock (jobs)
            jobs.Remove(jobId);
    }

    /// <summary>Starts copying the link into the file (its path in UTF-16) on a thread.</summary>
    public static uint download(string url, byte[] path, string cookies)
    {
        uint id = (uint)Interlocked.Increment(ref lastId);
        Transfer transfer = new Transfer();
        lock (transfers)
            transfers[id] = transfer;
        string file = Encoding.Unicode.GetString(path).TrimEnd('\0');
        new Thread(() => Copy(url, file, cookies, transfer)) { IsBackground = true }.Start();
        return id;
    }

    public static void getProgress(uint id, ref long bytes, ref int error, ref bool done)
    {
        Transfer transfer = Find(id);
        if (transfer == null)
        {
            error = 1;
            return;
        }
        done = transfer.Done;
        error = transfer.Error;
        bytes = Interlocked.Read(ref transfer.Bytes);
    }

    public static int pauseDownload(uint id)
    {
        Transfer transfer = Find(id);
        if (transfer == null)
            return 1;
        transfer.Running.Reset();
        return 0;
    }

    public static int resumeDownload(uint id)
    {
        Transfer transfer = Find(id);
        if (transfer == null)
            return 1;
        transfer.Running.Set();
        return 0;
    }

    public static void stop(uint id)
    {
        Transfer transfer = Find(id);
        if (transfer == null)
            return;
        transfer.Stopped = true;
        transfer.Running.Set();
        HttpWebRequest request = transfer.Request;
        if (request != null)
            request.Abort();
    }

    private static void Copy(string url, string file, string cookies, Transfer transfer)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (HttpWebResponse response = Open(url, "GET", cookies, transfer))
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(file))
            {
                byte[] chunk = new byte[65536];
                int count;
                while (transfer.Running.WaitOne() && !transfer.Stopped && (count = input.Read(chunk, 0, chunk.Length)) > 0)
                {
                    output.Write(chunk, 0, count);
                    Interlocked.Add(ref transfer.Bytes, count);
                    // The speed limit (KB/s, 0 for none) is kept by waiting after each chunk.
                    long maxSpeed = MaxSpeed();
                    if (maxSpeed > 0)
                        Thread.Sleep((int)(count * 1000L / (maxSpeed * 1024)));
                }
                if (!transfer.Stopped && response.ContentLength >= 0 && transfer.Bytes < response.ContentLength)
                    transfer.Error = 12030;
            }
        }
        catch (Exception ex)
        {
            if (!transfer.Stopped)
                transfer.Error = ErrorCode(ex);
        }
        transfer.Done = true;
    }

    /// <summary>
    /// The links listed one a line in the link's body (a .m3u may list them relative to itself),
    /// or null when the body is not such a list. Only text and .m3u bodies are read.
    /// </summary>
    private static List<string> ListedLinks(string url)
    {
        try
        {
            Uri playlist = new Uri(url);
            string type;
            using (HttpWebResponse response = Open(url, "HEAD", null, null))
                type = response.ContentType ?? "";
            bool m3u = Regex.IsMatch(playlist.AbsolutePath, @"\.m3u8?$", RegexOptions.IgnoreCase) || type.Contains("mpegurl");
            if (!m3u && !type.StartsWith("text/plain"))
                return null;
            string body;
            using (HttpWebResponse response = Open(url, "GET", null, null))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                body = reader.ReadToEnd();
            List<string> links = new List<string>();
            foreach (string line in body.Split('\n'))
            {
                string text = line.Trim();
                Uri link;
                if (text.Length == 0 || text.StartsWith("#"))
                    continue;
                if (!(m3u ? Uri.TryCreate(playlist, text, out link) : Uri.TryCreate(text, UriKind.Absolute, out link)) || (link.Scheme != "http" && link.Scheme != "https"))
                    return null;
                links.Add(link.AbsoluteUri);
            }
            return links.Count > 0 ? links : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static HttpWebResponse Open(string url, string method, string cookies, Transfer transfer)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = method;
        request.Proxy = proxy;
        if (!string.IsNullOrEmpty(cookies))
            request.Headers[HttpRequestHeader.Cookie] = cookies;
        if (transfer != null)
            transfer.Request = request;
        return (HttpWebResponse)request.GetResponse();
    }

    /// <summary>The HTTP status of a failed request, else a WinINet-style code (timeout, no connection).</summary>
    private static int ErrorCode(Exception ex)
    {
        WebException web = ex as WebException;
        if (web != null && web.Response is HttpWebResponse)
            return (int)((HttpWebResponse)web.Response).StatusCode;
        return web != null && web.Status == WebExceptionStatus.Timeout ? 12002 : 12029;
    }

    private static long MaxSpeed()
    {
        string value;
        long speed;
        lock (properties)
            properties.TryGetValue(s_pszConfig_maxDownloadSpeed, out value);
        return long.TryParse(value, out speed) ? speed : 0;
    }

    private static string JobUrl(uint jobId)
    {
        string url;
        lock (jobs)
            jobs.TryGetValue(jobId, out url);
        return url;
    }

    private static Transfer Find(uint id)
    {
        Transfer transfer;
        lock (transfers)
            transfers.TryGetValue(id, out transfer);
        return transfer;
    }

    private static string TitleOf(Uri link)
    {
        string title = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(link.AbsolutePath));
        return title.Length > 0 ? title : link.Host;
    }

    private static string Quote(string text)
    {
        StringBuilder quoted = new StringBuilder("\"");
        foreach (char c in text)
        {
            if (c == '"' || c == '\\')
                quoted.Append('\\').Append(c);
            else if (c < ' ')
                quoted.AppendFormat("\\u{0:x4}", (int)c);
            else
                quoted.Append(c);
        }
        return quoted.Append('"').ToString();
    }

    /// <summary>Text as the engine hands it over: one char a UTF-8 byte.</summary>
    private static string Utf8Chars(string text)
    {
        StringBuilder chars = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(text))
            chars.Append((char)b);
        return chars.ToString();
    }

    private static string Run(string program, string arguments)
    {
        try
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // A stream that must be read to its end to be probed is given up after 10 s.
                if (!process.WaitForExit(10000))
                    process.Kill();
                return process.StandardOutput.ReadToEnd();
            }
        }
        catch (Exception)
        {
            return "";
        }
    }
}
