// Stand-in for DevExpress's WinForms controls: forms, message box, panels, labels, buttons and editors, on System.Windows.Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Only Default and Horizontal exist here; DevExpress also defines None and Vertical.
    /// </summary>
    public enum LabelAutoSizeMode { Default, Horizontal }
    public enum ImageLocation { Default, TopRight }
    public enum ImageAlignToText { None, LeftCenter }

    public class XtraForm : Form
    {
        /// <summary>
        /// The background is fixed white here, whereas a DevExpress XtraForm takes its colours from
        /// the active skin.
        /// </summary>
        public XtraForm() { BackColor = Color.White; }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Shows the standard Windows message box, not the skinned dialog that DevExpress draws.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(text, caption, buttons, icon);
    }

    public class PanelControl : Panel
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        BorderStyles border;

        public PanelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Appearance.Changed += () => { if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor; Invalidate(); };
        }

        // A panel docked before it joins its parent already has the width of the wizard's page, so
        // the children anchored to its right edge while it is built keep their margin.
        protected override Size DefaultSize => new Size(1080, 100);

        public new BorderStyles BorderStyle
        {
            get => border;
            set { border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color c1 = Appearance.BackColor, c2 = Appearance.BackColor2;
            if (c1.IsEmpty || c2.IsEmpty || Width <= 0 || Height <= 0) { base.OnPaintBackground(e); return; }
            using (var b = new LinearGradientBrush(ClientRectangle, c1, c2, Appearance.GradientMode))
                e.Graphics.FillRectangle(b, ClientRectangle);
        }
    }

    public class LabelControl : Label
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        LabelAutoSizeMode autoSizeMode;
        int maxWidth = int.MaxValue;

        public LabelControl()
        {
            Appearance.Changed += () =>
            {
                if (Appearance.Font != null) Font = Appearance.Font;
                if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
                if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            };
        }

        // Horizontal: the label's size follows its text and font. Fonts here are wider than the
        // Windows ones, so a text wider than the width the caller gives wraps at that width.
        public LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set { autoSizeMode = value; Fit(); }
        }

        public new Size Size
        {
            get => base.Size;
            set { maxWidth = value.Width; base.Size = value; Fit(); }
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Fit(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Fit(); }

        void Fit()
        {
            if (autoSizeMode != LabelAutoSizeMode.Horizontal) return;
            var s = TextRenderer.MeasureText(Text, Font, new Size(maxWidth, int.MaxValue), TextFormatFlags.WordBreak);
            base.Size = new Size(Math.Min(s.Width + 2, maxWidth), s.Height + 2);
        }
    }

    public class SimpleButtonImageOptions
    {
        Image image;
        internal event Action Changed;
        public Image Image { get => image; set { image = value; Changed?.Invoke(); } }
        /// <summary>
        /// Location and ImageToTextAlignment are stored but never applied: the image is always
        /// drawn before the text on the left, unlike DevExpress, which places it as these
        /// properties say.
        /// </summary>
        public ImageLocation Location { get; set; }
        public ImageAlignToText ImageToTextAlignment { get; set; }
    }

    public class SimpleButton : Button
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
        /// <summary>
        /// LookAndFeel is never read here, so skin or style settings on it change nothing, unlike
        /// DevExpress.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public SimpleButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Color.FromArgb(190, 190, 190);
            TextImageRelation = TextImageRelation.ImageBeforeText;
            ImageAlign = ContentAlignment.MiddleLeft;
            Appearance.Changed += Apply;
            AppearanceDisabled.Changed += Apply;
            ImageOptions.Changed += Apply;
            Apply();
        }

        protected override void OnEnabledChanged(EventArgs e) { Apply(); base.OnEnabledChanged(e); }

        void Apply()
        {
            Color Pick(Color disabled, Color normal, Color dflt)
                => !Enabled && !disabled.IsEmpty ? disabled : !normal.IsEmpty ? normal : dflt;
            BackColor = Pick(AppearanceDisabled.BackColor, Appearance.BackColor, Color.FromArgb(248, 248, 248));
            ForeColor = Pick(AppearanceDisabled.ForeColor, Appearance.ForeColor, Color.Black);
            if (Appearance.Font != null) Font = Appearance.Font;
            // Only Near aligns left; Far is centred here, while DevExpress aligns it to the right.
            TextAlign = Appearance.TextOptions.HAlignment == HorzAlignment.Near ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
            Image = ImageOptions.Image;
        }
    }

    // A text box inside a frame, so that the frame can take Appearance.BorderColor.
    public class TextEdit : Control
    {
        readonly TextBox box = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.None };
        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();

        public TextEdit()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            Controls.Add(box);
            Size = new Size(100, 22);
            box.KeyPress += (s, e) => OnKeyPress(e);
            box.TextChanged += (s, e) => OnTextChanged(e);
            Properties.Changed += Apply;
            Apply();
        }

        public override string Text { get => box.Text; set => box.Text = value; }

        /// <summary>
        /// Properties.BorderStyle is ignored here and OnPaint draws the frame whatever its value,
        /// unlike DevExpress, where NoBorder hides it.
        /// </summary>
        void Apply()
        {
            var a = Properties.Appearance;
            box.ReadOnly = Properties.ReadOnly;
            // A MaxLength of 0 becomes the TextBox default of 32767 characters, whereas in
            // DevExpress 0 means no limit.
            box.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            box.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
            if (a.Font != null) box.Font = a.Font;
            box.BackColor = BackColor = !a.BackColor.IsEmpty ? a.BackColor : Color.White;
            box.ForeColor = !a.ForeColor.IsEmpty ? a.ForeColor : Color.Black;
            PerformLayout();
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); box.Focus(); }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            box.SetBounds(4, Math.Max(2, (Height - box.Height) / 2), Math.Max(1, Width - 8), box.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var a = Properties.Appearance;
            bool custom = !a.BorderColor.IsEmpty;
            using (var p = new Pen(custom ? a.BorderColor : Color.FromArgb(180, 180, 180), custom ? 2 : 1))
                e.Graphics.DrawRectangle(p, custom ? new Rectangle(1, 1, Width - 2, Height - 2) : new Rectangle(0, 0, Width - 1, Height - 1));
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        object editValue;
        public RepositoryItemComboBox Properties { get; }

        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(Items);
            Properties.Changed += () =>
            {
                DropDownStyle = Properties.TextEditStyle == TextEditStyles.HideTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                if (Properties.Appearance.Font != null) Font = Properties.Appearance.Font;
            };
        }

        // The value set here, or the selected item once the selection changes.
        public object EditValue
        {
            get => editValue;
            set
            {
                editValue = value;
                for (int i = 0; i < Items.Count; i++)
                    if (Equals(Items[i], value) || Items[i] is ImageComboBoxItem it && Equals(it.Value, value))
                    {
                        if (SelectedIndex != i) SelectedIndex = i;
                        editValue = value;
                        return;
                    }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            editValue = SelectedItem;
            base.OnSelectedIndexChanged(e);
        }
    }

    public class RadioGroup : Panel
    {
        readonly List<RadioButton> buttons = new List<RadioButton>();
        int selected = -1;
        public RepositoryItemRadioGroup Properties { get; } = new RepositoryItemRadioGroup();
        public event EventHandler EditValueChanged;

        public RadioGroup()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Properties.Changed += Build;
        }

        public int SelectedIndex
        {
            get => selected;
            set
            {
                if (value == selected || value >= buttons.Count) return;
                selected = value;
                // Setting -1 leaves the last checked button checked, unlike DevExpress, where no
                // item then shows as selected.
                if (value >= 0) buttons[value].Checked = true;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object EditValue
        {
            get => selected >= 0 ? Properties.Items[selected].Value : null;
            set => SelectedIndex = Properties.Items.FindIndex(i => Equals(i.Value, value));
        }

        // Items are laid out in Properties.Columns columns, spread evenly over the control.
        void Build()
        {
            var a = Properties.Appearance;
            if (!a.BackColor.IsEmpty) BackColor = a.BackColor;
            if (a.Font != null) Font = a.Font;
            if (buttons.Count == Properties.Items.Count) { LayoutButtons(); return; }
            foreach (var b in buttons) b.Dispose();
            buttons.Clear();
            foreach (var item in Properties.Items)
            {
                var rb = new RadioButton { Text = item.Description, AutoSize = false, BackColor = Color.Transparent };
                int idx = buttons.Count;
                rb.CheckedChanged += (s, e) => { if (rb.Checked) SelectedIndex = idx; };
                buttons.Add(rb);
                Controls.Add(rb);
            }
            if (selected >= 0 && selected < buttons.Count) buttons[selected].Checked = true;
            LayoutButtons();
        }

        void LayoutButtons()
        {
            int n = buttons.Count, cols = Properties.Columns > 0 ? Math.Min(Properties.Columns, Math.Max(n, 1)) : Math.Max(n, 1);
            int rows = Math.Max(1, (n + cols - 1) / cols), w = ClientSize.Width / cols, h = ClientSize.Height / rows;
            for (int i = 0; i < n; i++)
                buttons[i].SetBounds(4 + i % cols * w, i / cols * h, w - 4, h);
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); LayoutButtons(); }
    }

    public class HyperLinkEdit : LinkLabel
    {
        public RepositoryItemHyperLinkEdit Properties { get; } = new RepositoryItemHyperLinkEdit();
        public object EditValue { get; set; }
        public event OpenLinkEventHandler OpenLink;

        public HyperLinkEdit()
        {
            Properties.Changed += () => { if (!Properties.Appearance.ForeColor.IsEmpty) LinkColor = Properties.Appearance.ForeColor; };
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            var args = new OpenLinkEventArgs(EditValue);
            OpenLink?.Invoke(this, args);
            if (!args.Handled && args.EditValue != null)
                System.Diagnostics.Process.Start(args.EditValue.ToString());
        }
    }

    public class ProgressBarControl : ProgressBar
    {
        public RepositoryItemProgressBar Properties { get; }
        public ProgressBarControl() { Properties = new RepositoryItemProgressBar(this); }

        public object EditValue
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(value)));
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }
    public enum TextEditStyles { Standard, HideTextEditor }

    public class ImageComboBoxItem
    {
        public string Description { get; set; }
        public object Value { get; set; }
        public override string ToString() => Description;
    }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
    }

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    // The items of a ComboBoxEdit: its combo box's own item list.
    public class ComboBoxItemCollection
    {
        readonly ComboBox.ObjectCollection items;
        internal ComboBoxItemCollection(ComboBox.ObjectCollection items) { this.items = items; }
        public int Count => items.Count;
        public object this[int index] => items[index];
        public int Add(object item) => items.Add(item);
        public void AddRange(ICollection collection) { foreach (var o in collection) items.Add(o); }
        public void Clear() => items.Clear();
    }

    public class RadioGroupItemCollection : List<RadioGroupItem>
    {
        internal event Action Changed;
        public new void AddRange(IEnumerable<RadioGroupItem> items) { base.AddRange(items); Changed?.Invoke(); }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        BorderStyles border;
        internal event Action Changed;
        public RepositoryItem() { Appearance.Changed += OnChanged; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get => border; set { border = value; OnChanged(); } }
        internal void OnChanged() => Changed?.Invoke();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        bool readOnly, password;
        int maxLength;
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnChanged(); } }
        public int MaxLength { get => maxLength; set { maxLength = value; OnChanged(); } }
        public bool UseSystemPasswordChar { get => password; set { password = value; OnChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        TextEditStyles style;
        internal RepositoryItemComboBox(ComboBox.ObjectCollection items) { Items = new ComboBoxItemCollection(items); }
        public ComboBoxItemCollection Items { get; }
        public TextEditStyles TextEditStyle { get => style; set { style = value; OnChanged(); } }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        int columns;
        public RepositoryItemRadioGroup() { Items.Changed += OnChanged; }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get => columns; set { columns = value; OnChanged(); } }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItem { }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        readonly ProgressBar bar;
        internal RepositoryItemProgressBar(ProgressBar bar) { this.bar = bar; }
        public int Maximum { get => bar.Maximum; set => bar.Maximum = value; }
    }

    // A grid column with this editor shows check boxes that a click ticks or clears.
    public class RepositoryItemCheckEdit : RepositoryItem { }
}
