/*
 * Builds one wall image from a list of pictures and records where each picture landed.
 * ComposeImage tiles a background and sets out equal-width columns. It drops each next picture
 * into the shortest column and draws it inside a filled, bordered box. It then saves the bitmap
 * and a PinInfomation record of the placements. The list is walked up to three times, so pictures
 * repeat until the columns pass the canvas height, and ComposeImageAsync runs the same work
 * through a delegate and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


namespace PinDesktop
{
    public class DrawImage
    {
        private delegate void ComposeImageDelegate(List<ImageDescription> images, int width, int height, string savepath, string savename,
            int PreviewResolution, int NormalImageWidth, string bgImagePath, Color fillColor, Color boderColor);
       
        /// <summary>
        /// 最佳Pin组图（未移动图片时）
        /// </summary>
        /// <param name="images">图片信息</param>
        /// <param name="width">组图宽度</param>
        /// <param name="height">组图高度</param>
        /// <param name="savepath">保存路径</param>
        /// <param name="savename">保存名称</param>
        /// <param name="PreviewResolution">预览组图分辨率</param>
        /// <param name="NormalImageWidth">普通图片显示宽度</param>
        /// <param name="bgImagePath">背景路径</param>
        /// <param name="fillColor">绑定盒填充色</param>
        /// <param name="boderColor">绑定盒边框色</param>
        public static void ComposeImageAsync(List<ImageDescription> images, int width, int height, string savepath, string savename,
            int PreviewResolution, int NormalImageWidth, string bgImagePath, Color fillColor, Color boderColor)
        {
            ComposeImageDelegate CIDelegate = new ComposeImageDelegate(ComposeImage);
            IAsyncResult call = CIDelegate.BeginInvoke(images, width, height, savepath, savename,
            PreviewResolution, NormalImageWidth, bgImagePath, fillColor, boderColor, null, null);
            // EndInvoke blocks until ComposeImage finishes, so this method returns only after the
            // files are written, and an exception thrown there is rethrown here.
            CIDelegate.EndInvoke(call);
        }

        public static void ComposeImage(List<ImageDescription> images, int width, int height, string savepath, string savename,
            int PreviewResolution, int NormalImageWidth, string bgImagePath, Color fillColor, Color boderColor)
        {
            // With an empty list nothing is drawn or saved, and output files from an earlier run
            // stay as they were.
            if (images.Count == 0)
                return;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(PreviewResolution, PreviewResolution);
            Graphics g = Graphics.FromImage(bitmap);
            System.Resources.ResourceManager resManager = PinDesktop.Properties.Resources.ResourceManager;  
            TextureBrush texturebrush ;
            // When bgImagePath names no existing file, the embedded "paper" resource is used
            // instead; the brush tiles whichever image it gets over the whole canvas.
            if (File.Exists(bgImagePath))
            {
                using (Image bgImage = Bitmap.FromFile(bgImagePath))
                    texturebrush = new TextureBrush(bgImage);
            }
            else
            {
                using (Bitmap paper = (Bitmap)resManager.GetObject("paper"))
                    texturebrush = new TextureBrush(paper);
            }
            g.FillRectangle(texturebrush, new Rectangle(0, 0, width, height));
            texturebrush.Dispose();

            int startW = 0, startH = 0;
            int horSpace = 15;
            int verSpace = 15;
            int xspace = 15;
            int yspace = 15;
            // Each column slot is the picture width plus 15 padding on both sides plus a 15 gap:
            // width 1920 with NormalImageWidth 200 gives 1920 / 245 = 7 columns. A width below
            // NormalImageWidth + 45 gives zero columns, and the division on the next line throws
            // DivideByZeroException.
            int col = width / (NormalImageWidth + 2 * xspace + horSpace);
            int row = images.Count() / col;

            // 计算起始X偏移值
            startW = (width - (col * (NormalImageWidth + 2 * xspace) + (col - 1) * horSpace)) / 2;
            // With the numbers above, (1920 - (7 * 230 + 6 * 15)) / 2 = 110, so column n starts at
            // x = 110 + n * 245.
            int offsetW = startW;

            // 图片属性
            List<ImageDescription> imageMsg = new List<ImageDescription>();
            // 初始化每列高度
            List<int> height_row = new List<int>(col);
            for (int i = 0; i < col; i++)
            {
                height_row.Add(startH);
            }
            // 移动索引
           
            int position = 0;
            
            // Three passes repeat the pictures to fill the canvas; the break below ends only the
            // current pass, and once every column is past the height each later pass stops at its
            // first picture.
            for (int k = 0; k < 3; k++)
            {
                foreach (ImageDescription im in images)
                {
                    // Ties go to the leftmost column, because IndexOf returns the first match.
                    startH = height_row.Min();
                    position = height_row.IndexOf(startH);
                    startW = position * (NormalImageWidth + 2 * xspace + horSpace) + offsetW;
                    // Only the top edge is tested, so a picture that starts just above the height
                    // is still placed and is cut off at the bottom of the bitmap.
                    if (startH > height)
                        break;
                    // This changes the caller's object, and the copy on the next line keeps this
                    // placement, because the same object gets a new Position on later passes.
                    im.Position = new PointF(startW, startH);
                    // 保存图片信息
                    imageMsg.Add(new ImageDescription(im));
                    // 绘图
                    if (File.Exists(savepath + im.Name))
                    {
                        using (Bitmap image = new Bitmap(savepath + im.Name))
                        using (SolidBrush fillBrush = new SolidBrush(fillColor))
                        using (Pen boderPen = new Pen(boderColor))
                        {
                            // The box is the picture's own size plus 15 on each side, and the
                            // picture is drawn inset by that padding.
                            g.FillRectangle(fillBrush, new Rectangle(startW, startH, im.Width + 2 * xspace, im.Height + 2 * yspace));
                            g.DrawRectangle(boderPen, startW, startH, im.Width + 2 * xspace, im.Height + 2 * yspace);
                            g.DrawImage(image, startW + xspace, startH + yspace, im.Width, im.Height);
                        }
                    }
                    // 保存高度
                    height_row[position] += im.Height + 2 * yspace + verSpace;

                }
            }

            // The canvas is written as a BMP to savepath + savename, and then the placements are
            // passed to UserParameter.SavePinInfo with the current time as their Version.
            bitmap.Save(savepath + savename, ImageFormat.Bmp);
            PinInfomation pinInfo = new PinInfomation();
            pinInfo.Version = DateTime.Now;
            pinInfo.PinImages = imageMsg;
            UserParameter.SavePinInfo(PinPath.PinInfoXml, pinInfo);
            // 释放资源
            g.Dispose();
            bitmap.Dispose();
        }
      
    }
}
