using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace PinDesktop.Tests
{
    public class DrawImageTests : IDisposable
    {
        TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        static void AssertNear(Color expected, Color actual)
        {
            Assert.InRange(actual.R, expected.R - 8, expected.R + 8);
            Assert.InRange(actual.G, expected.G - 8, expected.G + 8);
            Assert.InRange(actual.B, expected.B - 8, expected.B + 8);
        }

        [Fact]
        public void ComposeImagePlacesPicturesInShortestColumn()
        {
            TestFolder.SaveJpg(folder.Path + "a.jpg", 192, 100, Color.Red);
            TestFolder.SaveJpg(folder.Path + "b.jpg", 192, 50, Color.Blue);
            List<ImageDescription> images = new List<ImageDescription>()
            {
                new ImageDescription() { Name = "a.jpg", Url = "a", Width = 192, Height = 100 },
                new ImageDescription() { Name = "b.jpg", Url = "b", Width = 192, Height = 50 },
                // 没有文件的图片只占位置，不画
                new ImageDescription() { Name = "c.jpg", Url = "c", Width = 192, Height = 80 },
            };

            // 宽500放两列，左边距20；主题图片不存在时用资源中的纸张
            DrawImage.ComposeImageAsync(images, 500, 300, folder.Path, "bg.bmp", 72, 192,
                folder.Path + "none.jpg", Color.Lime, Color.Black);

            PinInfomation info = UserParameter.GetPinInfo(PinPath.PinInfoXml);
            Assert.Equal(new[] { "a.jpg@20,0", "b.jpg@257,0", "c.jpg@257,95", "a.jpg@20,145", "b.jpg@257,220", "c.jpg@20,290" },
                info.PinImages.Select(img => img.Name + "@" + img.Position.X + "," + img.Position.Y));
            using (Bitmap bg = new Bitmap(folder.Path + "bg.bmp"))
            {
                Assert.Equal(new Size(500, 300), bg.Size);
                AssertNear(Color.Red, bg.GetPixel(20 + 15 + 50, 15 + 50));
                AssertNear(Color.Blue, bg.GetPixel(257 + 15 + 50, 15 + 20));
                AssertNear(Color.Lime, bg.GetPixel(20 + 5, 5));
                AssertNear(Color.Black, bg.GetPixel(20, 50));
                AssertNear(Color.FromArgb(245, 240, 230), bg.GetPixel(5, 5));
                // c.jpg 没有文件，那里只有纸张
                AssertNear(Color.FromArgb(245, 240, 230), bg.GetPixel(257 + 5, 95 + 5));
            }
        }

        [Fact]
        public void EmptyListLeavesWallpaperAndPinInfo()
        {
            File.WriteAllText(folder.Path + "bg.bmp", "old");
            File.WriteAllText(PinPath.PinInfoXml, "old");

            DrawImage.ComposeImageAsync(new List<ImageDescription>(), 500, 300, folder.Path, "bg.bmp", 72, 192,
                folder.Path + "none.jpg", Color.Lime, Color.Black);

            Assert.Equal("old", File.ReadAllText(folder.Path + "bg.bmp"));
            Assert.Equal("old", File.ReadAllText(PinPath.PinInfoXml));
        }
    }
}
