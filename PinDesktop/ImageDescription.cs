/*
 * Describes one picture: its source address, file name, size, title and where it was placed on the
 * composed image.
 */
using System.Drawing;


namespace PinDesktop
{
    public class ImageDescription
    {
        public ImageDescription() { }
        /// <summary>
        /// Copies all six properties; PointF is a struct, so Position is copied by value.
        /// </summary>
        public ImageDescription(ImageDescription img)
        {
            this.Url = img.Url;
            this.Name = img.Name;
            this.Width = img.Width;
            this.Height = img.Height;
            this.Title = img.Title;
            this.Position = img.Position;
        }
        public string Url{get;set;}
        public string Name{get;set;}
        public int Width{get;set;}
        public int Height{get;set;}
        public string Title{get;set;}
        public PointF Position{get;set;}
    }
}
