/*
 * Checks the static AdsHelper in two ways: reading ads settings from the XML file named by
 * BrareniaUrls.AdsParamsXml, and the weighted choice of a banner link. Both tests work on the
 * shared static bannerLinks list, so each one clears it before filling it.
 */
using System.IO;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class AdsHelperTests
    {
        [Fact]
        public void AdsParametersAreReadFromTheXmlFile()
        {
            string file = Path.GetTempFileName();
            // One element a line, as the ads server writes it: the reader steps past the element
            // that directly follows one whose text it read.
            File.WriteAllLines(file, new[] { "<ads>", "<AdsVisible>1</AdsVisible>", "<RotInt>60</RotInt>",
                "<AdsUrl url='http://127.0.0.1/a' width='728' height='90' var='30' os='win'/>",
                "<AdsUrl url='http://127.0.0.1/b' image='http://127.0.0.1/b.png' width='468' height='60' os='win'/>",
                "<AdsUrl url='http://127.0.0.1/c' width='100' height='100'/>",
                "<BlackList><urlPattern>bad</urlPattern></BlackList>", "</ads>" });
            AdsHelper.bannerLinks.Clear();
            // A main window of an earlier test leaves its handler here.
            AdsHelper.AdsParamsRecieved = null;
            BrareniaUrls.AdsParamsXml = file;
            AdsHelper.getAdsParams();
            File.Delete(file);
            Assert.Null(AdsHelper.LastError);
            Assert.True(AdsHelper.adsVisible);
            Assert.Equal(60, AdsHelper.rotationPeriodInSec);
            Assert.Contains("bad", AdsHelper.blackListPatterns);
            // The third AdsUrl has no os attribute and is expected to be left out, which leaves
            // two links.
            Assert.Equal(2, AdsHelper.bannerLinks.Count);
            Assert.Equal(AdsHelper.LinkType.Big, AdsHelper.bannerLinks[0].Type);
            // The second link gives no var and is expected to get 70, which with the first link's
            // 30 makes 100.
            Assert.Equal(30u, AdsHelper.bannerLinks[0].Frequency);
            Assert.IsType<AdsHelper.BrareniaUrl>(AdsHelper.bannerLinks[1]);
            Assert.Equal(70u, AdsHelper.bannerLinks[1].Frequency);
        }

        [Fact]
        public void WeightedChoicePassesOverAShownLinkThatDoesNotRotate()
        {
            var heavy = new AdsHelper.CommonAdsUrl(0, 0, "a", 100, AdsHelper.LinkType.Big, null, "win", false);
            var light = new AdsHelper.CommonAdsUrl(0, 0, "b", 0, AdsHelper.LinkType.Big, null, "win");
            AdsHelper.bannerLinks.Clear();
            AdsHelper.bannerLinks.Add(heavy);
            AdsHelper.bannerLinks.Add(light);
            // Light has weight 0, so the first pick is heavy. The second pick must pass over
            // heavy, which is now shown and was built with false as its last argument, and fall to
            // light.
            Assert.Same(heavy, AdsHelper.getRandomBannerLink());
            Assert.Same(light, AdsHelper.getRandomBannerLink());
        }
    }
}
