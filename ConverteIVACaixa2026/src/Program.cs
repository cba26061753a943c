/*
 * Starts the desktop app: culture setup runs before any form exists, then visual styles and
 * DevExpress form skins are set, and the wizard form runs the message loop until it closes.
 */
using ConverteIVACaixa2026.Forms;
using ConverteIVACaixa2026.Helpers;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using System;
using System.Windows.Forms;

namespace ConverteIVACaixa2026
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            CultureHelper.ApplyDefault();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SkinManager.EnableFormSkins();
            SkinManager.EnableMdiFormSkins();
            UserLookAndFeel.Default.SetSkinStyle("Office 2019 Colorful");

            Application.Run(new FrmWizard());
        }
    }
}
