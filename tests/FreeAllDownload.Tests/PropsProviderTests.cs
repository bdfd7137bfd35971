using System;
using System.IO;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class PropsProviderTests
    {
        private static PropsProvider Load(PropsFile file)
        {
            var props = new PropsProvider(file);
            props.addStorableValue("On", false);
            props.addStorableValue("Count", 0);
            props.addStorableValue("Folder", "");
            return props;
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.txt");
            var file = new PropsFile(fileName);
            var props = Load(file);
            props.set("On", true);
            props.set("Count", 5);
            props.set("Folder", "/tmp/a b");
            props.set("NotStored", 1);
            file.save(props);
            var again = Load(new PropsFile(fileName));
            Directory.Delete(Path.GetDirectoryName(fileName), true);
            Assert.True(again.getBool("On"));
            Assert.Equal(5, again.getInt("Count"));
            Assert.Equal("/tmp/a b", again.getString("Folder"));
            Assert.False(again.containsKey("NotStored"));
        }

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
