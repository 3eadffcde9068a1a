/*
 * Modal progress window for a long job. The caller attaches the job to OnRecvCommand and shows the
 * window, and the job reports through the Set methods. OK stays disabled and there is no close
 * box, so the window can be closed only after SetResult enables OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CASApplication;

namespace CASUC
{
    /// <summary>
    /// Shows the progress of a job. The job runs in OnRecvCommand, raised when the window is
    /// first shown; the user closes the window once SetResult has told the outcome.
    /// </summary>
    public class frmStatusWindow : Form
    {
        public delegate void delOnRecvCommand();
        public event delOnRecvCommand OnRecvCommand;

        Label lblMessage = new Label();
        ProgressBar pbProgress = new ProgressBar();
        Button btnOK = new Button();

        public frmStatusWindow()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 120);
            lblMessage.SetBounds(12, 12, 336, 36);
            pbProgress.SetBounds(12, 52, 336, 20);
            btnOK.SetBounds(273, 84, 75, 25);
            btnOK.Name = "btnOK";
            btnOK.Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "BTN_OK", "OK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Enabled = false;
            Controls.AddRange(new Control[] { lblMessage, pbProgress, btnOK });
        }

        public void SetTitle(string strTitle) { Text = strTitle; }

        public void SetMessage(string strMessage) { lblMessage.Text = strMessage; }

        public void SetMinMax(int nMin, int nMax)
        {
            pbProgress.Minimum = nMin;
            pbProgress.Maximum = nMax;
        }

        /// <summary>
        /// ProgressBar throws when the value lies outside the range given to SetMinMax, so set the
        /// range first.
        /// </summary>
        public void SetValue(int nValue) { pbProgress.Value = nValue; }

        public void SetResult(bool blSuccess, string strMessage)
        {
            // Red text marks a failure; AcceptButton lets Enter close the window with OK.
            lblMessage.ForeColor = blSuccess ? SystemColors.ControlText : Color.Red;
            lblMessage.Text = strMessage;
            btnOK.Enabled = true;
            AcceptButton = btnOK;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Raised from OnShown, which WinForms fires only on the first showing, so the job runs
            // once, on the UI thread, before this returns.
            if (OnRecvCommand != null)
                OnRecvCommand();
        }
    }
}
