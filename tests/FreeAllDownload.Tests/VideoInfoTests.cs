/*
 * Tests that engine JSON is parsed into properties and stream entries, that parse reports distinct
 * codes for empty text and for text without formats, and that engine error codes map to the
 * program's codes. Each test builds a fresh PropsProvider and VideoInfoDeserializer, and parse
 * must run before props or m_vStreams are read.
 */
using AlnoZa.Utils;
using Xunit;
using static AlnoZa.dlhpr_extern;

namespace FreeAllDownload.Tests
{
    public class VideoInfoTests
    {
        // What the download engine writes for a link.
        private const string EngineJson = @"{""title"":""Local test clip"",
 ""formatDefs"":[
  {""code"":""http:\/\/127.0.0.1:8000\/media\/clip.mp4"",""video_type"":0,""framerate"":30,
   ""length_seconds"":1048576,""end_position"":1280,""start_position"":720},
  {""code"":""http://127.0.0.1:8000/media/clip_audio.m4a"",""video_type"":3,""length_seconds"":131072}],
 ""token"":""t0k"",""vid"":42,""validKeyMinutes"":60}";

        [Fact]
        public void EngineJsonGivesTitleAndFormats()
        {
            var props = new PropsProvider(null);
            var parser = new VideoInfoDeserializer(props);
            Assert.Equal(0u, parser.parse(EngineJson));
            Assert.Equal("Local test clip", props.getString("title"));
            Assert.Equal(42, props.getInt("vid"));
            var video = parser.m_vStreams[0];
            // The JSON escape "\/" is decoded to "/", so the escaped first URL matches the plain
            // form.
            Assert.Equal("http://127.0.0.1:8000/media/clip.mp4", video.StreamUrl);
            // Expected values trace to end_position, start_position, length_seconds and framerate,
            // in that order.
            Assert.Equal(new ulong[] { 1280, 720, 1048576, 30 }, new ulong[] { video.FrameWidth, video.FrameHeight, video.Size, (ulong)video.FormatId });
            // video_type 0 gives MP4 and 3 gives audio.
            Assert.Equal(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, video.VideoFormat);
            Assert.Equal(WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, parser.m_vStreams[1].VideoFormat);
            Assert.Equal(131072ul, parser.m_vStreams[1].Size);
        }

        [Fact]
        public void ParserReturnsTwoForNoTextAndOneForTextWithoutFormats()
        {
            var parser = new VideoInfoDeserializer(new PropsProvider(null));
            Assert.Equal(2u, parser.parse(""));
            // Empty text returns 2 without setting an error, while text lacking formatDefs returns
            // 1 and does set one.
            Assert.Null(parser.getLastError());
            Assert.Equal(1u, parser.parse(@"{""title"":""x""}"));
            Assert.NotNull(parser.getLastError());
        }

        /// <summary>
        /// 1002, 404 and 12002 pass through unchanged, while 3000 and 1005 are remapped.
        /// </summary>
        [Theory]
        [InlineData(1002u, 1002u)]
        [InlineData(3000u, VssErrCodes.AgeRestrictedContent)]
        [InlineData(404u, 404u)]
        [InlineData(12002u, 12002u)]
        [InlineData(1005u, VssErrCodes.UnknownError)]
        public void EngineErrorCodesMapToTheProgramsCodes(uint code, uint expected)
        {
            Assert.Equal(expected, VssErrCodes.ComponentErrorToInternalError(code));
        }
    }
}
