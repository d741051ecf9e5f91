using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Drawing;

namespace Zenvitor.AirPlayer
{
    class Ini
    {
        public static string IniFilePath { get; set; }

        public static string Get(string section, string keyName, string defaultValue)
        {
            var ret = InnerIni.GetINI(section, keyName, defaultValue, IniFilePath).Trim();
            return string.IsNullOrEmpty(ret) ? defaultValue : ret;
        }

        public static int Get(string section, string keyName, int defaultValue)
        {
            int ret = 0;
            return int.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out ret) ? ret : defaultValue;
        }

        public static float Get(string section, string keyName, float defaultValue)
        {
            float ret = 0;
            return float.TryParse(InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath), out ret) ? ret : defaultValue;
        }

        public static bool Get(string section, string keyName, bool defaultValue)
        {
            var res = InnerIni.GetINI(section, keyName, defaultValue.ToString(), IniFilePath).ToLower().Trim();
            return !string.IsNullOrEmpty(res) ? (res == "true") : defaultValue;
        }

        public static Color Get(string section, string keyName, Color defaultValue)
        {
            var res = InnerIni.GetINI(section, keyName, "", IniFilePath).Trim();
            if (string.IsNullOrEmpty(res))
            {
                return defaultValue;
            }
            int argb = 0;
            return int.TryParse(res, out argb) ? Color.FromArgb(argb) : defaultValue;
        }

        public static void Write(string section, string keyName, string strValue)
        {
            InnerIni.WriteINI(section, keyName, strValue, IniFilePath);
        }

        public static void Write(string section, string keyName, bool boolValue)
        {
            InnerIni.WriteINI(section, keyName, boolValue.ToString(), IniFilePath);
        }

        public static void Write(string section, string keyName, int intValue)
        {
            InnerIni.WriteINI(section, keyName, intValue.ToString(), IniFilePath);
        }

        public static void Write(string section, string keyName, float floatValue)
        {
            InnerIni.WriteINI(section, keyName, floatValue.ToString(), IniFilePath);
        }

        public static void Write(string section, string keyName, Color colValue)
        {
            InnerIni.WriteINI(section, keyName, colValue.ToArgb().ToString(), IniFilePath);
        }

        class InnerIni
        {
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern int GetPrivateProfileString(
            string lpApplicationName, //节点名称
            string lpKeyName, //键名
            string lpDefault, //没有找到时的缺省值
            StringBuilder lpReturnedString, //返回的字符串
            int nSize, //返回字符串的大小
            string lpFileName//(ini文件的完整路径)
            );
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern int WritePrivateProfileString(
            string lpApplicationName, //节点名称
            string lpKeyName, //键名
            string lpString, //写入的字符串
            string lpFileName//(ini文件的完整路径)
            );

            public static string GetINI(string Section, string Key, string Value, string FileName)
            {
                if (File.Exists(FileName))
                {
                    try
                    {
                        StringBuilder szValue = null;
                        int ReadValue = 0;
                        int nLenth = 1024;
                        do
                        {
                            nLenth *= 2;
                            szValue = new StringBuilder(nLenth);
                            ReadValue = GetPrivateProfileString(Section, Key, Value, szValue, szValue.Capacity, FileName);
                        } while (ReadValue >= szValue.Capacity - 1);
                        return szValue.ToString();
                    }
                    catch
                    {
                    }
                }
                return "";
            }

            public static long WriteINI(string Section, string Key, string Value, string FileName)
            {
                try
                {
                    return WritePrivateProfileString(Section, Key, Value, FileName);
                }
                catch
                {
                }
                return -1;
            }
        }
    }
}
