using License = Zenvitor.CommUtilities.License;
using log4net;
using System;
using System.Windows.Forms;
using System.Collections.Generic;

#pragma warning disable CS1591

namespace Zenvitor.AirPlayer
{
    static class RegisterMgr
    {
        public class LicenseComparor : License.ILicenseCompare
        {
            private Dictionary<string, string> knownCodes = new Dictionary<string, string>();

            public bool Compare(string strEmail,string strCode)
            {
                if(string.IsNullOrEmpty(strEmail) || string.IsNullOrEmpty(strCode))
                {
                    return false;
                }

                string calCode="";

                if(knownCodes.ContainsKey(strEmail))
                {
                    calCode=knownCodes[strEmail];
                }
                else
                {
                    calCode=CalcCodeForEmail(strEmail);

                    knownCodes.Add(strEmail,calCode);
                }

                return calCode==strCode;
            }

            private static string CalcCodeForEmail(string email)
            {
                try
                {
                    string txt="<SALT_PART_1>"+email+"<SALT_PART_2>"+
                        MD5(email,32).Replace("0","")+"<SALT_PART_3>"+
                        email +"<SALT_PART_4>";

                    string txt2="<SALT_PART_5>"+email+"<SALT_PART_6>"+
                        email+"<SALT_PART_7>"+MD5(email,32).Replace("0","")
                        +"<SALT_PART_8>";

                    string s=txt.Substring(21,1);
                    string s2=txt.Substring(24,1);

                    string mD=MD5(s,32).Replace("0","");
                    string mD2=MD5(s2,32).Replace("0","");
                    string txt3=txt+mD+txt+mD2+txt;
                    string mD3=MD5(txt2,32).Replace("0","");
                    string mD4=MD5(txt3,32).Replace("0","");
                    string mD5=MD5(mD3+mD4,32).Replace("0","");
                    string text=mD5.Substring(3,22)+mD5.Substring(mD5.Length-3);
                    string text2="";
                    for(int i=0;i<=text.Length-1;i++)
                    {
                        text2+=System.Text.Encoding.Default.GetBytes(text.Substring(i,1))[0]
                            .ToString();
                    }
                    text2=text2+text2;
                    return text2.Substring(2,20);
                }
                catch(Exception e)
                {
                    return e.ToString();
                }
            }

            private static string MD5(string strSource,short Code=32)
            {
                byte[] bytes=new System.Text.ASCIIEncoding().GetBytes(strSource);
                byte[] array=(System.Security.Cryptography.CryptoConfig
                    .CreateFromName("MD5") as System.Security.Cryptography.HashAlgorithm)
                    .ComputeHash(bytes);
                int i=0;
                string text="";
                for(i=0;i<=15;i++)
                {
                    text+=string.Format("{0:X}",array[i]).ToLower();
                }
                return text;
            }    
        }

        static ILog log = LogManager.GetLogger(typeof(RegisterMgr));

        public static bool OnlyLicenseCode
        {
            get
            {
                return false;
            }
        }

        public static bool IsRegistered
        {
            get
            {
                return IsLicenseRegistered || Account.IsActived;
            }
        }

        public static bool IsLicenseRegistered
        {
            get
            {
                return App.IsProVerion ? License.IsRegistered : true;
            }
        }

        public static bool UsingPublicLicense
        {
            get
            {
                return IsRegistered && IsPublicLicense(License.RegisteredEmail);
            }
        }

        public static int TrialDaysLeft
        {
            get
            {
                return License.GetTrialDaysLeft(3);
            }
        }

        public static bool Register(string emailAddress, string licenseCode)
        {
            if (string.IsNullOrEmpty(licenseCode))
            {
                return false;
            }

            if (OnlyLicenseCode)
            {
                // 个人订单只填注册码
                return License.Verify(licenseCode, false);
            }
            else
            {
                // 其他订单填注册码和注册邮箱
                if (string.IsNullOrEmpty(emailAddress))
                {
                    return false;
                }

                if (IsPublicLicense(emailAddress))
                {
                    return false;
                }
                
                var ret = License.Verify(emailAddress, licenseCode);
                if (ret)
                {
                    log.InfoFormat("Registered: {0}.", emailAddress);
                }
                return ret;
            }
        }

        public static string GetRegisteredEmailShowOnUI()
        {
            if (!App.IsProVerion || OnlyLicenseCode)
            {
                return Environment.UserName;
            }

            string email = GetRegisteredEmail();

            if (IsPublicLicense(email) || "giveaway@vendor.example" == email)
            {
                return Environment.UserName;
            }

            return email;
        }

        public static string GetRegisteredEmail()
        {
            return License.RegisteredEmail;
        }

        static bool IsPublicLicense(string email)
        {
            return !string.IsNullOrEmpty(email) && email.StartsWith("public", StringComparison.OrdinalIgnoreCase) && email.EndsWith("@vendor.example", StringComparison.OrdinalIgnoreCase);
        }
    }
}

#pragma warning restore CS1591
