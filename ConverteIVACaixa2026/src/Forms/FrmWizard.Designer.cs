namespace ConverteIVACaixa2026.Forms
{
    partial class FrmWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.Text = "DRAROTRO ConvertIVA de Caixa 2026";
            this.ClientSize = new System.Drawing.Size(1300, 900);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
