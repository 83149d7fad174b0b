/*
 * Fixed locations: settings, the placement record and saved pictures go under the user's roaming
 * application-data folder, and PinFolderPath points at the program's own folder.
 */
using System;


namespace PinDesktop
{
    public static class PinPath
    {
        public static string PinInfoXml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PinDesktop\pininfo.xml";
        public static string PinImageSavePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PinDesktop\Image\";
        public static string PinSettingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PinDesktop\";
        public static string PinFolderPath = AppDomain.CurrentDomain.BaseDirectory + @"\";
      
       
    }
}
