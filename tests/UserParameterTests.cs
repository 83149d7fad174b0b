using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PinDesktop.Tests
{
    public class UserParameterTests : IDisposable
    {
        TestFolder folder = new TestFolder();
        string file;

        public UserParameterTests()
        {
            file = folder.Path + "PinSetting.xml";
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void SaveParameterThenGetParameterKeepsCategoriesAndCustomTheme()
        {
            UserParameter.CreateDataFile(file, 30, 1, 1);
            double interval = 0;
            List<BgType> bgtypes = new List<BgType>();
            UserParameter.GetParameter(file, ref interval, bgtypes, new ThemeData());
            bgtypes.First(t => t.Type == "popular").IsChecked = false;
            bgtypes.First(t => t.Type == "all").IsChecked = true;
            ThemeData custom = new ThemeData()
            {
                ThemeType = 2,
                ImagePath = "/tmp/wall.jpg",
                BoderColor = Color.FromArgb(128, 10, 20, 30),
                FillColor = Color.FromArgb(255, 1, 2, 3)
            };

            UserParameter.SaveParameter(file, 15, bgtypes, custom);

            double readInterval = 0;
            List<BgType> readTypes = new List<BgType>();
            ThemeData readTheme = new ThemeData();
            UserParameter.GetParameter(file, ref readInterval, readTypes, readTheme);
            Assert.Equal(15, readInterval);
            Assert.Equal(bgtypes.Select(t => t.Type + "=" + t.IsChecked), readTypes.Select(t => t.Type + "=" + t.IsChecked));
            Assert.Equal(2, readTheme.ThemeType);
            Assert.Equal("/tmp/wall.jpg", readTheme.ImagePath);
            Assert.Equal(custom.BoderColor.ToArgb(), readTheme.BoderColor.ToArgb());
            Assert.Equal(custom.FillColor.ToArgb(), readTheme.FillColor.ToArgb());
        }

        [Fact]
        public void DefaultThemeComesFromStyleFile()
        {
            UserParameter.CreateDataFile(file, 30, 2, 1);
            UserParameter.SaveParameter(file, 30, new List<BgType>(), new ThemeData() { ThemeType = 1, DefaultThemeIndex = 1 });

            ThemeData theme = new ThemeData() { ThemeType = 0, DefaultThemeIndex = 0 };
            double interval = 0;
            UserParameter.GetParameter(file, ref interval, new List<BgType>(), theme);

            Assert.Equal(1, theme.ThemeType);
            Assert.Equal(1, theme.DefaultThemeIndex);
            Assert.EndsWith(@"resources\paper.jpg", theme.ImagePath);
            Assert.True(File.Exists(theme.ImagePath));
            Assert.Equal(Color.FromArgb(255, 214, 204, 186).ToArgb(), theme.BoderColor.ToArgb());
            Assert.Equal(Color.White.ToArgb(), theme.FillColor.ToArgb());
        }

        [Fact]
        public void ThemeIndexOutsideStyleFileThrows()
        {
            UserParameter.CreateDataFile(file, 30, 1, 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => UserParameter.GetTheme(file, new ThemeData()));
        }

        [Fact]
        public void Str2ColorReadsThreePartsAsOpaqueElseWhite()
        {
            ThemeData theme = new ThemeData();
            Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), theme.Str2Color("1,2,3").ToArgb());
            Assert.Equal(Color.White.ToArgb(), theme.Str2Color("").ToArgb());
        }

        [Fact]
        public void GetUpdateBGAddsMissingElementsToOldFile()
        {
            UserParameter.CreatePinDataFile(file, 20);
            bool open = false, auto = false;

            UserParameter.GetUpdateBG(file, ref open, ref auto);
            Assert.False(open);
            Assert.False(auto);

            UserParameter.GetUpdateBG(file, ref open, ref auto);
            Assert.True(open);
            Assert.True(auto);

            UserParameter.SaveUpdateBG(file, false, true);
            UserParameter.GetUpdateBG(file, ref open, ref auto);
            Assert.False(open);
            Assert.True(auto);

            // 老文件没有 Theme，主题保持不变
            ThemeData theme = new ThemeData() { ThemeType = 7 };
            UserParameter.GetTheme(file, theme);
            Assert.Equal(7, theme.ThemeType);
        }

        [Fact]
        public void FirstRunAndGuid()
        {
            UserParameter.CreateDataFile(file, 30, 1, 1);
            Assert.True(UserParameter.CheckFirstRun(file));
            UserParameter.SetFirstRunFalse(file);
            Assert.False(UserParameter.CheckFirstRun(file));

            Assert.Null(UserParameter.GetGuid(file));
            UserParameter.AddGuid(file);
            string guid = UserParameter.GetGuid(file);
            UserParameter.AddGuid(file);
            Assert.Equal(guid, UserParameter.GetGuid(file));
        }

        [Fact]
        public void UpdateFlagIsReadAndCleared()
        {
            UserParameter.CreateDataFile(file, 30, 1, 1);
            Assert.False(UserParameter.UpdateState(file));

            XElement rt = XElement.Load(file);
            rt.Add(new XElement("Update", new XAttribute("NeedUpdate", "true")));
            rt.Save(file);
            Assert.True(UserParameter.UpdateState(file));

            UserParameter.SetUpdate(file);
            Assert.False(UserParameter.UpdateState(file));
        }
    }
}
