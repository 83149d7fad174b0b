using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

// 这些测试共用 PinPath 下的 pininfo.xml，不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PinDesktop.Tests
{
    /// <summary>
    /// 每个测试一个临时文件夹（正斜杠结尾，libgdiplus 需要正斜杠）
    /// </summary>
    public class TestFolder : IDisposable
    {
        public TestFolder()
        {
            Path = System.IO.Path.GetTempPath().TrimEnd('/') + "/pintest-" + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(Path);
            // DrawImage 把 pininfo.xml 写到 PinPath 下
            Directory.CreateDirectory(PinPath.PinImageSavePath);
        }

        public string Path { get; private set; }

        public static void SaveJpg(string filename, int width, int height, Color color)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color);
                }
                bitmap.Save(filename, ImageFormat.Jpeg);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
