using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using HtmlAgilityPack;


namespace PinDesktop
{
    /// <summary>
    /// Every call here blocks until its downloads finish.
    /// </summary>
    public class DownloadImage
    {
        /// <summary>
        /// 下载一张图片并保存
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <param name="filename">保存文件名</param>
        /// <returns>图片尺寸</returns>
        public static Size Download(string url, string filename)
        {
            using (WebClient client = new WebClient())
            {
                byte[] data = client.DownloadData(url);
                // The bytes are written before decoding, so a file is saved even when the data is
                // not a picture and decoding then throws.
                File.WriteAllBytes(filename, data);
                using (MemoryStream stream = new MemoryStream(data))
                using (Image image = Image.FromStream(stream))
                {
                    return image.Size;
                }
            }
        }

        /// <summary>
        /// 抓取选中类别页面上的图片
        /// </summary>
        /// <param name="bgtypes">背景类别</param>
        /// <param name="savepath">图片保存路径</param>
        /// <param name="NormalImageWidth">普通图片显示宽度</param>
        /// <returns>所有选中类别的图片，随机排列</returns>
        public static List<ImageDescription> GetImages(List<BgType> bgtypes, string savepath, int NormalImageWidth)
        {
            List<ImageDescription> images = new List<ImageDescription>();
            foreach (BgType bgtype in bgtypes.Where(type => type.IsChecked))
            {
                HtmlDocument doc = new HtmlDocument();
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    doc.LoadHtml(client.DownloadString(bgtype.Url));
                }
                HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//img[@src]");
                // SelectNodes returns null, not an empty collection, when nothing matches.
                if (nodes == null)
                    continue;
                foreach (HtmlNode node in nodes)
                {
                    // 小图地址以192结尾，ConvertUrl 把它换成554的大图
                    string url = new Uri(new Uri(bgtype.Url), node.GetAttributeValue("src", "")).AbsoluteUri;
                    if (!url.EndsWith("192"))
                        continue;
                    // The same URL always maps to the same file name, so downloading it again
                    // overwrites the file.
                    string name = url.Substring(url.LastIndexOf('/') + 1) + ".jpg";
                    Size size = Download(url, savepath + name);
                    // Height keeps the aspect ratio at the display width, and integer division
                    // rounds down. A 400x300 picture at width 192 gives 300 * 192 / 400 = 144.
                    images.Add(new ImageDescription()
                    {
                        Url = url,
                        Title = HtmlEntity.DeEntitize(node.GetAttributeValue("alt", "")),
                        Name = name,
                        Width = NormalImageWidth,
                        Height = size.Height * NormalImageWidth / size.Width
                    });
                }
            }
            // 打乱顺序，每次换出新的组图，各类别都能显示
            Random random = new Random();
            return images.OrderBy(img => random.Next()).ToList();
        }
    }
}
