/*
 * Orders StreamDef entries for sorting by size, frame size or video format, according to three
 * flags read on every call, then applies the sort direction. A pair of audio streams is compared
 * by size before any flag is checked. The constructor sets descending order with resolution
 * comparison on, so by default larger frames sort first. Changing a flag between sorts changes the
 * ordering.
 */
using static AlnoZa.dlhpr_extern;
using static AlnoZa.Utils.VssHelpers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FreeNicoVideoDownload
{
    internal class StreamDefComparer : IComparer<StreamDef>
    {
        /// <summary>
        /// Only assigned in the constructor, so results are negated.
        /// </summary>
        private SortOrder sortOrder;
        private bool compareBySize;
        private bool compareByResolution;
        private bool compareByFormat;

        public bool CompareBySize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return compareBySize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { compareBySize = value; }
        }

        public bool CompareByResolution
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return compareByResolution; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { compareByResolution = value; }
        }

        public bool CompareByFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return compareByFormat; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { compareByFormat = value; }
        }

        /// <summary>
        /// Leaves size and format comparison off, so only frame size decides non-audio pairs until
        /// the flags are changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal StreamDefComparer()
        {
            sortOrder = SortOrder.Descending;
            CompareByResolution = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(StreamDef e, StreamDef m)
        {
            int result = 0;

            if (e.VideoFormat == m.VideoFormat && e.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                if (e.Size < m.Size)
                    result = -1;
                else if (e.Size > m.Size)
                    result = 1;
                else
                    result = 0;
            }
            else if (CompareByFormat)
            {
                // When both flags are set, the resolution step overwrites the size result, so size
                // then has no effect in this branch.
                if (e.VideoFormat == m.VideoFormat && e.VideoFormat != WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                {
                    if (CompareBySize)
                    {
                        if (e.Size < m.Size)
                            result = -1;
                        else if (e.Size > m.Size)
                            result = 1;
                        else
                            result = 0;
                    }
                    if (CompareByResolution)
                    {
                        if (e.FrameHeight < m.FrameHeight)
                            result = -1;
                        else if (e.FrameHeight > m.FrameHeight)
                            result = 1;
                        else
                            result = 0;
                    }
                }
                else if ((int)e.VideoFormat <= 0 || (int)m.VideoFormat <= 0)
                {
                    // Reached only with differing formats. If e is 0 the result is -1, which
                    // descending order turns into 1, placing e after m.
                    result = e.VideoFormat == 0 ? -1 : 1;
                }
                else
                {
                    // For example, formats 3 and 2 give -1, negated to 1, so the lower-numbered
                    // format sorts first by default.
                    result = (int)e.VideoFormat > (int)m.VideoFormat ? -1 : 1;
                }
            }
            else
            {
                if (CompareByResolution)
                {
                    // Height decides first and width only breaks height ties; for 1080 against 720
                    // the result is 1, negated to -1, so 1080 comes first.
                    if (e.FrameHeight < m.FrameHeight)
                        result = -1;
                    else if (e.FrameHeight > m.FrameHeight)
                        result = 1;
                    else if (e.FrameWidth < m.FrameWidth)
                        result = -1;
                    else if (e.FrameWidth > m.FrameWidth)
                        result = 1;
                    else
                        result = 0;
                }
                // Runs after the resolution step, so when both flags are set size overrides it
                // here, the reverse of the format branch.
                if (CompareBySize)
                {
                    if (e.Size < m.Size)
                        result = -1;
                    else if (e.Size > m.Size)
                        result = 1;
                    else
                        result = 0;
                }
            }

            if (sortOrder == SortOrder.Ascending)
                return result;
            if (sortOrder == SortOrder.Descending)
                return -result;
            // Any order other than Ascending or Descending makes every pair compare equal.
            return 0;
        }
    }
}
