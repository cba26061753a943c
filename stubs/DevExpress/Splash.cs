// Stand-in for DevExpress's WinForms controls: the wait form and the splash screen manager that shows it, on System.Windows.Forms.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : XtraForm
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
        }

        public virtual void SetCaption(string caption) { }
        public virtual void SetDescription(string description) { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    // Shows the wait form as a modeless form owned by the caller's form, on the UI thread. The
    // callers keep the UI thread busy while it shows, so every change is painted at once.
    public class SplashScreenManager
    {
        readonly Form form;
        SplashScreenManager(Form form) { this.form = form; }

        public static SplashScreenManager Default { get; private set; }
        public bool IsSplashFormVisible => !form.IsDisposed && form.Visible;

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (Default != null && Default.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("The splash form has already been opened.");
                return;
            }
            var f = (Form)Activator.CreateInstance(splashFormType);
            if (parentForm != null && parentForm.Visible)
            {
                var r = parentForm.Bounds;
                f.Location = new Point(r.X + (r.Width - f.Width) / 2, r.Y + (r.Height - f.Height) / 2);
                f.Show(parentForm);
            }
            else
            {
                f.StartPosition = FormStartPosition.CenterScreen;
                f.Show();
            }
            Default = new SplashScreenManager(f);
            // Mono paints a window only once the X server has mapped it: the pending events are
            // handled for a moment, as the callers go on with work on this thread at once.
            for (var until = DateTime.Now.AddMilliseconds(150); DateTime.Now < until; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
            Default.Repaint();
        }

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            if (Default == null)
            {
                if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("The splash form has already been closed.");
                return;
            }
            var f = Default.form;
            Default = null;
            f.Close();
            f.Dispose();
        }

        public void SetWaitFormCaption(string caption) { (form as WaitForm)?.SetCaption(caption); Repaint(); }
        public void SetWaitFormDescription(string description) { (form as WaitForm)?.SetDescription(description); Repaint(); }

        // Paints now (the caller keeps this thread busy); reading the mouse position is a round
        // trip to the X server, which sends out the drawing that Xlib still holds.
        void Repaint()
        {
            form.Invalidate(true);
            Update(form);
            _ = Control.MousePosition;
        }

        static void Update(Control c)
        {
            c.Update();
            foreach (Control child in c.Controls) Update(child);
        }
    }
}
