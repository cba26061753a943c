// Stand-in for DevExpress's WinForms controls: appearance, look-and-feel and skin types, on System.Windows.Forms.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, False }
    public enum HorzAlignment { Default, Near, Center }
    public enum VertAlignment { Default, Center }
    public enum WordWrap { Default, Wrap }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    // Kept for the callers; a colour or font that is set (not Empty/null) is used, as setting it in
    // DevExpress also turns its Use flag on.
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseBorderColor { get; set; }
    }

    public class AppearanceObject
    {
        Color back, back2, fore, border;
        Font font;
        internal event Action Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public LinearGradientMode GradientMode { get; set; }
        public Color BackColor { get => back; set { back = value; Changed?.Invoke(); } }
        public Color BackColor2 { get => back2; set { back2 = value; Changed?.Invoke(); } }
        public Color ForeColor { get => fore; set { fore = value; Changed?.Invoke(); } }
        public Color BorderColor { get => border; set { border = value; Changed?.Invoke(); } }
        public Font Font { get => font; set { font = value; Changed?.Invoke(); } }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, String }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Skin, Flat }

    // Styling only: the stand-in draws plain Windows Forms controls whatever the style.
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public LookAndFeelStyle Style { get; set; }
        public void SetSkinStyle(string skinName) { }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static void EnableFormSkins() { }
        public static void EnableMdiFormSkins() { }
    }
}
