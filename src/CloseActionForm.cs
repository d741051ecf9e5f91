/*
 * Asks whether the program should exit.
 */
using System.Windows.Forms;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    public class CloseActionForm : MessageBoxForm
    {
        private CloseActionForm()
            : base(Lang.Get("WantToExit").Replace("[#app#]", App.Name), App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
        {
        }

        /// <summary>
        /// Returns true when the user confirms the exit.
        /// </summary>
        public static bool WarnForExit(Form owner)
        {
            using (CloseActionForm form = new CloseActionForm())
            {
                return ShowOver(form, owner) == DialogResult.Yes;
            }
        }
    }
}
