// Stand-in for the maker's Zenvitor.CommUtilities library (its sign-in, message and billing services):
// always signed out, inactive and unpaid; its windows only say that the service is not available here.
using System;
using System.Windows.Forms;

namespace Zenvitor.CommUtilities.Passport
{
    public delegate void PassportMessageAvaliableHandler(object sender, int newMessageCount);

    public class Passport
    {
        private static IntPtr ownerHandle;

        public static Passport Instance { get; } = new Passport();

        private Passport()
        {
        }

        // Signed out: no message ever arrives, so handlers are not kept.
        public static event PassportMessageAvaliableHandler OnPassportMessageAvaliable { add { } remove { } }

        public static void UIInit(IntPtr mainWindowHandle)
        {
            ownerHandle = mainWindowHandle;
        }

        public void DisplayPassportMessage()
        {
            ShowUnavailable("message");
        }

        internal static void ShowUnavailable(string service)
        {
            MessageBox.Show(Control.FromHandle(ownerHandle), "The " + service + " service is not available here.", "Zenvitor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace Zenvitor.CommUtilities.Native.Passport
{
    public delegate void PassportAccountWillExpireHandler(Passport sender, int days);

    public class Passport
    {
        public static Passport Instance { get; } = new Passport();

        private Passport()
        {
        }

        // Never signed in, so no account can expire; handlers are not kept.
        public event PassportAccountWillExpireHandler OnPassportAccountWillExpire { add { } remove { } }

        public bool IsActive { get { return false; } }

        public bool IsLogin { get { return false; } }

        public string Email { get { return ""; } }

        public void ShowAccountWindow(bool flag)
        {
            global::Zenvitor.CommUtilities.Passport.Passport.ShowUnavailable("account");
        }

        public void ShowInternalPurchaseWindow()
        {
            global::Zenvitor.CommUtilities.Passport.Passport.ShowUnavailable("purchase");
        }
    }
}
