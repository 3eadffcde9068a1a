using System.Drawing;
using System.Windows.Forms;
using CASApplication;

namespace CASCommon
{
    /// <summary>
    /// Asks how the sheet's rows go into the current data: added to it (OK) or overwriting it
    /// (No). The argument makes overwrite the default button; there is no other way out.
    /// </summary>
    public class frmSelUpload : Form
    {
        public frmSelUpload(bool blOverWrite)
        {
            Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "TITLE_SEL_UPLOAD", "Upload");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ClientSize = new Size(320, 90);
            Label lblMessage = new Label();
            lblMessage.SetBounds(12, 12, 296, 36);
            lblMessage.Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "MSG_SEL_UPLOAD", "Add the rows to the current data, or overwrite it?");
            Button btnAdd = new Button { Name = "btnAdd", DialogResult = DialogResult.OK };
            btnAdd.Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "BTN_ADD", "Add");
            btnAdd.SetBounds(152, 56, 75, 25);
            Button btnOverWrite = new Button { Name = "btnOverWrite", DialogResult = DialogResult.No };
            btnOverWrite.Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "BTN_OVERWRITE", "Overwrite");
            btnOverWrite.SetBounds(233, 56, 75, 25);
            Controls.AddRange(new Control[] { lblMessage, btnAdd, btnOverWrite });
            AcceptButton = blOverWrite ? btnOverWrite : btnAdd;
            ActiveControl = (Button)AcceptButton;
        }
    }
}
