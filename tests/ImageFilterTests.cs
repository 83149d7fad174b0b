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
    }
}
