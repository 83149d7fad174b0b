/*
 * Keeps the program's user settings in one XML file whose root element is PinData: the refresh
 * interval, which background categories are checked, the two update-on-open and auto-update flags,
 * a first-run flag, an optional Guid, an optional update flag and the theme choice. One of the two
 * create methods writes a fresh file with defaults. Every other method loads the whole file, reads
 * or changes one part and, when it changes something, saves it back, so the file on disk is the
 * only state the methods share. Theme values pass through ThemeData, which can pull a built-in
 * theme from a separate style file. PinInfomation objects go through XmlSerializer to a file of
 * their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace PinDesktop
{
    /// <summary>
    /// All members are static and take the settings file name on every call, so nothing is cached
    /// between calls and each read sees the last save.
    /// </summary>
    public static class UserParameter
    {
        /// <summary>
        /// Writes the shorter default layout: FirstRun is true, the interval is set and six
        /// categories are all checked, each with a category page address.
        /// </summary>
        public static void CreatePinDataFile(string filename, double interval_minute)
        {
            XDocument xdoc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("PinData",
                    new XAttribute("FirstRun", "true"),
                    new XElement("IntervalMinute", new XAttribute("Value", interval_minute.ToString())),
                    new XElement("BgType", new XAttribute("Type", "beauty"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=people")),
                    new XElement("BgType", new XAttribute("Type", "home"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=home")),
                    new XElement("BgType", new XAttribute("Type", "travel_places"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=holidays")),
                    new XElement("BgType", new XAttribute("Type", "food_drink"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=food_drink")),
                    new XElement("BgType", new XAttribute("Type", "architecture"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=architecture")),
                    new XElement("BgType", new XAttribute("Type", "cars_motorcycles"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://pinterest.com/all/?category=cars_motorcycles"))
                    )
                );
            // XDocument.Save overwrites any existing file with this name, so calling this on an
            // existing settings file resets it.
            xdoc.Save(filename);

        }

        /// <summary>
        /// Writes the fuller default layout. OpenUpdateBG starts False and AutoUpdateBG starts
        /// True. Theme holds the theme style and default index from the caller. Each category gets
        /// its own checked default.
        /// </summary>
        public static void CreateDataFile(string filename, double interval_minute, int themeStyle, int defaultThemeIndex)
        {
            XDeclaration xd = new XDeclaration("1.0","utf-8", "yes"); 
            // The CustomeTheme attributes start empty. Str2Color turns an empty colour string into
            // White, and an empty ImagePath is read back as it is.
            XDocument xdoc = new XDocument(xd, 
                new XElement("PinData",
                    new XAttribute("FirstRun", "true"),
                    new XElement("IntervalMinute", new XAttribute("Value", interval_minute.ToString())),
                    new XElement("OpenUpdateBG", new XAttribute("Value", false.ToString())),
                    new XElement("AutoUpdateBG", new XAttribute("Value", true.ToString())),
                    new XElement("Theme", 
                        new XAttribute("ThemeType", themeStyle.ToString()),
                        new XElement("DefaultTheme", new XAttribute("DefaultThemeIndex", defaultThemeIndex.ToString())),
                        new XElement("CustomeTheme", 
                            new XAttribute("ImagePath", ""),
                            new XAttribute("BoderColor", ""),
                            new XAttribute("FillColor",""))),
                    new XElement("BgType", new XAttribute("Type", "photography"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/photography/")),
                    new XElement("BgType", new XAttribute("Type", "popular"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/popular/")),
                    new XElement("BgType", new XAttribute("Type", "all"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/")),
                    new XElement("BgType", new XAttribute("Type", "home"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/home/")),
                    new XElement("BgType", new XAttribute("Type", "travel_places"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/travel_places/")),
                    new XElement("BgType", new XAttribute("Type", "food_drink"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/food_drink/")),
                    new XElement("BgType", new XAttribute("Type", "modeling_hair"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/modeling_hair/")),
                    new XElement("BgType", new XAttribute("Type", "apparel"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/apparel/")),
                    new XElement("BgType", new XAttribute("Type", "kids"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/kids/")),
                    new XElement("BgType", new XAttribute("Type", "wedding_events"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/wedding_events/")),
                    new XElement("BgType", new XAttribute("Type", "pets"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/pets/")),
                    new XElement("BgType", new XAttribute("Type", "diy_crafts"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/diy_crafts/")),
                    new XElement("BgType", new XAttribute("Type", "design"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/design/")),
                    new XElement("BgType", new XAttribute("Type", "illustration"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/illustration/")),
                    new XElement("BgType", new XAttribute("Type", "people"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/people/")),
                    new XElement("BgType", new XAttribute("Type", "film_music_books"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/film_music_books/")),
                    new XElement("BgType", new XAttribute("Type", "funny"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/funny/")),
                    new XElement("BgType", new XAttribute("Type", "cars_motorcycles"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/cars_motorcycles/")),
                    new XElement("BgType", new XAttribute("Type", "beauty"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/beauty/")),
                    new XElement("BgType", new XAttribute("Type", "architecture"), new XAttribute("IsChecked", "true"), new XAttribute("Url", "http://huaban.com/all/architecture/")),
                    new XElement("BgType", new XAttribute("Type", "other"), new XAttribute("IsChecked", "false"), new XAttribute("Url", "http://huaban.com/all/other/"))
                    )
                );
            // Like the shorter create method, this replaces any existing file.
            xdoc.Save(filename);
        }


        /// <summary>
        /// Writes the interval, the checked state of each listed category and the theme. Categories
        /// in the list that the file lacks are skipped, and it never adds or removes BgType
        /// elements.
        /// </summary>
        public static void SaveParameter(string filename, double interval_minute, List<BgType> bgtypelist, ThemeData theme)
        {
            //分析字符串首先得到XML文档
            XElement rt = XElement.Load(filename);

            //赋值拾取图片时间间隔
            XElement xintervalminute = rt.Element("IntervalMinute");
            // A file without IntervalMinute keeps no interval; nothing is created in its place.
            if (xintervalminute != null)
            {
                xintervalminute.SetAttributeValue("Value", interval_minute.ToString());
            }

            //bg背景类型是否选中
            foreach (BgType bgtype in bgtypelist)
            {
                // Matches on the Type attribute. If the file held two entries with the same Type,
                // only the first would be updated.
                var xbgtype = from type in rt.Elements("BgType")
                              where type.Attribute("Type").Value == bgtype.Type
                              select type;
                if (xbgtype.Count() > 0)
                {
                    // bool.ToString writes "True" or "False", which Convert.ToBoolean in
                    // GetParameter reads case-insensitively, along with the "true" and "false" the
                    // create methods write.
                    xbgtype.First().SetAttributeValue("IsChecked", bgtype.IsChecked.ToString());
                }
            }
            // The save must come before SaveTheme, because SaveTheme loads the file again from
            // disk and saves its own copy. Calling it first would let that copy overwrite the
            // interval and category changes.
            rt.Save(filename);
            SaveTheme(filename, theme);

        }

        /// <summary>
        /// Fills the caller's interval, list and theme from the file. interval_minute is left as
        /// passed when the element is missing.
        /// </summary>
        public static void GetParameter(string filename, ref double interval_minute, List<BgType> bgtypelist, ThemeData theme)
        {
            //分析字符串首先得到XML文档
            XElement rt = XElement.Load(filename);

            //赋值拾取图片时间间隔
            XElement xintervalminute = rt.Element("IntervalMinute");
            if (xintervalminute != null)
            {
                interval_minute = Convert.ToDouble(xintervalminute.Attribute("Value").Value);
            }

            //bg背景类型是否选中
            var xbgtypes = rt.Elements("BgType");
            foreach (var xbgtype in xbgtypes)
            {
                // Entries are appended, not replaced, so a list that already holds items ends up
                // with duplicates. The list order follows the BgType order in the file.
                bgtypelist.Add(new BgType() { 
                    Type = xbgtype.Attribute("Type").Value, 
                    IsChecked = Convert.ToBoolean(xbgtype.Attribute("IsChecked").Value), 
                    Url = xbgtype.Attribute("Url").Value });
            }
            // The theme is read in a second load of the same file, after the categories.
            GetTheme(filename, theme);

        }

        /// <summary>
        /// Reads the two update flags. A flag whose element is missing is added to the file with
        /// value True, but its ref argument keeps the caller's value for this call.
        /// </summary>
        public static void GetUpdateBG(string filename, ref bool isopenUpdateBG, ref bool isautoUpdateBG)
        {
            XElement rt = XElement.Load(filename);
            // Tracks whether an element was added, so the file is written only when it changed.
            bool isadd = false; 
            //打开此程序时是否自动更换桌面背景
            XElement xopenUpdateBG = rt.Element("OpenUpdateBG");
            if (xopenUpdateBG != null)
            {
                isopenUpdateBG = Convert.ToBoolean(xopenUpdateBG.Attribute("Value").Value);
            }
            else
            {
                // A file made by CreatePinDataFile has neither element, so the first call on such
                // a file adds both.
                XElement xopenelement = new XElement("OpenUpdateBG", new XAttribute("Value", true.ToString()));
                rt.Add(xopenelement);
                isadd = true;
            }

            //每隔一定时间自动更换桌面背景
            XElement xautoUpdateBG = rt.Element("AutoUpdateBG");
            if (xautoUpdateBG != null)
            {
                isautoUpdateBG = Convert.ToBoolean(xautoUpdateBG.Attribute("Value").Value);
            }
            else
            {
                XElement xautoelement = new XElement("AutoUpdateBG", new XAttribute("Value", true.ToString()));
                rt.Add(xautoelement);
                isadd = true;
            }

            if(isadd)
                rt.Save(filename);
        }

        /// <summary>
        /// Writes the two flags only into elements that already exist. A null argument is written
        /// as an empty string, because Nullable&lt;bool&gt;.ToString returns "" for null.
        /// </summary>
        public static void SaveUpdateBG(string filename, bool? isopenUpdateBG, bool? isautoUpdateBG)
        {
            XElement rt = XElement.Load(filename);

            //打开此程序时是否自动更换桌面背景
            XElement xopenUpdateBG = rt.Element("OpenUpdateBG");
            if (xopenUpdateBG != null)
            {
                xopenUpdateBG.SetAttributeValue("Value", isopenUpdateBG.ToString());
            }

            //每隔一定时间自动更换桌面背景
            XElement xautoUpdateBG = rt.Element("AutoUpdateBG");
            if (xautoUpdateBG != null)
            {
                xautoUpdateBG.SetAttributeValue("Value", isautoUpdateBG.ToString());
            }
            // Saves even when neither element was found, leaving the content unchanged.
            rt.Save(filename);
        }

        /// <summary>
        /// Both create methods write FirstRun="true", so a new file returns true until
        /// SetFirstRunFalse runs. A root without the attribute reads as false.
        /// </summary>
        public static bool CheckFirstRun(string filename)
        {
            XElement rt = XElement.Load(filename);
            if (rt.Attribute("FirstRun") != null)
                return Convert.ToBoolean(rt.Attribute("FirstRun").Value);
            else
                return false;
        }

        /// <summary>
        /// Saves only when the attribute exists, so a file without FirstRun is never rewritten
        /// here.
        /// </summary>
        public static void SetFirstRunFalse(string filename)
        {
            XElement rt = XElement.Load(filename);
            if (rt.Attribute("FirstRun") != null)
            {
                rt.SetAttributeValue("FirstRun", "false");
                rt.Save(filename);
            }
        }

        /// <summary>
        /// Creates the Guid once. Later calls find the attribute and leave both the value and the
        /// file untouched, so the id stays the same across runs.
        /// </summary>
        public static void AddGuid(string filename)
        {
            XElement rt = XElement.Load(filename);
            if (rt.Attribute("Guid") == null)
            {
                rt.SetAttributeValue("Guid", Guid.NewGuid().ToString());
                rt.Save(filename);
            }
        }

        /// <summary>
        /// Returns null until AddGuid has written one.
        /// </summary>
        public static string GetGuid(string filename)
        {
            XElement rt = XElement.Load(filename);
            if (rt.Attribute("Guid") != null)
            {
                return rt.Attribute("Guid").Value;
            }
            else
                return null;
        }

        //判断是否更新版本
        public static bool UpdateState(string filename)
        {
            // Neither create method writes an Update element, so a file they produced returns
            // false here until an Update element with NeedUpdate is added.
            XElement rt = XElement.Load(filename);
            XElement xupdate = rt.Element("Update");
            if (xupdate != null)
            {
                return Convert.ToBoolean(xupdate.Attribute("NeedUpdate").Value);
            }
            else
                return false;
        }

        /// <summary>
        /// Clears NeedUpdate only when the Update element exists and writes nothing otherwise.
        /// </summary>
        public static void SetUpdate(string filename)
        {
            XElement rt = XElement.Load(filename);
            XElement xupdate = rt.Element("Update");
            if (xupdate != null)
            {
                xupdate.SetAttributeValue("NeedUpdate", "false");
                rt.Save(filename);
            }
        }

        //添加，更新风格定义
        public static void SaveTheme(string filename, ThemeData theme)
        {
            // For a file without a Theme element, as CreatePinDataFile makes, nothing changes, but
            // the file is still saved.
            XElement rt = XElement.Load(filename);
            XElement xtheme = rt.Element("Theme");
            if (xtheme != null)
            {
                xtheme.SetAttributeValue("ThemeType", theme.ThemeType.ToString());
                // ThemeType 1 means a built-in theme chosen by index. Any other value stores the
                // custom image path and colours. The branch not taken keeps its old attributes.
                if (theme.ThemeType == 1)
                {
                    XElement xdefaulttheme = xtheme.Element("DefaultTheme");
                    xdefaulttheme.SetAttributeValue("DefaultThemeIndex", theme.DefaultThemeIndex.ToString());
                }
                else
                {
                    XElement xcustometheme = xtheme.Element("CustomeTheme");
                    xcustometheme.SetAttributeValue("ImagePath", theme.ImagePath.ToString());
                    // Colours are stored as "A,R,G,B". For example, opaque red becomes
                    // "255,255,0,0", which Str2Color reads back through its four-part branch.
                    xcustometheme.SetAttributeValue("BoderColor", UserParameter.Color2Str(theme.BoderColor));
                    xcustometheme.SetAttributeValue("FillColor", UserParameter.Color2Str(theme.FillColor));
                }
            }
            rt.Save(filename);
        }

        /// <summary>
        /// Fills the given ThemeData in place. With no Theme element, the object keeps its field
        /// defaults: type 1, index 1, null path and default colours.
        /// </summary>
        public static void GetTheme(string filename, ThemeData theme)
        {
            XElement rt = XElement.Load(filename);
            XElement xtheme = rt.Element("Theme");
            if (xtheme != null)
            {
                theme.ThemeType = int.Parse(xtheme.Attribute("ThemeType").Value);
                // For type 1 the index is read first, because ThemeData.GetTheme uses it to pick
                // the entry from the style file under the program's base directory.
                if (theme.ThemeType == 1)
                {
                    XElement xdefaulttheme = xtheme.Element("DefaultTheme");
                    theme.DefaultThemeIndex = int.Parse(xdefaulttheme.Attribute("DefaultThemeIndex").Value);
                    //得到theme保存的地址，边框，填充色的值
                    theme.GetTheme(AppDomain.CurrentDomain.BaseDirectory + @"\Styles\" + "StyleFile.xml");
                }
                else
                {
                    XElement xcustometheme = xtheme.Element("CustomeTheme");
                    // Any other type reads path and colours straight from the CustomeTheme element
                    // in this settings file.
                    theme.GetTheme(xcustometheme);
                }
            }
        }

        /// <summary>
        /// An extension method on Color. It writes alpha first, in the order Color.FromArgb expects
        /// in Str2Color's four-part branch.
        /// </summary>
        public static string Color2Str(this System.Drawing.Color color)
        {
            return color.A.ToString() + "," + color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString();
        }

        /// <summary>
        /// FileMode.Create truncates or creates the file, so an existing file is fully replaced.
        /// FileShare.ReadWrite lets other handles open the file while it is written.
        /// </summary>
        public static void SavePinInfo(string filename, PinInfomation pininfo)
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(PinInfomation));
            using (Stream writer = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                ser.Serialize(writer, pininfo);
                writer.Close();
            }
        }

        /// <summary>
        /// Throws if the file does not exist, because FileMode.Open does not create one.
        /// FileShare.ReadWrite lets the file be read while another handle has it open for writing.
        /// </summary>
        public static PinInfomation GetPinInfo(string filename)
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(PinInfomation));
            using (Stream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                PinInfomation pininfo = (PinInfomation)ser.Deserialize(fs);
                fs.Close();
                return pininfo;
            }
        }
    }

    /// <summary>
    /// Holds the active theme. Its fields start at type 1, index 1, so an object that is never
    /// loaded points at the first built-in theme.
    /// </summary>
    public class ThemeData
    {
        public int ThemeType = 1;
        public int DefaultThemeIndex = 1;
        public string ImagePath; public System.Drawing.Color BoderColor; public System.Drawing.Color FillColor;

        /// <summary>
        /// Picks a built-in theme from a style file by the 1-based DefaultThemeIndex. Index 1 takes
        /// the first Theme element, and an index of 0 or past the end makes ElementAt throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void GetTheme(string filename)
        {
            XElement xstyle = XElement.Load(filename);
            var defaultthemes = xstyle.Elements("Theme");
            var defaulttheme = defaultthemes.ElementAt(DefaultThemeIndex - 1);
            // The style file stores image paths relative to the program's base directory, so the
            // path is made absolute here.
            this.ImagePath = AppDomain.CurrentDomain.BaseDirectory + "\\" + defaulttheme.Attribute("ImagePath").Value;
            this.BoderColor = Str2Color(defaulttheme.Attribute("BoderColor").Value);
            this.FillColor = Str2Color(defaulttheme.Attribute("FillColor").Value);
        }

        /// <summary>
        /// Reads the custom theme attributes as stored. ImagePath is taken as written, unlike the
        /// built-in case.
        /// </summary>
        public void GetTheme(XElement theme)
        {
            this.ImagePath = theme.Attribute("ImagePath").Value;
            this.BoderColor = Str2Color(theme.Attribute("BoderColor").Value);
            this.FillColor = Str2Color(theme.Attribute("FillColor").Value);
        }

        /// <summary>
        /// Parses a comma-separated colour string. Empty pieces are dropped first, so "255,,0,0"
        /// counts as three parts.
        /// </summary>
        public System.Drawing.Color Str2Color(string color)
        {
            string[] st = new string[] { "," };
            string[] colorsplit = color.Split(st, StringSplitOptions.RemoveEmptyEntries);
            if (colorsplit.Length == 3)
            {
                // Three parts are R,G,B with full alpha. For example, "0,128,255" gives A=255,
                // R=0, G=128, B=255. A value outside 0–255 makes FromArgb throw.
                return System.Drawing.Color.FromArgb(int.Parse(colorsplit[0]), int.Parse(colorsplit[1]), int.Parse(colorsplit[2]));
            }
            else if (colorsplit.Length == 4)
            {
                // Four parts are A,R,G,B, the format Color2Str writes.
                return System.Drawing.Color.FromArgb(int.Parse(colorsplit[0]), int.Parse(colorsplit[1]), int.Parse(colorsplit[2]), int.Parse(colorsplit[3]));
            }

            // Any other count, including the empty string of a new custom theme, falls back to
            // White.
            return System.Drawing.Color.White;

        }
    }

    public static class Extention
    {
        /// <summary>
        /// Wraps the text in double quotes without escaping quotes inside it, so abc becomes "abc".
        /// A null input gives two quote marks, because string concatenation treats null as empty.
        /// </summary>
        public static string AddQuota(this string input)
        {
            return "\"" + input + "\"";
        }
    }


}
