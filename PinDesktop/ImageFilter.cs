/*
 * Applies named photo effects to one image by running an external convert.exe, reading ImageName
 * and writing SavePath. Each parameterless filter stores a case number in FilterIndex and starts a
 * BackgroundWorker. DoWork switches on that number to the matching two-argument method, and
 * successful completion raises ImageFilterCompleteEvent. Multi-step filters write SavePath and
 * then read it back for the next convert call. ImageWidth and ImageHeight from the constructor
 * size the gradients, frames and drawn rectangles.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PinDesktop
{
    public class ImageFilter
    {
        /// <summary>
        /// Set just before RunWorkerAsync and read on the worker thread in DoWork; only 0 to 4 are
        /// ever assigned.
        /// </summary>
        private int FilterIndex;
        public event EventHandler<EventArgs> ImageFilterCompleteEvent;
        /// <summary>
        /// All filters share one worker, so starting another filter before the first completes
        /// makes RunWorkerAsync throw InvalidOperationException.
        /// </summary>
        BackgroundWorker ImageFilterBW = new BackgroundWorker();
        public ImageFilter(string name, string path,int width,int height)
        {
            ImageName = name;
            SavePath = path;
            ImageWidth = width;
            ImageHeight = height;
            ImageFilterBW.DoWork += new DoWorkEventHandler(ImageFilterBW_DoWork);
            ImageFilterBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ImageFilterBW_RunWorkerCompleted);
        }
        /// <summary>
        /// BackgroundWorker raises this after DoWork ends, even if DoWork threw; the event is passed
        /// on only when DoWork did not throw.
        /// </summary>
        private void ImageFilterBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && ImageFilterCompleteEvent != null)
                ImageFilterCompleteEvent(this, new EventArgs());
        }

        public string ImageName { get; set; }
        public string SavePath { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }

        void ImageFilterBW_DoWork(object sender, DoWorkEventArgs e)
        {
            // An exception from the chosen filter lands in e.Error and suppresses
            // ImageFilterCompleteEvent.
            switch (FilterIndex)
            {
                case 0: Gotham(ImageName, SavePath); break;
                case 1: Toaster(ImageName, SavePath); break;
                case 2: Nashville(ImageName, SavePath); break;
                case 3: Lomo(ImageName, SavePath); break;
                case 4: Kelvin(ImageName, SavePath); break;
            }
        }

        public void Gotham()
        {
            FilterIndex = 0;
            ImageFilterBW.RunWorkerAsync();
        }

        public void Toaster()
        {
            FilterIndex = 1;
            ImageFilterBW.RunWorkerAsync();
        }

        public void Nashville()
        {
            FilterIndex = 2;
            ImageFilterBW.RunWorkerAsync();
        }

        public void Lomo()
        {
            FilterIndex = 3;
            ImageFilterBW.RunWorkerAsync();
        }

        public void Kelvin()
        {
            FilterIndex = 4;
            ImageFilterBW.RunWorkerAsync();
        }

        /// <summary>
        /// Unlike the other parameterless filters, this runs on the calling thread, blocks until
        /// convert.exe exits and raises no event.
        /// </summary>
        public void Paint()
        {
            Paint(ImageName, SavePath);
        }

        public void colortone(string input, string color, int level, string output, int type = 0)
        {
            // The two blend weights always sum to 100: level 100 gives compose:args=100,0, and
            // level 30 gives 30,70.
            int nclevel = 100 - level;
            // Type 0 adds -negate to the gray clone; any other type leaves it out, as Nashville's
            // second call does.
            string mask = type == 0 ? "-negate" : "";
            string command = String.Format("{0} ( -clone 0 -fill {1} -colorize 100% ) ( -clone 0 -colorspace gray {2} ) -compose blend -define compose:args={3},{4} -composite {5}", input, color, mask, level, nclevel, output);
            RunConvert(command);
        }

        public void Frame(string input, string frame, string output)
        {
            // Input and output are inserted as given, so callers supply any quoting; the frame
            // path is quoted here.
            string command = String.Format("{0} ( \"{1}\" -resize {2}x{3}! -unsharp 1.5x1.0+1.5+0.02 ) -flatten {4}", input, frame, ImageWidth, ImageHeight, output);
            RunConvert(command);
        }

        public void vignette(string input, int imagewidth, int imageheight, string output, string color_1 = "none", string color_2 = "black", double crop_factor = 1.5)
        {
            // The gradient is drawn larger than the image, then cropped back around the centre:
            // 1920x1080 at factor 1.5 gives a 2880x1620 gradient cropped to 1920x1080.
            double img_w = Math.Floor(imagewidth * crop_factor);
            double img_h = Math.Floor(imageheight * crop_factor);
            string command = String.Format("{0} -size {1}x{2} radial-gradient:{3}-{4} -gravity center -crop {5}x{6}+0+0 +repage -compose multiply -flatten {7}", input, img_w, img_h, color_1, color_2, imagewidth, imageheight, output);
            RunConvert(command);
        }
        public void Lomo(string input, string output)
        {
            // Writes the output first; the vignette then reads and overwrites that same file.
            string command = input.AddQuota() + " -channel R -level 33% -channel G -level 33% " + output.AddQuota();
            RunConvert(command);
            vignette(output.AddQuota(), ImageWidth, ImageHeight, output.AddQuota(), "none","black", 1.5);
        }
        public void Gotham(string input, string output)
        {
            string command = input.AddQuota() + " -modulate \"120,10,100\" -fill \"#222b6d\" -colorize 20 -gamma 0.5 -contrast -contrast " + output.AddQuota();
            RunConvert(command);
        }
        public void Kelvin(string input, string output)
        {
            input = input.AddQuota();
            output = output.AddQuota();
            // {1} and {2} each appear twice, giving both the canvas size and the rectangle's far
            // corner.
            string command = String.Format("{0} -auto-gamma -modulate \"120,50,100\" -size {1}x{2} -fill \"rgba(255,153,0,0.5)\" -draw \"rectangle 0,0 {1},{2}\" -compose multiply {3}",input,ImageWidth,ImageHeight,output);
            RunConvert(command);
        }
        public void Nashville(string input, string output)
        {
            // The second colortone reads what the first wrote, so the order matters.
            colortone(input.AddQuota(), "\"#222b6d\"", 100, output.AddQuota(), 0);
            colortone(output.AddQuota(), "\"#f7daae\"", 100, output.AddQuota(), 1);
            string command = output.AddQuota() + " -contrast -modulate \"100,150,100\" -auto-gamma " + output.AddQuota();
            RunConvert(command);
        }
        public void Toaster(string input, string output)
        {
            colortone(input.AddQuota(), "\"#330000\"", 100, output.AddQuota(), 0);
            string command = output.AddQuota() + " -modulate \"150,80,100\"  -gamma 1.2 -contrast -contrast " + output.AddQuota();
            RunConvert(command);
            // Each vignette reads the previous result: first a none-to-LavenderBlush3 gradient,
            // then #ff9966-to-none, both at factor 1.5.
            vignette(output.AddQuota(), ImageWidth, ImageHeight, output.AddQuota(),"none","LavenderBlush3");
            vignette(output.AddQuota(), ImageWidth, ImageHeight, output.AddQuota(), "#ff9966","none");
        }

        public void Paint(string input,string output)
        {
            string command = String.Format("-swirl 67 {0} {1}", input.AddQuota(), output.AddQuota());
            RunConvert(command);
        }

        private void RunConvert(string argu)
        {
            Process convert = new Process();
            convert.StartInfo.Arguments = argu;
            // The program is looked up in the application base directory; if it is missing, Start
            // throws.
            convert.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\convert.exe";
            convert.StartInfo.UseShellExecute = false;
            convert.StartInfo.CreateNoWindow = true;
            convert.StartInfo.RedirectStandardOutput = false;
            convert.StartInfo.RedirectStandardError = false;
            convert.Start();
            // WaitForExit makes each call synchronous, which the chained steps need; the exit code
            // is not read.
            convert.WaitForExit();
            convert.Dispose();
        }
    }
}
