using log4net;
using System;
using System.Drawing;

namespace Zenvitor.AirPlayer
{
    static class Fonts
    {
        public static Font Font11 { get; private set; }

        public static Font Font12 { get; private set; }

        public static Font Font12Bold { get; private set; }

        public static Font Font12Italic { get; private set; }

        public static Font Font12Underline { get; private set; }

        public static Font Font13 { get; private set; }

        public static Font Font13Bold { get; private set; }

        public static Font Font14 { get; private set; }

        public static Font Font14Italic { get; private set; }

        public static Font Font14Bold { get; private set; }

        public static Font Font15Bold { get; private set; }

        public static Font Font16 { get; private set; }

        public static Font Font16Bold { get; private set; }

        public static Font Font18 { get; private set; }

        public static Font Font18Bold { get; private set; }

        public static Font Font20Bold { get; private set; }

        public static Font Font20 { get; private set; }

        public static Font Font22Bold { get; private set; }

        public static Font Font24 { get; private set; }

        public static Font Font24Bold { get; private set; }

        public static Font Font30 { get; private set; }

        public static Font Font32 { get; private set; }

        public static Font FixedFont11 { get; private set; }
        
        public static Font FixedFont12 { get; private set; }

        public static Font FixedFont13 { get; private set; }


        static Fonts()
        {
            UpdateFonts();

            LanguageHelper.LanguageChanged += delegate
            {
                UpdateFonts();
            };
        }

        private static void UpdateFonts()
        {
            var fontFamily = GetFontFamily();
            if (!string.IsNullOrEmpty(curFontFamily) && curFontFamily == fontFamily)
            {
                return;
            }
            curFontFamily = fontFamily;

            Font11 = CreateFont(fontFamily, 8, FontStyle.Regular, GraphicsUnit.Point);
            Font12 = CreateFont(fontFamily, 9, FontStyle.Regular, GraphicsUnit.Point);
            Font12Bold = CreateFont(fontFamily, 9, FontStyle.Bold, GraphicsUnit.Point);
            Font12Italic = CreateFont(fontFamily, 9, FontStyle.Italic, GraphicsUnit.Point);
            Font12Underline = CreateFont(fontFamily, 9, FontStyle.Underline, GraphicsUnit.Point);
            Font13 = CreateFont(fontFamily, 10, FontStyle.Regular, GraphicsUnit.Point);
            Font14 = CreateFont(fontFamily, 10.5f, FontStyle.Regular, GraphicsUnit.Point);
            Font14Italic = CreateFont(fontFamily, 10.5f, FontStyle.Italic, GraphicsUnit.Point);
            Font14Bold = CreateFont(fontFamily, 10.5f, FontStyle.Bold, GraphicsUnit.Point);
            Font15Bold = CreateFont(fontFamily, 11.25f, FontStyle.Bold, GraphicsUnit.Point);
            Font16 = CreateFont(fontFamily, 12, FontStyle.Regular, GraphicsUnit.Point);
            Font16Bold = CreateFont(fontFamily, 12, FontStyle.Bold, GraphicsUnit.Point);
            Font18 = CreateFont(fontFamily, 13.5f, FontStyle.Regular, GraphicsUnit.Point);
            Font18Bold = CreateFont(fontFamily, 13.5f, FontStyle.Bold, GraphicsUnit.Point);
            Font20 = CreateFont(fontFamily, 15, FontStyle.Regular, GraphicsUnit.Point);
            Font20Bold = CreateFont(fontFamily, 15, FontStyle.Bold, GraphicsUnit.Point);
            Font22Bold = CreateFont(fontFamily, 16, FontStyle.Bold, GraphicsUnit.Point);
            Font24 = CreateFont(fontFamily, 18, FontStyle.Regular, GraphicsUnit.Point);
            Font24Bold = CreateFont(fontFamily, 18, FontStyle.Bold, GraphicsUnit.Point);
            Font30 = CreateFont(fontFamily, 22.5f, FontStyle.Regular, GraphicsUnit.Point);
            Font32 = CreateFont(fontFamily, 24, FontStyle.Regular, GraphicsUnit.Point);

            FixedFont11 = CreateFont(fontFamily, 11, FontStyle.Regular, GraphicsUnit.Pixel);
            FixedFont12 = CreateFont(fontFamily, 12, FontStyle.Regular, GraphicsUnit.Pixel);
            FixedFont13 = CreateFont(fontFamily, 13, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        private static string GetFontFamily()
        {
            switch (AppConfig.AppLanguage)
            {
                case "ChineseSimplified":
                case "ChineseTraditional":
                    return "Microsoft Yahei";
                case "Japanese":
                    return "Meiryo";
                default:
                    return "Arial";
            }
        }

        private static Font CreateFont(string familyName, float size, FontStyle style, GraphicsUnit unit)
        {
            try
            {
                return new Font(familyName, size, style, unit);
            }
            catch (Exception e)
            {
                log.WarnFormat("Failed to create font, {0}, {1}, {2}, {3}, {4}.", familyName, size, style.ToString(), unit.ToString(), e.Message);
            }

            return new Font(SystemFonts.CaptionFont.FontFamily, size, style, unit);
        }

        static ILog log = LogManager.GetLogger(typeof(Fonts));
        static string curFontFamily = "";
    }
}
