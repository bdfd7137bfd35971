/*
 * Tests the item comparer and the format comparer. Items are built so that each sort field rises
 * with the index, then a shuffled list is sorted and checked both ways; single comparisons check
 * the cases that give zero. Format lists are sorted by frame height, by size, or by format, to
 * check which stream ranks first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Utils;
using DliItemSorting;
using FreeNicoVideoDownload;
using Xunit;
using static AlnoZa.dlhpr_extern;
using static AlnoZa.Utils.VssHelpers;

namespace FreeAllDownload.Tests
{
    public class SortingTests
    {
        // Item i comes i-th by every field the comparer sorts on.
        private static DliItem Item(int i)
        {
            // Dates are a fixed day plus i days and the only stream's size is 100*i+1: i=0 gives 1
            // and i=2 gives 201, so every field rises with i.
            var info = new DliItemInfo
            {
                VideoIndex = i, UploadDate = new DateTime(2020, 1, 1).AddDays(i), DownloadDate = new DateTime(2021, 1, 1).AddDays(i),
                StreamDefs = new List<StreamDef> { Stream(720, (ulong)(100 * i + 1)) }
            };
            // Selects the only stream, so the size sort finds a selected format for the item.
            info.SelectedItemFileId = info.StreamDefs[0].Id;
            // Url u plus i is what the asserts read; title and duration rise with i as well.
            return new DliItem("u" + i) { Title = "t" + i, Duration = i, UserData = info };
        }

        private static StreamDef Stream(uint height, ulong size, WebMediaFormatType format = WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4)
        {
            // Width is height*16/9 in integer arithmetic: 720 gives 1280, 360 gives 640, and 0 for
            // audio gives 0.
            return new StreamDef("s", height * 16 / 9, height, 1, size, format, true);
        }

        // One case for each kind of comparison the comparer makes: a field of the item's info (the dates compare the same
        // way), the title, the selected format's size, the duration.
        [Theory]
        [InlineData(MediaFormatHelper.SortType.ById)]
        [InlineData(MediaFormatHelper.SortType.ByTitle)]
        [InlineData(MediaFormatHelper.SortType.BySize)]
        [InlineData(MediaFormatHelper.SortType.ByDuration)]
        public void ItemsSortByEachTypeInBothOrders(MediaFormatHelper.SortType type)
        {
            // Starting from 2, 0, 1 means neither order is already sorted.
            var items = new List<DliItem> { Item(2), Item(0), Item(1) };
            var comparer = new DliItemComparer();
            comparer.SetSortType(type);
            items.Sort(comparer);
            Assert.Equal(new[] { "u0", "u1", "u2" }, items.Select(item => item.Url));
            // The same type in descending order must give the exact reverse.
            comparer.SetSortOrder(SortOrder.Descending);
            items.Sort(comparer);
            Assert.Equal(new[] { "u2", "u1", "u0" }, items.Select(item => item.Url));
        }

        [Fact]
        public void AnItemWithoutASelectedFormatTiesBySize()
        {
            var comparer = new DliItemComparer();
            comparer.SetSortType(MediaFormatHelper.SortType.BySize);
            // The x item's info has no streams and no selected format; compared by size with
            // Item(1), the result is a tie of 0.
            Assert.Equal(0, comparer.Compare(Item(1), new DliItem("x") { UserData = new DliItemInfo() }));
        }

        [Fact]
        public void SortOrderNoneMakesAllItemsEqual()
        {
            var comparer = new DliItemComparer();
            comparer.SetSortOrder(SortOrder.None);
            // With order None, even Item(0) and Item(1), which differ in every field, compare as
            // 0.
            Assert.Equal(0, comparer.Compare(Item(0), Item(1)));
        }

        [Fact]
        public void FormatsRankLargestFrameFirstOrLargestSizeFirst()
        {
            // Sizes run opposite to heights in part, so the two rankings differ: by height 1080,
            // 720, 360; by size 3, 2, 1, which puts the 360 stream first.
            var streams = new List<StreamDef> { Stream(360, 3), Stream(1080, 1), Stream(720, 2) };
            streams.Sort(new StreamDefComparer());
            Assert.Equal(new uint[] { 1080, 720, 360 }, streams.Select(s => s.FrameHeight));
            streams.Sort(new StreamDefComparer { CompareBySize = true });
            Assert.Equal(new ulong[] { 3, 2, 1 }, streams.Select(s => s.Size));
        }

        [Fact]
        public void ByFormatTheLowerFormatValueComesFirst()
        {
            // All sizes are 1, so only the format decides the order.
            var streams = new List<StreamDef> { Stream(720, 1, WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY), Stream(0, 1, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO), Stream(360, 1) };
            streams.Sort(new StreamDefComparer { CompareByFormat = true });
            Assert.Equal(new[] { WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY },
                streams.Select(s => s.VideoFormat).ToArray());
        }

        [Fact]
        public void AudioStreamsRankBySizeWhateverTheFlags()
        {
            // With resolution off, two audio streams still rank by size: 9 before 5, so Compare is
            // negative.
            var comparer = new StreamDefComparer { CompareByResolution = false };
            Assert.True(comparer.Compare(Stream(0, 9, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO), Stream(0, 5, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)) < 0);
        }
    }
}
