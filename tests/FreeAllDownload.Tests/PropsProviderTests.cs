/*
 * Checks PropsProvider's typed get: a stored value that parses as the type is converted, while an
 * unparsable value such as abc, or a missing name, gives the default passed.
 */
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class PropsProviderTests
    {
        [Fact]
        public void TypedGetConvertsOrGivesTheDefault()
        {
            var props = new PropsProvider(null);
            props.set("Number", "12");
            props.set("Text", "abc");
            Assert.Equal(12, props.get<int>("Number"));
            Assert.Equal(7, props.get("Text", 7));
            Assert.Equal(7, props.get("Missing", 7));
        }
    }
}
