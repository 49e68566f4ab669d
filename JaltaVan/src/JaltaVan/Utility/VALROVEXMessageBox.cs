/*
 * Shows a modal, localized replacement for the standard message box. Each static Show overload
 * builds a fresh instance, then calls setMessage to fill and size the label, optionally
 * addIconImage to pick a picture from the image list by key, and addButton to place buttons in the
 * bottom panel, before ShowDialog and Dispose. Only the four-argument overload records the chosen
 * result, in a static property shared by all calls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace JaltaVan.Utility
{
    public partial class VALROVEXMessageBox : Form
    {
        public VALROVEXMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Height grows in steps of 25 per full 30 characters: 75 characters gives 75/30 = 2, so
        /// the height is 50. Under 30 characters the designer height is kept. A null text throws on
        /// the Length access.
        /// </summary>
        private void setMessage(string messageText)
        {
            int checklong = Math.Abs(messageText.Length / 30);
            if (checklong != 0)
            {
                this.lblMessageText.Height = checklong * 25;
            }
            this.lblMessageText.Text = messageText;
            this.lblMessageText.Font = SystemFonts.MessageBoxFont; 
        }
        /// <summary>
        /// Buttons are placed right to left from the panel's right edge, 5 pixels from its top.
        /// With the designer panel width of 219, the rightmost button spans 149 to 214 and the next
        /// one starts at 219 - (65 + 5 + 80) = 69. Other MessageBoxButtons values match no case and
        /// add no buttons.
        /// </summary>
        private void addButton(MessageBoxButtons MessageButton)
        {
            switch (MessageButton)
            {
                case MessageBoxButtons.OK:
                    // This button is hidden and 3 wide. Only its width feeds the visible button's
                    // position: if its client width is 3, that button sits at 219 - (3 + 5 + 80) =
                    // 131.
                    Button buttonok = new Button();
                    buttonok.DialogResult = DialogResult.OK;
                    buttonok.FlatStyle = FlatStyle.Standard;
                    buttonok.FlatAppearance.BorderSize = 0;
                    buttonok.SetBounds(this.pnlShowMessage.ClientSize.Width - 70, 5, 65, 25);
                    buttonok.Size = new System.Drawing.Size(3, 23);
                    buttonok.Visible = false;
                    this.pnlShowMessage.Controls.Add(buttonok);
                   
                    Button buttonEx = new Button();
                    buttonEx.Text = MultiLangUtil.GetContent("MessageBoxButton_OK");
                    // The only visible button in the OK layout returns DialogResult.Cancel, so
                    // callers see Cancel when it is clicked.
                    buttonEx .DialogResult = DialogResult.Cancel;
                    buttonEx.FlatStyle = FlatStyle.Standard;
                    buttonEx.FlatAppearance.BorderSize = 0;
                    buttonEx.SetBounds(this.pnlShowMessage.ClientSize.Width - (buttonok.ClientSize.Width + 5 + 80), 5, 75, 25);
                    this.pnlShowMessage.Controls.Add(buttonEx);
                    break;
                case MessageBoxButtons.OKCancel:
                    Button buttonAsOK = new Button();
                    buttonAsOK.Text = MultiLangUtil.GetContent("MessageBoxButton_OK");
                    buttonAsOK.DialogResult = DialogResult.OK;
                    buttonAsOK.FlatStyle = FlatStyle.Standard;
                    buttonAsOK.FlatAppearance.BorderSize = 0;
                    buttonAsOK.SetBounds(this.pnlShowMessage.ClientSize.Width - 70, 5, 65, 25);
                    this.pnlShowMessage.Controls.Add(buttonAsOK);

                 
                    Button buttonCancel = new Button();
                    buttonCancel.Text = MultiLangUtil.GetContent("MessageBoxButton_Cancel");
                    buttonCancel.DialogResult = DialogResult.Cancel;
                    buttonCancel.FlatStyle = FlatStyle.Standard;
                    buttonCancel.FlatAppearance.BorderSize = 0;
                    buttonCancel.SetBounds(this.pnlShowMessage.ClientSize.Width - (buttonAsOK.ClientSize.Width + 5 + 80), 5, 75, 25);
                    this.pnlShowMessage.Controls.Add(buttonCancel);
                    break;
                case MessageBoxButtons.YesNo:
                    Button buttonNo = new Button();
                    buttonNo.Text = MultiLangUtil.GetContent("MessageBoxButton_No");
                    buttonNo.DialogResult = DialogResult.No;
                    buttonNo.FlatStyle = FlatStyle.Standard;
                    buttonNo.FlatAppearance.BorderSize = 0;
                    buttonNo.SetBounds(this.pnlShowMessage.ClientSize.Width - 70, 5, 65, 25);
                    this.pnlShowMessage.Controls.Add(buttonNo);

                    
                    Button buttonYes = new Button();
                    buttonYes.Text = MultiLangUtil.GetContent("MessageBoxButton_Yes");
                    buttonYes.DialogResult = DialogResult.Yes;
                    buttonYes.FlatStyle = FlatStyle.Standard;
                    buttonYes.FlatAppearance.BorderSize = 0;
                    buttonYes.SetBounds(this.pnlShowMessage.ClientSize.Width - (buttonNo.ClientSize.Width + 5 + 80), 5, 75, 25);
                    this.pnlShowMessage.Controls.Add(buttonYes);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    Button buttonCancelZ = new Button();
                    buttonCancelZ.Text = MultiLangUtil.GetContent("MessageBoxButton_Cancel");
                    buttonCancelZ.DialogResult = DialogResult.Cancel;
                    buttonCancelZ.FlatStyle = FlatStyle.Standard;
                    buttonCancelZ.FlatAppearance.BorderSize = 0;
                    buttonCancelZ.SetBounds(this.pnlShowMessage.ClientSize.Width - 70, 5, 65, 25);
                    this.pnlShowMessage.Controls.Add(buttonCancelZ);

                  
                    Button buttonNoZ = new Button();
                    buttonNoZ.Text = MultiLangUtil.GetContent("MessageBoxButton_No");
                    buttonNoZ.DialogResult = DialogResult.No;
                    buttonNoZ.FlatStyle = FlatStyle.Standard;
                    buttonNoZ.FlatAppearance.BorderSize = 0;
                    // Offset by the Cancel button's width because No sits directly left of Cancel.
                    buttonNoZ.SetBounds(this.pnlShowMessage.ClientSize.Width - (buttonCancelZ.ClientSize.Width + 5 + 80), 5, 75, 25);
                    this.pnlShowMessage.Controls.Add(buttonNoZ);

                    
                    Button buttonYesZ = new Button();
                    buttonYesZ.Text = MultiLangUtil.GetContent("MessageBoxButton_Yes");
                    buttonYesZ.DialogResult = DialogResult.Yes;
                    buttonYesZ.FlatStyle = FlatStyle.Standard;
                    buttonYesZ.FlatAppearance.BorderSize = 0;
                    // Offset by both earlier buttons' widths plus two 5-pixel gaps, so Yes goes to
                    // the left of No.
                    buttonYesZ.SetBounds(this.pnlShowMessage.ClientSize.Width - (buttonCancelZ.ClientSize.Width + buttonNoZ.ClientSize.Width + 5 + 5 + 80), 5, 75, 25);
                    this.pnlShowMessage.Controls.Add(buttonYesZ);
                    break;
            }

        }
     
        
        /// <summary>
        /// The keys must match the names given to the image list entries in InitializeComponent.
        /// Icons with no matching case, such as None, leave the picture unchanged.
        /// </summary>
        private void addIconImage(MessageBoxIcon MessageIcon)
        {
            switch (MessageIcon)
            {
                case MessageBoxIcon.Error:
                    this.pictureBox1.Image = this.imageList1.Images["Error"];
                    break;
                case MessageBoxIcon.Information:
                    this.pictureBox1.Image = this.imageList1.Images["Information"];
                    break;
                case MessageBoxIcon.Question:
                    this.pictureBox1.Image = this.imageList1.Images["Question"];
                    break;
                case MessageBoxIcon.Warning:
                    this.pictureBox1.Image = this.imageList1.Images["Warning"];
                    break;
            }

        }

        /// <summary>
        /// No title or icon is set, and the result is not stored in MessageBoxDialogResult.
        /// </summary>
        internal static void Show(string messageText)
        {
            VALROVEXMessageBox cMessageBox = new VALROVEXMessageBox();
            cMessageBox.setMessage(messageText);
            cMessageBox.addButton(MessageBoxButtons.OK);
            cMessageBox.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // explicitly.
            cMessageBox.Dispose();
        }

        /// <summary>
        /// Set only by the four-argument Show. After any other overload it still holds the result
        /// of the last four-argument call.
        /// </summary>
        public static DialogResult MessageBoxDialogResult { get; set; }

        internal static void Show(string messageText, string messageTitle)
        {
            VALROVEXMessageBox cMessageBox = new VALROVEXMessageBox ();
            cMessageBox.Text = messageTitle;
            cMessageBox.setMessage(messageText);
            cMessageBox.addIconImage(MessageBoxIcon.Information);
            cMessageBox.addButton(MessageBoxButtons.OK);
            cMessageBox.ShowDialog();
            cMessageBox.Dispose();
        }

        internal static void Show(string messageText,string messageTitle, MessageBoxIcon messageIcon , MessageBoxButtons messageButton)
        {
             VALROVEXMessageBox cMessageBox = new VALROVEXMessageBox();
             // The form is widened before setMessage runs by one pixel per character plus 15, so a
             // 40-character text adds 55.
             if (messageText.Length > 30)
             {
                 cMessageBox.Width = cMessageBox.Size.Width + messageText.Length + 15;
            }
            cMessageBox.setMessage(messageText);
            cMessageBox.Text = messageTitle;
            cMessageBox.addIconImage(messageIcon);
            
           

            cMessageBox.addButton(messageButton);
             
            // The result is stored before Dispose, so callers read it from the static property
            // after Show returns.
            MessageBoxDialogResult= cMessageBox.ShowDialog();
            cMessageBox.Dispose();

        }


    }
}
