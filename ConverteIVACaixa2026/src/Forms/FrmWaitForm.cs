/*
 * A wait form that shows the caption and description it is given on two labels of its own, placed
 * at fixed positions in a 352 by 88 client area. SetCaption and SetDescription pass the text to
 * the base WaitForm first and then copy it onto the matching label.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConverteIVACaixa2026.Forms
{
    /// <summary>Wait form shown through SplashScreenManager: a caption and a description line.</summary>
    public partial class FrmWaitForm : DevExpress.XtraWaitForm.WaitForm
    {
        private readonly Label lblCaption = new Label { Location = new Point(16, 14), Size = new Size(320, 22), Font = new Font("Segoe UI", 11f, FontStyle.Bold) };
        private readonly Label lblDescription = new Label { Location = new Point(16, 40), Size = new Size(320, 36), Font = new Font("Segoe UI", 9f) };

        public FrmWaitForm()
        {
            ClientSize = new Size(352, 88);
            Controls.Add(lblCaption);
            Controls.Add(lblDescription);
        }

        public override void SetCaption(string caption)
        {
            base.SetCaption(caption);
            lblCaption.Text = caption;
        }

        public override void SetDescription(string description)
        {
            base.SetDescription(description);
            lblDescription.Text = description;
        }
    }
}
