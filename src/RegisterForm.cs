/*
 * Registration dialog: takes the e-mail address and licence code and hands them to
 * RegisterMgr.Register, which asks the licence check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Builds a registration dialog in code: a status line, e-mail and code boxes, and a bottom
    /// panel with Register and Cancel buttons. The status line shows either the registered address
    /// or the trial days left from RegisterMgr. Register trims both fields and warns through
    /// MessageBoxForm when either is empty; otherwise it passes them to RegisterMgr.Register and
    /// reports the outcome in a message box. Only success sets DialogResult and so closes the
    /// dialog; after a failure the dialog stays open for another try. ShowForm shows it through
    /// ShowOver and disposes it.
    /// </summary>
    public class RegisterForm : PopupFrameForm
    {
        private TextBox txtEmail;
        private TextBox txtCode;

        public RegisterForm()
        {
            Font = Fonts.Font12;
            Text = Lang.Get("Register");
            ClientSize = new Size(440, 240);

            // The "[#days#]" placeholder in the text is replaced by the number, so 7 days left
            // puts "7" in its place.
            string state = RegisterMgr.IsRegistered
                ? Lang.Get("RegisteredTo") + " " + RegisterMgr.GetRegisteredEmailShowOnUI()
                : Lang.Get("TrialDaysLeft").Replace("[#days#]", RegisterMgr.TrialDaysLeft.ToString());
            AddLabel("lblTrialDays", state, new Rectangle(24, 52, 392, 24));

            AddLabel("lblEmail", Lang.Get("Email"), new Rectangle(24, 96, 120, 24));
            txtEmail = new TextBox();
            txtEmail.Name = "txtEmail";
            txtEmail.Bounds = new Rectangle(150, 96, 266, 24);
            Controls.Add(txtEmail);

            AddLabel("lblCode", Lang.Get("LicenceCode"), new Rectangle(24, 136, 120, 24));
            txtCode = new TextBox();
            txtCode.Name = "txtCode";
            txtCode.Bounds = new Rectangle(150, 136, 266, 24);
            Controls.Add(txtCode);

            Panel pnlBottom = new Panel();
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 48;
            pnlBottom.BackColor = Color.FromArgb(245, 245, 245);
            Controls.Add(pnlBottom);

            ImageButtonEx btnCancel = new ImageButtonEx();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = Lang.Get("Cancel");
            btnCancel.BackColorTheme = ImageButtonEx.EnumBackColorTheme.LightGray;
            btnCancel.ForeColorTheme = ImageButtonEx.EnumForeColorTheme.Dark;
            btnCancel.DialogResult = DialogResult.Cancel;
            // Cancel has a fixed 84-px width, 16 px from the right edge: x = 440 - 16 - 84 = 340.
            btnCancel.Bounds = new Rectangle(ClientSize.Width - 16 - 84, 10, 84, 28);
            pnlBottom.Controls.Add(btnCancel);

            ImageButtonEx btnRegister = new ImageButtonEx();
            btnRegister.Name = "btnRegister";
            btnRegister.Text = Lang.Get("Register");
            btnRegister.MinimumSize = new Size(84, 0);
            btnRegister.Height = 28;
            // The next line reads the button's width, so UpdateWidth runs before placing it 12 px
            // to the left of Cancel.
            btnRegister.UpdateWidth();
            btnRegister.Location = new Point(btnCancel.Left - 12 - btnRegister.Width, 10);
            // Register has no DialogResult, so a click alone does not close the form; the handler
            // decides when it closes.
            btnRegister.Click += btnRegister_Click;
            pnlBottom.Controls.Add(btnRegister);

            // Enter runs the Register handler and Escape presses Cancel.
            AcceptButton = btnRegister;
            CancelButton = btnCancel;
        }

        public static void ShowForm(IWin32Window owner)
        {
            using (RegisterForm form = new RegisterForm())
            {
                ShowOver(form, owner);
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            string email = txtEmail.Text.Trim();
            string code = txtCode.Text.Trim();
            // Trim runs first, so a field holding only spaces also counts as empty.
            if (email.Length == 0 || code.Length == 0)
            {
                MessageBoxForm.Show(this, Lang.Get("EnterEmailAndCode"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (RegisterMgr.Register(email, code))
            {
                MessageBoxForm.Show(this, Lang.Get("RegisterSuccess"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // On a modal form, setting DialogResult closes it once this handler returns.
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBoxForm.Show(this, Lang.Get("RegisterFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void AddLabel(string name, string text, Rectangle bounds)
        {
            Label label = new Label();
            label.Name = name;
            label.Text = text;
            label.Bounds = bounds;
            // Each label sits in a box 24 px high, the same as the text boxes, and is centred
            // vertically so its text lines up with theirs.
            label.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(label);
        }
    }
}
