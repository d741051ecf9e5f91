/*
 * About dialog: program name, version, copyright and to whom the copy is registered.
 */
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    public class AboutForm : PopupFrameForm
    {
        /// <summary>
        /// The constructor is private, so callers get the dialog only through ShowForm, which
        /// builds and disposes a new copy each time.
        /// </summary>
        private AboutForm()
        {
            Font = Fonts.Font12;
            Text = Lang.Get("About");
            ClientSize = new Size(420, 236);

            // Label tops go down 52, 88, 116 and 144 on the 236-px client; the name row is 32 px
            // tall because it has its own font, and the rest are 24 px.
            AddLabel("lblAppName", App.Name, 52, Fonts.Font16Bold);
            AddLabel("lblVersion", Lang.Get("Version") + " " + App.Version, 88, null);
            AddLabel("lblCopyright", App.Copyright, 116, null);
            // A registered copy shows the localized "RegisteredTo" text followed by the address
            // RegisterMgr gives for display; otherwise it shows only the "NotRegistered" text.
            AddLabel("lblRegInfo", RegisterMgr.IsRegistered
                ? Lang.Get("RegisteredTo") + " " + RegisterMgr.GetRegisteredEmailShowOnUI()
                : Lang.Get("NotRegistered"), 144, null);

            Panel pnlBottom = new Panel();
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 48;
            pnlBottom.BackColor = Color.FromArgb(245, 245, 245);
            Controls.Add(pnlBottom);

            ImageButtonEx btnOK = new ImageButtonEx();
            btnOK.Name = "btnOK";
            btnOK.Text = Lang.Get("OK");
            btnOK.DialogResult = DialogResult.OK;
            // The button is right-aligned with a 16-px margin: 420 - 16 - 84 = 320 for its left
            // edge, and it sits 10 px down in the 48-px bottom panel.
            btnOK.Bounds = new Rectangle(ClientSize.Width - 16 - 84, 10, 84, 28);
            pnlBottom.Controls.Add(btnOK);

            // Both Enter and Esc press OK, so either key closes the dialog with DialogResult.OK.
            AcceptButton = CancelButton = btnOK;
        }

        public static void ShowForm(IWin32Window owner)
        {
            // The using block disposes the dialog once ShowOver returns.
            using (AboutForm form = new AboutForm())
            {
                ShowOver(form, owner);
            }
        }

        private void AddLabel(string name, string text, int top, Font font)
        {
            Label label = new Label();
            label.Name = name;
            label.Text = text;
            // Labels leave 24 px on each side, which is 372 px wide on a 420-px client, and are 32
            // px tall only when a font is given.
            label.Bounds = new Rectangle(24, top, ClientSize.Width - 48, font == null ? 24 : 32);
            label.TextAlign = ContentAlignment.MiddleLeft;
            if (font != null)
            {
                label.Font = font;
            }
            Controls.Add(label);
        }
    }
}
