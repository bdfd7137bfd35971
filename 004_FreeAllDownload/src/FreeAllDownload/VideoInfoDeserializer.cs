/*
 * Reads a JSON description of a video and stores what it finds in two places: the IPropsCache
 * passed to the constructor and the public m_vStreams list. parse writes top-level fields such as
 * the title, token and date strings into the cache, and appends one StreamDef for each element of
 * "formatDefs". It returns 0 on success, 1 when any exception is thrown (getLastError then holds
 * the message), and 2 for empty input. parse never clears m_vStreams, so each call appends to the
 * streams already there.
 */
namespace FreeAllDownload
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json.Linq;
    using AlnoZa.Utils;
    using static AlnoZa.Utils.VssHelpers;
    

    public class VideoInfoDeserializer
    {
        private IPropsCache m_propsCache;
        
        private string m_lastError;
        
        /// <summary>
        /// Filled by parse, one entry per element of "formatDefs", in array order.
        /// </summary>
        public List<StreamDef> m_vStreams;

        private static char[] s_quoteChars;
        
        public string getLastError()
        {
            return this.m_lastError;
        }

        public VideoInfoDeserializer(IPropsCache propsCache)
        {
            this.m_propsCache = propsCache;
            this.m_vStreams = new List<StreamDef>();
        }
        
        /// <summary>
        /// Strips leading and trailing double quotes and turns "\/" into "/", so "\"a\\/b\""
        /// becomes a/b.
        /// </summary>
        private string CleanValue(string e)
        {
            return e.Trim(s_quoteChars).Replace("\\/", "/");
        }
        
        public uint parse(string sIn)
        {
            // Cleared at the start, so a successful call leaves getLastError returning null.
            this.m_lastError = null;

            // Empty input returns 2 without touching the cache or the stream list.
            if (sIn.Length == 0)
            {
                return 2u;
            }

            try
            {
                // Escaped slashes are replaced across the whole text before parsing, not just
                // inside values.
                sIn = sIn.Replace("\\/", "/");
                JObject jobject = JObject.Parse(sIn);
                string text = "title";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                // If "formatDefs" is missing, jarray is null and the loop throws. The catch then
                // returns 1, but a title already stored stays in the cache.
                JArray jarray = (JArray)jobject["formatDefs"];
                foreach (JToken jtoken in jarray.Children<JToken>())
                {
                    // These defaults stand for any key that is absent from a format entry.
                    string text2 = "";
                    long length = -1L;
                    int format = -1;
                    int framerate = 0;
                    uint end_position = 0u;
                    uint start_position = 0u;

                    text = "code";
                    if (jtoken[text] != null)
                    {
                        text2 = this.CleanValue(jtoken[text].ToString());
                    }

                    text = "video_type";
                    if (jtoken[text] != null)
                    {
                        format = (int)jtoken[text];
                    }

                    text = "framerate";
                    if (jtoken[text] != null)
                    {
                        framerate = (int)jtoken[text];
                    }

                    text = "length_seconds";
                    if (jtoken[text] != null)
                    {
                        // A negative length is clamped to 0. If the key is missing, length stays
                        // -1.
                        length = (long)jtoken[text];
                        if (length < 0L)
                        {
                            length = 0L;
                        }
                    }

                    text = "end_position";
                    if (jtoken[text] != null)
                    {
                        end_position = (uint)jtoken[text];
                    }

                    text = "start_position";
                    if (jtoken[text] != null)
                    {
                        start_position = (uint)jtoken[text];
                    }

                    // A video_type of 0 is stored as format 2. A missing key leaves -1.
                    if (format == 0)
                    {
                        format = 2;
                    }

                    // Marked available when the code contains any of these substrings, so
                    // "clip.webm" is true and an empty code is false.
                    bool available = text2.Contains("_main") || text2.Contains(".mp4") || text2.Contains(".flv") || text2.Contains(".mov") || text2.Contains(".webm");

                    StreamDef item = new StreamDef(text2, end_position, start_position, 0uL, (ulong)length, (AlnoZa.dlhpr_extern.WebMediaFormatType)format, available);
                    // The framerate value is placed in FormatId.
                    item.FormatId = framerate;
                    this.m_vStreams.Add(item);
                }

                text = "token";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                text = "tk";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                text = "vid";
                if (jobject[text] != null)
                {
                    // "vid" and "validKeyMinutes" are cast to int, so a non-numeric value throws
                    // and parse returns 1.
                    this.m_propsCache.set(text, (int)jobject[text]);
                }

                text = "startDate";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                text = "endDate";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                text = "nextStreamStartDate";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, this.CleanValue(jobject[text].ToString()));
                }

                text = "validKeyMinutes";
                if (jobject[text] != null)
                {
                    this.m_propsCache.set(text, (int)jobject[text]);
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message, if there is one, follows on a new line. Streams
                // and properties stored before the failure are kept.
                this.m_lastError = ex.Message + ((ex.InnerException != null) ? ("\n" + ex.InnerException.Message) : "");
                return 1u;
            }

            return 0u;
        }

        static VideoInfoDeserializer()
        {
            // Builds the one-element array that CleanValue uses to trim double quotes.
            char[] array = new char[1];
            array[0] = '"';
            VideoInfoDeserializer.s_quoteChars = array;
        }
    }
}
