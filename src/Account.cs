using Zenvitor.CommUtilities.Native.Passport;
using log4net;
using System;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    public static class Account
    {
        public delegate void NewMessageEventHandler(int newMessageCount);

        static bool _useAccount = false;

        static bool _showMessage = false;
        
        public static void Initialize(Form parentForm)
        {
            _useAccount = App.IsProVerion && !RegisterMgr.IsLicenseRegistered && !RegisterMgr.OnlyLicenseCode;
            if (_useAccount)
            {
                log.Info("Using account.");
                InitPassport(parentForm);
            }
        }

        private static void InitPassport(Form parentForm)
        {
            Passport.Instance.OnPassportAccountWillExpire += delegate (Passport e, int f)
            {
                log.Info("Passport will expire.");
                PassportWillExpire(null, EventArgs.Empty);
            };

            Zenvitor.CommUtilities.Passport.Passport.OnPassportMessageAvaliable += delegate (object sender, int newMessageCount)
            {
                log.InfoFormat("OnPushedMessageAvaliable: {0}.", newMessageCount);
                _showMessage = true;
                NewMessage(newMessageCount);
                log.Info("OnPushedMessageAvaliable: Complated");
            };
        }

        public static event EventHandler PassportWillExpire = delegate { };

        public static event NewMessageEventHandler NewMessage = delegate { };

        public static bool UseAccount { get { return _useAccount; } }

        public static bool ShowAcountMessages { get { return _useAccount && _showMessage; } }

        public static bool IsActived { get { return _useAccount && Passport.Instance.IsActive; } }

        public static bool IsLogged { get { return _useAccount && Passport.Instance.IsLogin; } }

        public static bool IsExpired { get { return _useAccount && (!Passport.Instance.IsActive); } }

        public static string Email { get { return _useAccount ? Passport.Instance.Email : ""; } }

        public static void Display(int type = 0)
        {
            if (_useAccount)
            {
                Passport.Instance.ShowAccountWindow(false);
            }
        }

        public static void DisplayMessageCenter(Control caller)
        {
            if (_useAccount)
            {
                Zenvitor.CommUtilities.Passport.Passport.Instance.DisplayPassportMessage();
            }
        }

        static ILog log = LogManager.GetLogger(typeof(Account));
    }
}
