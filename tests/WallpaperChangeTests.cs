using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PinDesktop.Tests
{
    public class WallpaperChangeTests : IDisposable
    {
        TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        /// <summary>
        /// 主窗口换桌面的顺序：GetParameter → GetImages → ComposeImageAsync
        /// </summary>
        [Fact]
        public void ChangeFetchesCheckedCategoriesAndComposesThem()
        {
            string site = folder.Path + "site/";
            string images = folder.Path + "Image/";
            Directory.CreateDirectory(site + "pics");
            Directory.CreateDirectory(images);
            TestFolder.SaveJpg(site + "pics/a_fw192", 96, 48, Color.Red);
            TestFolder.SaveJpg(site + "pics/b_fw192", 64, 128, Color.Blue);
            TestFolder.SaveJpg(site + "pics/c_fw192", 64, 64, Color.Green);
            // The logo.png image and pets.html are expected to contribute nothing, because only a
            // and b appear in the results.
            File.WriteAllText(site + "home.html",
                "<html><body><img src=\"pics/a_fw192\" alt=\"海边 &amp; 日落\"><img src=\"logo.png\" alt=\"logo\">" +
                "<img src=\"pics/b_fw192\"></body></html>");
            File.WriteAllText(site + "pets.html", "<html><body><img src=\"pics/c_fw192\" alt=\"猫\"></body></html>");

            string file = folder.Path + "PinSetting.xml";
            UserParameter.CreateDataFile(file, 30, 2, 1);
            XElement rt = XElement.Load(file);
            // The default categories are removed so that only the two local pages added below are
            // read.
            rt.Elements("BgType").Remove();
            rt.Add(new XElement("BgType", new XAttribute("Type", "home"), new XAttribute("IsChecked", "true"), new XAttribute("Url", new Uri(site + "home.html").AbsoluteUri)),
                new XElement("BgType", new XAttribute("Type", "pets"), new XAttribute("IsChecked", "false"), new XAttribute("Url", new Uri(site + "pets.html").AbsoluteUri)));
            rt.Save(file);

            double interval = 0;
            List<BgType> bgtypes = new List<BgType>();
            ThemeData theme = new ThemeData();
            UserParameter.GetParameter(file, ref interval, bgtypes, theme);
            List<ImageDescription> fetched = DownloadImage.GetImages(bgtypes, images, 192);
            DrawImage.ComposeImageAsync(fetched, 1000, 600, images, "bg.bmp", 72, 192,
                theme.ImagePath, theme.FillColor, theme.BoderColor);

            PinInfomation info = UserParameter.GetPinInfo(PinPath.PinInfoXml);
            // There are six entries but only two distinct names (checked below), so a and b each
            // appear more than once.
            Assert.Equal(6, info.PinImages.Count);
            ImageDescription a = info.PinImages.First(img => img.Name == "a_fw192.jpg");
            ImageDescription b = info.PinImages.First(img => img.Name == "b_fw192.jpg");
            Assert.Equal(new Uri(site + "pics/a_fw192").AbsoluteUri, a.Url);
            // The "&amp;" in the alt text is decoded to "&". Image b has no alt, so its title is
            // empty.
            Assert.Equal("海边 & 日落", a.Title);
            Assert.Equal("", b.Title);
            // Each width is scaled to 192 with the aspect ratio kept: 96x48 becomes 192x96 and
            // 64x128 becomes 192x384.
            Assert.Equal(new[] { 192, 96 }, new[] { a.Width, a.Height });
            Assert.Equal(new[] { 192, 384 }, new[] { b.Width, b.Height });
            Assert.Equal(new HashSet<string> { "a_fw192.jpg", "b_fw192.jpg" }, new HashSet<string>(info.PinImages.Select(img => img.Name)));
            // 四列，左边距33，每列宽237
            Assert.Equal(new[] { "33,0", "270,0", "507,0", "744,0" },
                info.PinImages.Take(4).Select(img => img.Position.X + "," + img.Position.Y));
            // Ordinal ordering keeps this comparison independent of culture. Saved files gain a
            // ".jpg" suffix.
            Assert.Equal(new[] { "a_fw192.jpg", "b_fw192.jpg", "bg.bmp" },
                Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        }
    }
}
