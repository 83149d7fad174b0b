using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace PinDesktop.Tests
{
    public class ImageFilterTests : IDisposable
    {
        TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void ToasterRunsConvertAndRaisesCompleteEvent()
        {
            string input = folder.Path + "a.jpg";
            string output = folder.Path + "aToaster.jpg";
            TestFolder.SaveJpg(input, 60, 40, Color.Gray);
            ManualResetEvent completed = new ManualResetEvent(false);
            ImageFilter filter = new ImageFilter(input, output, 60, 40);
            filter.ImageFilterCompleteEvent += (sender, e) => completed.Set();

            filter.Toaster();

            Assert.True(completed.WaitOne(60000));
            using (Bitmap result = new Bitmap(output))
            {
                Assert.Equal(new Size(60, 40), result.Size);
                // 灰色经过色调和暗角后不再是灰色
                Color centre = result.GetPixel(30, 20);
                Assert.NotEqual(centre.R, centre.B);
            }
        }

        [Fact]
        public void FramePutsFrameOverImage()
        {
            string input = folder.Path + "a.jpg";
            string frame = folder.Path + "frame.png";
            string output = folder.Path + "aFrame.jpg";
            TestFolder.SaveJpg(input, 60, 40, Color.Gray);
            using (Bitmap border = new Bitmap(30, 20))
            {
                // 左边一条红色，其余透明
                using (Graphics g = Graphics.FromImage(border))
                    g.FillRectangle(Brushes.Red, 0, 0, 5, 20);
                border.Save(frame, System.Drawing.Imaging.ImageFormat.Png);
            }

            new ImageFilter(input, output, 60, 40).Frame(input, frame, output);

            using (Bitmap result = new Bitmap(output))
            {
                Assert.Equal(new Size(60, 40), result.Size);
                Assert.True(result.GetPixel(2, 20).R > 200);
                Assert.InRange(result.GetPixel(40, 20).R, 100, 160);
            }
        }
    }
}
