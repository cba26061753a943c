/*
 * Runs a five-page wizard that signs in to an ERP engine, lets the user tick companies for a year,
 * loads current and proposed account and IVA plans for those companies, previews the rows marked
 * Criar, then validates and executes the conversion. Pages open step by step: login enables
 * Empresas, a ticked company enables Contabilidade, and any proposed row with Criar set enables
 * the last two pages. AppSession carries the year, location, prefixes and selected companies
 * between pages. _contasNovas and _ivasNovas are filled by CarregarDadosTodasEmpresas and read by
 * preview, validation and execution. Any change to them calls InvalidateValidationResult, so
 * Executar is enabled only after a Validar with no errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ConverteIVACaixa2026.Properties;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTab;
using DRAROTRO.Connectors.Base.Interfaces;
using ConverteIVACaixa2026.Data;
using ConverteIVACaixa2026.Helpers;
using ConverteIVACaixa2026.Models;
using ConverteIVACaixa2026.Services;

namespace ConverteIVACaixa2026.Forms
{
    public partial class FrmWizard : XtraForm
    {
        // ── Dados ────────────────────────────────────────────────────────────
        private BindingList<Empresa> _empresas = new BindingList<Empresa>();
        private BindingList<PlanoContasItem> _contas = new BindingList<PlanoContasItem>();
        private BindingList<PlanoIvaItem> _ivas = new BindingList<PlanoIvaItem>();
        /// <summary>
        /// Messages shown in gcMensagens. Validar fills this list, execution replaces it with the
        /// run's own messages, InvalidateValidationResult empties it, and Exportar log writes
        /// whatever it holds at that moment.
        /// </summary>
        private BindingList<ValidationMessage> _msgs = new BindingList<ValidationMessage>();
        /// <summary>
        /// Set to true only by a Validar that produced no Error message. BtnExecutar_Click returns
        /// at once while it is false, and it is reset after every run and whenever the proposed
        /// data or Criar flags change.
        /// </summary>
        private bool _validated;
        /// <summary>
        /// Index of the page NavigateTo last selected. The nav click rule and the leave-page checks
        /// in NavigateTo compare the target page against it.
        /// </summary>
        private int _currentPage;

        // ── Nav ──────────────────────────────────────────────────────────────
        private SimpleButton[] _navButtons = new SimpleButton[5];
        /// <summary>
        /// Colour icon for each nav button, with the same index as the page. BuildNavPanel replaces
        /// this array with the resource images, so if loading them throws it keeps its five null
        /// slots.
        /// </summary>
        private Bitmap[] _navIconsColor = new Bitmap[5];
        /// <summary>
        /// Greyscale copies of the colour icons, made once in BuildNavPanel. StyleNavBtn shows grey
        /// for inactive buttons, and several methods switch icons 2 to 4 back to colour when their
        /// page has content.
        /// </summary>
        private Bitmap[] _navIconsGray = new Bitmap[5];
        private string _configFilePath;   // ficheiro seleccionado pelo utilizador para carregar

        // ── Controls page 0 ──────────────────────────────────────────────────
        private PanelControl pnlHeader;
        private PanelControl pnlNav;
        private XtraTabControl tabWizard;
        private HyperLinkEdit lnkManual;
        private ComboBoxEdit cmbProduto;
        private ComboBoxEdit cmbLocalizacao;
        private TextEdit txtInstancia;
        private SimpleButton btnEntrar;
        private RadioGroup radLoadConfig;

        // Página 0 – painel SSO
        private LabelControl lblIxrirenDesc;
        private PanelControl pnlSessaoGuardada;
        private LabelControl lblNomeUtilizador;
        /// <summary>
        /// Pending answer for the connector's saved-session callback, set only while
        /// pnlSessaoGuardada is shown. The worker thread in EfetuaLoginAsync stays blocked until
        /// one of the panel's three controls completes it.
        /// </summary>
        private TaskCompletionSource<IxrirenLoginAction> _ssoTcs;

        // Página 0 – login tradicional
        private LinkLabel lnkLoginTradicional;
        private PanelControl pnlLoginTradicional;
        private TextEdit txtUsername;
        private TextEdit txtPassword;
        private SimpleButton btnEntrarTradicional;
        private ComboBoxEdit cmbAno;

        // ── Controls page 1 ──────────────────────────────────────────────────
        private GridControl gcEmpresas;
        private GridView gvEmpresas;
        private LabelControl lblStatusEmpresas;

        // ── Controls page 2 ──────────────────────────────────────────────────
        private XtraTabControl tabContab;
        private TextEdit txtAnoContab;
        private TextEdit txtPrefixoAntigo;
        private TextEdit txtPrefixoNovo;
        private TextEdit txtIvaPrefixoAntigo;
        private TextEdit txtIvaPrefixoNovo;
        private ComboBoxEdit cmbEmpresaContab;
        private SimpleButton btnAtualizar;

        // Preview data bindings (pageContab)
        private BindingList<PlanoContasItem> _contasAtuais = new BindingList<PlanoContasItem>();
        private BindingList<PlanoContasItem> _contasNovas = new BindingList<PlanoContasItem>();
        private BindingList<PlanoIvaItem> _ivasAtuais = new BindingList<PlanoIvaItem>();
        private BindingList<PlanoIvaItem> _ivasNovas = new BindingList<PlanoIvaItem>();
        /// <summary>
        /// The left grids show the current plans read-only. The right grids show the proposed
        /// plans, where only the Criar checkbox can be edited.
        /// </summary>
        private GridControl gcContasAtual, gcContasNovo, gcIvaAtual, gcIvaNovo;
        private GridView gvContasAtual, gvContasNovo, gvIvaAtual, gvIvaNovo;
        /// <summary>
        /// The *Carregado fields record the prefixes, year and company key of the last successful
        /// load. ShouldReloadContabilidadeData compares against them. The empty strings and the
        /// year -1 mean nothing has been loaded yet, so the first comparison always asks for a
        /// reload.
        /// </summary>
        private string _prefixoAntigoCarregado = "";
        private string _prefixoNovoCarregado = "";
        private string _ivaPrefixoAntigoCarregado = "";
        private string _ivaPrefixoNovoCarregado = "";
        private int _anoDadosContabCarregado = -1;
        private string _empresasContabCarregadasKey = string.Empty;

        // ── Controls page 3 ──────────────────────────────────────────────────
        private ComboBoxEdit cmbEmpresaPrev;
        private XtraTabControl tabPrev;
        private GridControl gcPrevIva, gcPrevContas;
        private GridView gvPrevIva, gvPrevContas;

        // ── Controls page 4 ──────────────────────────────────────────────────
        private SimpleButton btnValidar, btnExecutar, btnGuardarCfg, btnExportarLog, btnCancelarExec;
        /// <summary>
        /// Non-null only while BtnExecutar_Click is running a conversion. NavigateTo refuses to
        /// change page while it is set, and BtnCancelarExec_Click uses it to ask the run to stop.
        /// </summary>
        private CancellationTokenSource _execCts;
        private LabelControl lblValStatus;
        private ProgressBarControl progressExec;
        private GridControl gcMensagens;
        private GridView gvMensagens;

        // ─────────────────────────────────────────────────────────────────────
        // Constructor
        // ─────────────────────────────────────────────────────────────────────
        public FrmWizard()
        {
            // InitializeComponent only creates the component container and sets the title and a
            // 1300x900 client size. Every control is built later in code by BuildUI.
            InitializeComponent();

            // Form resizable + maximizable
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            // The form can be resized and maximised. The anchors and the Position* local functions
            // in the page builders adapt the layout to the new size.
            StartPosition = FormStartPosition.CenterScreen;

            // Ícone da barra de título
            try
            {
                // The title-bar icon comes from an embedded resource. If the stream is missing or
                // reading it fails, the form keeps its default icon and construction goes on.
                System.IO.Stream icoStream = System.Reflection.Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("ConverteIVACaixa2026.Images.CIVA_full.ico");
                if (icoStream != null)
                    Icon = new Icon(icoStream);
            }
            catch { }

            // Inicializa o ERP Engine estático
            GlobalContext.Initialize();

            // BuildUI has to run before InitializeProdutos and the cmbLocalizacao line below,
            // because those use controls that BuildUI creates.
            BuildUI();
            // The minimum size is taken after BuildUI, so the form can never be made smaller than
            // the size its fixed layout coordinates were designed for.
            this.MinimumSize = this.Size;
            // Replaces the placeholder product items with the products found on the machine, and
            // selects the first one if there is any.
            InitializeProdutos();
            if (cmbLocalizacao.Properties.Items.Count > 0)
                cmbLocalizacao.SelectedIndex = 0;
            // Page 0 is selected on Load, once tabWizard exists, so that every nav button gets its
            // active or inactive style and icon.
            this.Load += (s, e) => NavigateTo(0);
        }

        // Helpers de extração de ícones Windows (por índice e ficheiro)
        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern uint ExtractIconEx(string szFileName, int nIconIndex,
            System.Drawing.Icon[] phiconLarge, System.Drawing.Icon[] phiconSmall, uint nIcons);

        /// <summary>
        /// Returns a 16x16 bitmap made from one small icon of the system shell32.dll, or null if
        /// extraction throws or returns no icon. The icon is disposed once it has been copied into
        /// the bitmap.
        /// </summary>
        private static System.Drawing.Bitmap GetSaveIcon()
        {
            try
            {
                string shellPath = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.System),
                    "shell32.dll");
                System.Drawing.Icon[] icons = new System.Drawing.Icon[1];
                // Only the small-icon array is passed, and one icon is requested. A failed
                // extraction leaves icons[0] null, which ends in the null return below.
                ExtractIconEx(shellPath, 259 /* Save */, null, icons, 1);
                if (icons[0] != null)
                {
                    var bmp = new System.Drawing.Bitmap(icons[0].ToBitmap(), new System.Drawing.Size(16, 16));
                    icons[0].Dispose();
                    return bmp;
                }
            }
            catch { }
            return null;
        }

        // ─────────────────────────────────────────────────────────────────────
        // Build UI – barra de navegação (DevExpress PanelControl event-driven)
        // ─────────────────────────────────────────────────────────────────────
        private void BuildUI()
        {
            // BuildTabWizard creates tabWizard, which both the nav button handlers and NavigateTo
            // use. Each builder adds its controls straight to the form.
            BuildHeader();
            BuildNavPanel();
            BuildTabWizard();
            BuildBottomBar();
        }

        /// <summary>
        /// The header strip is 110 px tall. The nav panel and the tab control are both placed at
        /// y=110 so that they sit directly below it.
        /// </summary>
        private void BuildHeader()
        {
            // Gradiente dourado horizontal

            pnlHeader = new PanelControl
            {
                Location = new Point(0, 0),
                Size = new Size(1300, 110),
                BorderStyle = BorderStyles.NoBorder,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            // Light-to-dark horizontal gradient. It stays visible only if the header image below
            // fails to load, because the image otherwise fills the panel.
            pnlHeader.Appearance.BackColor = Color.FromArgb(240, 220, 155);
            pnlHeader.Appearance.BackColor2 = Color.FromArgb(210, 180, 80);
            pnlHeader.Appearance.GradientMode =
                System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            pnlHeader.Appearance.Options.UseBackColor = true;

            // Imagem de fundo do cabeçalho
            try
            {
                // When the resource image is available it fills the panel with stretching.
                // SendToBack keeps it behind the three labels added afterwards. Any failure here
                // leaves just the gradient.
                var bmpHeader = global::ConverteIVACaixa2026.Properties.Resources.LayoutTopBrand;
                if (bmpHeader != null)
                {
                    var pb = new PictureBox
                    {
                        Image     = bmpHeader,
                        Dock      = DockStyle.Fill,
                        SizeMode  = PictureBoxSizeMode.StretchImage,
                        BackColor = Color.Transparent
                    };
                    pnlHeader.Controls.Add(pb);
                    pb.SendToBack();
                }
            }
            catch { }

            var lblProduct = new LabelControl
            {
                Text = Strings.HeaderProduct,
                Location = new Point(20, 14),
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size = new Size(300, 22),
                BackColor = Color.Transparent
            };
            // SetLabelStyle turns on UseFont and UseForeColor. Without them the DevExpress label
            // would ignore the font and colour assigned here.
            SetLabelStyle(lblProduct, new Font("Segoe UI", 11f, FontStyle.Bold),
                          Color.FromArgb(90, 65, 15));

            var lblTitle = new LabelControl
            {
                Text = Strings.HeaderTitle,
                Location = new Point(16, 38),
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size = new Size(700, 48),
                BackColor = Color.Transparent
            };
            SetLabelStyle(lblTitle, new Font("Segoe UI", 24f, FontStyle.Bold),
                          Color.FromArgb(55, 38, 8));

            // "IVA" – bold grande, discreta dentro da zona dourada
            var lblIva = new LabelControl
            {
                Text = "IVA",
                Location = new Point(640, 16),
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size = new Size(260, 76),
                BackColor = Color.Transparent
            };
            SetLabelStyle(lblIva, new Font("Segoe UI", 40f, FontStyle.Bold),
                          Color.FromArgb(70, 52, 8));

            pnlHeader.Controls.AddRange(new Control[] { lblProduct, lblTitle, lblIva });
            Controls.Add(pnlHeader);
        }

        /// <summary>
        /// The nav strip is 220 px wide at x=1080, just to the right of the 1080 px wide tab
        /// control, and it is anchored to the right so it follows the form's edge.
        /// </summary>
        private void BuildNavPanel()
        {
            pnlNav = new PanelControl
            {
                Location    = new Point(1080, 110),
                Size        = new Size(220, 790),
                BorderStyle = BorderStyles.NoBorder,
                Anchor      = AnchorStyles.Top | AnchorStyles.Right
            };
            pnlNav.Appearance.BackColor = Color.FromArgb(225, 225, 225);
            pnlNav.Appearance.Options.UseBackColor = true;

            // The five captions are in page order, so the button index equals the tab page index
            // that NavigateTo selects.
            string[] items = { Strings.NavInicio, Strings.NavEmpresas,
                               Strings.NavContabilidade, Strings.NavPreVisualizar,
                               Strings.NavValidarExecutar };

            // Ícones com imagem do resources (_01_login..._07_executar)
            try
            {
                // Five resource icons, one per page. If any of them throws, the whole assignment
                // is skipped and the arrays keep null entries, so the buttons end up with no
                // image.
                _navIconsColor = new Bitmap[]
                {
                    Properties.Resources._01_login,
                    Properties.Resources._02_companies,
                    Properties.Resources._05_mapeamento,
                    Properties.Resources._06_previsualizar,
                    Properties.Resources._07_executar
                };
                // ConvertToGrayscale returns null for a null bitmap, so a missing resource gives a
                // null grey icon rather than an exception.
                for (int gi = 0; gi < _navIconsColor.Length; gi++)
                    _navIconsGray[gi] = ConvertToGrayscale(_navIconsColor[gi]);
            }
            catch { }

            // Button i is placed at y = i * 78 with a height of 78, so the five buttons stack with
            // no gap. For example, button 4 starts at y=312.
            for (int i = 0; i < 5; i++)
            {
                var btn = new SimpleButton
                {
                    Text = "  " + items[i],
                    Location = new Point(0, i * 78),
                    Size = new Size(220, 78)
                };
                // The text is left-aligned and vertically centred. The two leading spaces in the
                // caption separate it from the icon.
                btn.Appearance.Font = new Font("Segoe UI", 10.5f);
                btn.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                btn.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                btn.Appearance.Options.UseFont = true;
                btn.LookAndFeel.UseDefaultLookAndFeel = false;
                btn.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
                // Ícone à esquerda do texto
                btn.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
                btn.ImageOptions.ImageToTextAlignment =
                    DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
                StyleNavBtn(btn, false, i);
                // idx keeps a copy of i for this button. The for-loop variable is shared by all
                // iterations, so a handler that used i would see 5 after the loop ends.
                int idx = i;
                btn.Click += (s, e) =>
                {
                    // A click navigates if the target is the current page or an earlier one, if
                    // its tab is enabled, or if it is the move from Empresas to Contabilidade.
                    // That last case lets NavigateTo show its no-company warning even while page 2
                    // is still disabled. Example: on page 1 with nothing ticked, clicking page 2
                    // calls NavigateTo(2), which warns and stays on page 1.
                    bool isLeavingEmpresas = (idx == 2 && _currentPage == 1);
                    if (idx <= _currentPage || isLeavingEmpresas ||
                        (tabWizard != null && idx < tabWizard.TabPages.Count
                         && tabWizard.TabPages[idx].PageEnabled))
                        NavigateTo(idx);
                };
                _navButtons[i] = btn;
                pnlNav.Controls.Add(btn);
            }

            Controls.Add(pnlNav);
        }

        /// <summary>
        /// Tab headers are hidden, so the only ways to change page are the nav buttons and the
        /// calls to NavigateTo.
        /// </summary>
        private void BuildTabWizard()
        {
            tabWizard = new XtraTabControl
            {
                Location       = new Point(0, 110),
                Size           = new Size(1080, 760),
                Anchor         = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                ShowTabHeader  = DevExpress.Utils.DefaultBoolean.False
            };

            tabWizard.TabPages.Add(BuildPage0());
            tabWizard.TabPages.Add(BuildPage1());
            tabWizard.TabPages.Add(BuildPage2());
            tabWizard.TabPages.Add(BuildPage3());
            tabWizard.TabPages.Add(BuildPage4());

            // Only page 0 starts enabled. FinalizarLogin enables page 1, UpdateEmpresasStatus
            // enables page 2, and UpdatePreVisualizarStatus enables pages 3 and 4.
            tabWizard.TabPages[1].PageEnabled = false;
            tabWizard.TabPages[2].PageEnabled = false;
            tabWizard.TabPages[3].PageEnabled = false;
            tabWizard.TabPages[4].PageEnabled = false;

            Controls.Add(tabWizard);
        }

        private void BuildBottomBar()
        {
            // Manual hyperlink
            lnkManual = new HyperLinkEdit
            {
                Location = new Point(16, 872),
                Width = 170,
                EditValue = Strings.LnkManual,
                Text = Strings.LnkManual
            };
            // The hyperlink editor handles the click through OpenLink below and does not treat the
            // caption as a URL.
            lnkManual.Properties.Appearance.ForeColor = Color.FromArgb(0, 100, 200);
            lnkManual.Properties.BorderStyle = BorderStyles.NoBorder;
            // e.Handled stops the editor's own link handling. The manual is looked for in a Manual
            // folder next to the executable and opened with the shell's default program. If the
            // file is missing, a warning that names the path is shown instead.
            lnkManual.OpenLink += (s, e) =>
            {
                e.Handled = true;
                string pdfPath = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location),
                    "Manual", "ConverteIVACaixa2026.pdf");
                if (System.IO.File.Exists(pdfPath))
                {
                    System.Diagnostics.Process.Start(
                        new System.Diagnostics.ProcessStartInfo(pdfPath) { UseShellExecute = true });
                }
                else
                {
                    XtraMessageBox.Show(
                        Strings.ManualNaoEncontrado(pdfPath),
                        Strings.ManualTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            };
            Controls.Add(lnkManual);
        }

        // ── Tab Pages ────────────────────────────────────────────────────────

        private XtraTabPage BuildPage0()
        {
            // Page 0 holds the product, instance and location fields, two mutually exclusive login
            // paths, and the option for loading a saved configuration after login.
            var page = NewPage(Strings.NavInicio);

            // Título e descrição
            var lblTitle = NewLabel(Strings.Page0_Title, new Font("Segoe UI", 12f, FontStyle.Bold),
                                    Color.FromArgb(28, 28, 28), new Point(28, 20), new Size(950, 50), null);
            var lblDesc  = NewLabel(Strings.Page0_Desc, new Font("Segoe UI", 9f),
                                    Color.FromArgb(80, 80, 80), new Point(28, 74), new Size(900, 52), null);

            // Produto
            page.Controls.Add(NewLabel(Strings.LblProduto,      null, Color.Empty, new Point(48, 144), new Size(130, 20), null));
            // These three text items are placeholders. InitializeProdutos clears them and adds
            // ImageComboBoxItems whose Value is the product object.
            cmbProduto = NewCombo(new Point(190, 141), 240, "Drarotro Executive", "Drarotro Professional", "Drarotro Starter");
            page.Controls.Add(NewLabel(Strings.LblInstancia,    null, Color.Empty, new Point(48, 178), new Size(130, 20), null));
            // The instance defaults to DEFAULT. ResolveProdutoEInstancia also falls back to
            // DEFAULT when the field is blank.
            txtInstancia = NewText(new Point(190, 175), 240, "DEFAULT");
            page.Controls.Add(NewLabel(Strings.LblLocalizacao,  null, Color.Empty, new Point(48, 212), new Size(130, 20), null));
            // Item order matters. AppSession.Localizacao is SelectedIndex + 1, so these items map
            // to 1, 2 and 3, and a loaded configuration's value 1 to 3 maps back to index 0 to 2.
            cmbLocalizacao = NewCombo(new Point(190, 209), 240,
                Strings.LocalizacaoContinente, Strings.LocalizacaoAcores, Strings.LocalizacaoMadeira);

            // Separador
            var seLine1 = HSep(new Point(28, 246), 970);

            // Descrição SSO + botão (visível quando não há sessão SSO guardada)
            lblIxrirenDesc = NewLabel(Strings.IxrirenLoginDesc,
                new Font("Segoe UI", 9f), Color.FromArgb(80, 80, 80), new Point(48, 256), new Size(900, 46), null);

            // Starts the account (SSO) login through BtnEntrar_Click. It is hidden while either
            // the saved-session panel or the traditional login panel is shown.
            btnEntrar = NewBtn(Strings.BtnEntrar, new Point(48, 316), new Size(220, 34),
                               Color.FromArgb(0, 114, 176));
            btnEntrar.Click += BtnEntrar_Click;

            // Painel de sessão guardada (invisível por defeito)
            pnlSessaoGuardada = new PanelControl
            {
                Location = new Point(48, 256), Size = new Size(720, 116),
                BorderStyle = BorderStyles.NoBorder, Visible = false
            };
            // This panel and pnlLoginTradicional both sit at (48,256), on top of lblIxrirenDesc
            // and btnEntrar. The Show/Hide helpers keep only one of these groups visible at a
            // time.
            pnlSessaoGuardada.Appearance.BackColor = Color.Transparent;
            pnlSessaoGuardada.Appearance.Options.UseBackColor = true;

            NewLabel(Strings.SessaoGuardada_BemVindo,
                new Font("Segoe UI", 9f), Color.FromArgb(80, 80, 80), new Point(0, 0), new Size(300, 18), pnlSessaoGuardada);
            // Filled with the display name that the connector passes to its callback, through
            // ShowSavedSessionUI.
            lblNomeUtilizador = NewLabel("",
                new Font("Segoe UI", 11f, FontStyle.Bold), Color.FromArgb(28, 28, 28), new Point(0, 20), new Size(460, 24), pnlSessaoGuardada);

            var btnSSO = NewBtn(Strings.BtnIniciarSessao, new Point(0, 50), new Size(200, 32),
                                Color.FromArgb(0, 114, 176));
            // The task source is copied into a local before HideSavedSessionUI runs, because that
            // method sets _ssoTcs to null. Completing the copy with UseSaved then releases the
            // worker thread waiting in EfetuaLoginAsync. TrySetResult does nothing if the task was
            // already completed.
            btnSSO.Click += (s, e) => { var tcs = _ssoTcs; HideSavedSessionUI(); tcs?.TrySetResult(IxrirenLoginAction.UseSaved); };
            pnlSessaoGuardada.Controls.Add(btnSSO);

            // Links: "Cancelar sessão" | "Mudar de conta"
            var lnkCancelar = new LinkLabel
            {
                Text = Strings.LnkCancelar,
                Font = new Font("Segoe UI", 9f),
                AutoSize = true, Location = new Point(0, 90),
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // Same capture-then-hide order as the continue button. This one answers Cancel.
            lnkCancelar.LinkClicked += (s, e) => { var tcs = _ssoTcs; HideSavedSessionUI(); tcs?.TrySetResult(IxrirenLoginAction.Cancel); };
            pnlSessaoGuardada.Controls.Add(lnkCancelar);

            var lblSep2 = new Label
            {
                Text = " | ",
                Font = new Font("Segoe UI", 9f),
                ForeColor = Color.FromArgb(160, 160, 160),
                AutoSize = true, Location = new Point(58, 90)
            };
            pnlSessaoGuardada.Controls.Add(lblSep2);

            var lblDiferente = new Label
            {
                Text = Strings.LblContaDiferente,
                Font = new Font("Segoe UI", 9f),
                ForeColor = Color.FromArgb(80, 80, 80),
                AutoSize = true, Location = new Point(84, 90)
            };
            pnlSessaoGuardada.Controls.Add(lblDiferente);

            var lnkChangeUser = new LinkLabel
            {
                Text = Strings.LnkMudarConta,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                AutoSize = true, Location = new Point(268, 90),
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // Same capture-then-hide order. This one answers ChangeAccount.
            lnkChangeUser.LinkClicked += (s, e) => { var tcs = _ssoTcs; HideSavedSessionUI(); tcs?.TrySetResult(IxrirenLoginAction.ChangeAccount); };
            pnlSessaoGuardada.Controls.Add(lnkChangeUser);

            // Painel de login tradicional (oculto por defeito)
            pnlLoginTradicional = new PanelControl
            {
                Location = new Point(48, 256), Size = new Size(720, 116),
                BorderStyle = BorderStyles.NoBorder, Visible = false
            };
            pnlLoginTradicional.Appearance.BackColor = Color.Transparent;
            pnlLoginTradicional.Appearance.Options.UseBackColor = true;

            NewLabel(Strings.LblUtilizador, null, Color.Empty, new Point(0, 4), new Size(100, 20), pnlLoginTradicional);
            txtUsername = NewText(new Point(100, 1), 300, "");
            pnlLoginTradicional.Controls.Add(txtUsername);

            NewLabel(Strings.LblPassword, null, Color.Empty, new Point(0, 38), new Size(100, 20), pnlLoginTradicional);
            txtPassword = NewText(new Point(100, 35), 300, "");
            // The password field masks its characters. EfetuaLoginTradicionalAsync reads the text
            // without trimming, so spaces are kept as part of the password.
            txtPassword.Properties.UseSystemPasswordChar = true;
            pnlLoginTradicional.Controls.Add(txtPassword);

            btnEntrarTradicional = NewBtn(Strings.BtnEntrarTradicional, new Point(0, 72), new Size(140, 32),
                                          Color.FromArgb(0, 114, 176));
            // Runs the user-name and password login instead of the account login. Both paths end
            // in FinalizarLogin.
            btnEntrarTradicional.Click += BtnEntrarTradicional_Click;
            pnlLoginTradicional.Controls.Add(btnEntrarTradicional);

            var lnkVoltarIxriren = new LinkLabel
            {
                Text = Strings.LnkVoltarIxrirenAccount,
                Font = new Font("Segoe UI", 9f),
                AutoSize = true, Location = new Point(156, 80),
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // Returns to the account-login controls. It does not clear the user name or password
            // already typed.
            lnkVoltarIxriren.LinkClicked += (s, e) => HideTraditionalLoginUI();
            pnlLoginTradicional.Controls.Add(lnkVoltarIxriren);

            // Link no layout principal para ativar o login tradicional
            lnkLoginTradicional = new LinkLabel
            {
                Text = Strings.LnkLoginTradicional,
                Font = new Font("Segoe UI", 9f),
                AutoSize = true, Location = new Point(48, 358),
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // Shows the traditional login panel. ShowTraditionalLoginUI also hides the
            // saved-session panel and this link itself.
            lnkLoginTradicional.LinkClicked += (s, e) => ShowTraditionalLoginUI();

            // Separador + opções de carregamento
            var seLine2 = HSep(new Point(28, 380), 1010);

            var lblConfigTit = NewLabel(Strings.LblCarregamentoConfig, null, Color.Empty, new Point(48, 394), new Size(700, 20), null);

            // RadioGroup – compacto
            radLoadConfig = new RadioGroup
            {
                Location = new Point(48, 416),
                Size = new Size(980, 96)
            };
            radLoadConfig.Properties.BorderStyle = BorderStyles.NoBorder;
            radLoadConfig.Properties.Appearance.BackColor = Color.Transparent;
            radLoadConfig.Properties.Appearance.Options.UseBackColor = true;
            radLoadConfig.Properties.Columns = 1;
            // The item values 0, 1 and 2 are the cases that LoadConfigByOption switches on after
            // login: load nothing, last session, or a file chosen by the user.
            radLoadConfig.Properties.Items.AddRange(new[]
            {
                new RadioGroupItem(0, Strings.RadConfig_NaoCarregar),
                new RadioGroupItem(1, Strings.RadConfig_UltimaSessao),
                new RadioGroupItem(2, Strings.RadConfig_FicheiroUtilizador)
            });
            // Defaults to loading the last saved session. CarregarDadosTodasEmpresas writes that
            // session after every successful load.
            radLoadConfig.SelectedIndex = 1;
            radLoadConfig.Properties.Appearance.Font = new Font("Segoe UI", 9f);
            // Choosing option 2 opens the file dialog straight away. Cancelling sets the selection
            // back to 0, which fires this handler again and takes the else branch, so
            // _configFilePath ends up null either way.
            radLoadConfig.EditValueChanged += (s, e) =>
            {
                if ((int)radLoadConfig.EditValue == 2)
                {
                    var dlg = new System.Windows.Forms.OpenFileDialog
                    {
                        Filter = Strings.OfdConfig_Filter,
                        Title = Strings.OfdConfig_Title
                    };
                    using (dlg)
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                            _configFilePath = dlg.FileName;
                        else
                        {
                            // Utilizador cancelou – volta para "Não carregar"
                            _configFilePath = null;
                            radLoadConfig.SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    _configFilePath = null;
                }
            };

            page.Controls.AddRange(new Control[]
            {
                lblTitle, lblDesc,
                cmbProduto, txtInstancia, cmbLocalizacao,
                seLine1,
                lblIxrirenDesc, btnEntrar,
                pnlSessaoGuardada,
                lnkLoginTradicional,
                pnlLoginTradicional,
                seLine2,
                lblConfigTit, radLoadConfig
            });
            return page;
        }

        private XtraTabPage BuildPage1()
        {
            // Page 1 lists the companies that have a fiscal year for the chosen year and location,
            // grouped by category, each with a Converter checkbox.
            var page = NewPage(Strings.NavEmpresas);
            page.Padding = new Padding(0, 6, 0, 0);

            // ── Barra de ferramentas ──────────────────────────────────────────
            var pnlTool = new PanelControl
            {
                Dock = DockStyle.Top, Height = 42,
                BorderStyle = BorderStyles.NoBorder
            };
            pnlTool.Appearance.BackColor = Color.FromArgb(225, 225, 225);
            pnlTool.Appearance.Options.UseBackColor = true;

            // Toolbar buttons are 140 px wide at x = 8, 164, 320 and 476, which leaves a 16 px gap
            // between them.
            var btnExpand = ToolBtn(Strings.BtnExpandir, 8,   7, 140);
            var btnCollapse = ToolBtn(Strings.BtnColapsar, 164, 7, 140);
            var btnSelectAll = ToolBtn(Strings.BtnSelecionarTodas, 320, 7, 140);
            var btnInvert = ToolBtn(Strings.BtnInverterSeleccao, 476, 7, 140);
            btnExpand.Click += (s, e) => gvEmpresas.ExpandAllGroups();
            btnCollapse.Click += (s, e) => gvEmpresas.CollapseAllGroups();
            // Tick-all and invert both change the items in code, then refresh the grid and
            // recount, which also updates page 2's enabled state and nav icon 2.
            btnSelectAll.Click += (s, e) =>
            {
                foreach (var emp in _empresas)
                    emp.Converter = true;
                gcEmpresas.RefreshDataSource();
                UpdateEmpresasStatus();
            };
            btnInvert.Click += (s, e) =>
            {
                foreach (var emp in _empresas)
                    emp.Converter = !emp.Converter;
                gcEmpresas.RefreshDataSource();
                UpdateEmpresasStatus();
            };

            // "Ano:" alinhado à esquerda, combo logo à direita
            var lblAnoL = NewLabel(Strings.LblAno, null, Color.Empty, new Point(800, 12), new Size(36, 20), pnlTool);
            // Year combo for this page. Changing its selection reloads the company list for that
            // year, which replaces _empresas and drops the current ticks.
            cmbAno = new ComboBoxEdit { Location = new Point(840, 8), Width = 88 };
            cmbAno.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cmbAno.SelectedIndexChanged += (s, e) => LoadEmpresas();

            // Runs once now with the design sizes, then again on toolbar resize and when the form
            // is first shown, once the real widths are known.
            PositionAnoControls();
            pnlTool.SizeChanged += (s, e) => PositionAnoControls();
            this.Shown += (s, e) => PositionAnoControls();

            // Pins the year combo 12 px from the toolbar's right edge, but never closer than 12 px
            // to the invert button. Example: with a 1080 px toolbar, Left = max(616 + 12, 1080 -
            // 88 - 12) = 980, and the label then sits 8 px to the left of the combo.
            void PositionAnoControls()
            {
                cmbAno.Left = Math.Max(btnInvert.Right + 12,
                    pnlTool.ClientSize.Width - cmbAno.Width - 12);
                lblAnoL.Left = cmbAno.Left - lblAnoL.Width - 8;
            }

            pnlTool.Controls.AddRange(new Control[]
            {
                btnExpand, btnCollapse, btnSelectAll, btnInvert, cmbAno
            });

            // The grid starts 8 px below the 42 px toolbar.
            int tabTop = pnlTool.Height + 8;

            // ── GridControl ───────────────────────────────────────────────────
            gcEmpresas = new GridControl { Location = new Point(0, tabTop),
                                           Size = new Size(page.ClientSize.Width,
                                                           Math.Max(100, page.ClientSize.Height - tabTop - 28)) };
            // The grid's first size comes from the page's build-time client size, at least 100 px
            // high. The anchors then keep it stretched as the page resizes.
            gcEmpresas.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            gvEmpresas = new GridView();
            gcEmpresas.MainView = gvEmpresas;
            gcEmpresas.ViewCollection.Add(gvEmpresas);
            SetGridStyle(gvEmpresas);
            // The view is editable, but only the Converter column allows editing. The code, name
            // and category columns set AllowEdit to false.
            gvEmpresas.OptionsBehavior.Editable = true;
            gvEmpresas.OptionsView.ShowAutoFilterRow = true;

            var chkRepo = new RepositoryItemCheckEdit();
            gcEmpresas.RepositoryItems.Add(chkRepo);

            // A width of 0 in AddCol means a 200 px column that can be resized. Any other width is
            // fixed.
            AddCol(gvEmpresas, "Converter", Strings.ColConverter, 60, chkRepo);
            AddCol(gvEmpresas, "Codigo", Strings.ColEmpresa, 110, null).OptionsColumn.AllowEdit = false;
            AddCol(gvEmpresas, "Nome", Strings.ColNome, 0, null).OptionsColumn.AllowEdit = false;
            var colCat = AddCol(gvEmpresas, "DescricaoCategoria", Strings.ColCategoria, 200, null);
            colCat.OptionsColumn.AllowEdit = false;
            // Rows are grouped by category. LoadEmpresas expands every group after each load.
            colCat.GroupIndex = 0;

            // Only changes to the Converter checkbox recount the selection and update page 2's
            // availability.
            gvEmpresas.CellValueChanged += (s, e2) =>
            {
                if (e2.Column.FieldName == "Converter")
                    UpdateEmpresasStatus();
            };

            // Status bar
            var pnlStatus = new PanelControl
            {
                Dock = DockStyle.Bottom, Height = 28,
                BorderStyle = BorderStyles.NoBorder
            };
            pnlStatus.Appearance.BackColor = Color.FromArgb(215, 215, 215);
            pnlStatus.Appearance.Options.UseBackColor = true;

            // Placeholder text. UpdateEmpresasStatus replaces it with the formatted count after
            // every load or change.
            lblStatusEmpresas = NewLabel("0 empresa(s) seleccionadas de 0",
                                         null, Color.FromArgb(50, 50, 50),
                                         new Point(8, 6), new Size(500, 18), pnlStatus);
            var btnLimparFiltro = new SimpleButton { Text = Strings.BtnLimparFiltro,
                                                      Location = new Point(956, 2),
                                                      Size = new Size(100, 24) };
            btnLimparFiltro.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Clears the column filters set through the auto-filter row. The Converter values are
            // not touched.
            btnLimparFiltro.Click += (s, e) => gvEmpresas.ClearColumnsFilter();
            pnlStatus.Controls.Add(btnLimparFiltro);

            page.Controls.AddRange(new Control[] { pnlTool, gcEmpresas, pnlStatus });
            return page;
        }

        private XtraTabPage BuildPage2()
        {
            // Page 2 loads the current and proposed account and IVA plans of all selected
            // companies and shows them per company, side by side, for ticking Criar.
            var page = NewPage(Strings.NavContabilidade);

            // ── Top panel with year and search params ────────────────────────
            var pnlTop = new PanelControl
            {
                Dock = DockStyle.Top, Height = 100,
                BorderStyle = BorderStyles.NoBorder
            };
            pnlTop.Appearance.BackColor = Color.FromArgb(245, 245, 245);
            pnlTop.Appearance.Options.UseBackColor = true;

            NewLabel(Strings.LblAno, null, Color.Empty,
                     new Point(16, 16), new Size(40, 20), pnlTop);
            // Starts with the current year as a placeholder. The field is read-only, and
            // LoadEmpresasContab overwrites it with AppSession.Ano each time the page is entered.
            txtAnoContab = NewText(new Point(60, 13), 80,
                                   DateTime.Now.Year.ToString());
            txtAnoContab.Properties.ReadOnly = true;
            txtAnoContab.Properties.Appearance.BackColor =
                Color.FromArgb(240, 240, 240);
            txtAnoContab.Properties.Appearance.ForeColor =
                Color.FromArgb(120, 120, 120);
            txtAnoContab.Properties.Appearance.Options.UseBackColor = true;
            txtAnoContab.Properties.Appearance.Options.UseForeColor = true;
            pnlTop.Controls.Add(txtAnoContab);
            txtAnoContab.BringToFront();

            NewLabel(Strings.LblEmpresa, null, Color.Empty,
                     new Point(180, 16), new Size(70, 20), pnlTop);
            cmbEmpresaContab = new ComboBoxEdit { Location = new Point(254, 13), Width = 400 };
            cmbEmpresaContab.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cmbEmpresaContab.SelectedIndexChanged += CmbEmpresaContab_SelectedIndexChanged;
            pnlTop.Controls.Add(cmbEmpresaContab);



            NewLabel(Strings.LblPrefixoAntigo, null, Color.Empty,
                     new Point(16, 51), new Size(160, 20), pnlTop);
            // The old account prefix is read-only here. ApplySessionConfig can still replace it
            // with a value from a loaded configuration.
            txtPrefixoAntigo = NewText(new Point(180, 48), 80, "243");
            txtPrefixoAntigo.Properties.ReadOnly = true;
            txtPrefixoAntigo.Properties.Appearance.BackColor =
                Color.FromArgb(240, 240, 240);
            txtPrefixoAntigo.Properties.Appearance.ForeColor =
                Color.FromArgb(120, 120, 120);
            txtPrefixoAntigo.Properties.Appearance.Options.UseBackColor = true;
            txtPrefixoAntigo.Properties.Appearance.Options.UseForeColor = true;
            pnlTop.Controls.Add(txtPrefixoAntigo);

            NewLabel(Strings.LblPrefixoNovo, null, Color.Empty,
                     new Point(280, 51), new Size(150, 20), pnlTop);
            // The new account prefix must be exactly 4 digits. MaxLength and ApplyDigitsOnly limit
            // what can be typed, and the length is checked on Leave and again in
            // BtnAtualizar_Click.
            txtPrefixoNovo = NewText(new Point(434, 48), 80, "2489");
            txtPrefixoNovo.Properties.MaxLength = 4;
            ApplyDigitsOnly(txtPrefixoNovo, 4);
            pnlTop.Controls.Add(txtPrefixoNovo);

            NewLabel(Strings.LblIvaPrefixoAntigo, null, Color.Empty,
                     new Point(540, 51), new Size(130, 20), pnlTop);
            // The old and new IVA prefixes are 1 digit each, with the same digit-only filter and
            // length check as the account prefix.
            txtIvaPrefixoAntigo = NewText(new Point(674, 48), 50, "1");
            txtIvaPrefixoAntigo.Properties.MaxLength = 1;
            ApplyDigitsOnly(txtIvaPrefixoAntigo, 1);
            pnlTop.Controls.Add(txtIvaPrefixoAntigo);

            NewLabel(Strings.LblIvaPrefixoNovo, null, Color.Empty,
                     new Point(750, 51), new Size(120, 20), pnlTop);
            txtIvaPrefixoNovo = NewText(new Point(874, 48), 50, "9");
            txtIvaPrefixoNovo.Properties.MaxLength = 1;
            ApplyDigitsOnly(txtIvaPrefixoNovo, 1);
            pnlTop.Controls.Add(txtIvaPrefixoNovo);

            // Reloads all companies with the prefixes typed in, after checking their lengths,
            // whether they changed, and whether they collide with existing data.
            btnAtualizar = NewBtn(Strings.BtnAtualizar, new Point(950, 43), new Size(110, 32), Color.FromArgb(0, 114, 176));
            btnAtualizar.Click += BtnAtualizar_Click;
            pnlTop.Controls.Add(btnAtualizar);

            var lblInfo = NewLabel(Strings.InfoSelecioneEmpresa,
                                   null, Color.FromArgb(0, 100, 180),
                                   new Point(16, 76), new Size(900, 20), pnlTop);
            lblInfo.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);

            page.Controls.Add(pnlTop);
            // Height of the top panel. The comparison tab control is placed directly below it.
            int tabTop = pnlTop.Height;

            // ── Tab with comparison grid ─────────────────────────────────────
            tabContab = new XtraTabControl
            {
                Location = new Point(0, tabTop),
                Size = new Size(Math.Max(100, page.ClientSize.Width), 100),
            };
            // The tab control is resized on page resize, on form resize and when the form is first
            // shown, because page sizes are unreliable before that.
            page.SizeChanged += (s, e) => PositionContabTab();
            this.Shown += (s, e) => PositionContabTab();
            this.SizeChanged += (s, e) => PositionContabTab();

            // Fills the page below the top panel. It does nothing while the page has no usable
            // size, so until then the tab keeps its 100 px placeholder height.
            void PositionContabTab()
            {
                if (tabContab == null || tabContab.IsDisposed) return;
                int pw = page.ClientSize.Width;
                int ph = page.ClientSize.Height;
                if (pw <= 0 || ph <= tabTop) return;
                tabContab.Size = new Size(pw, ph - tabTop);
            }

            var tpContas = new XtraTabPage { Text = Strings.TabPlanoContas };
            NewLabel(Strings.LblContasAtuais, null, Color.FromArgb(60, 60, 60), new Point(8, 8), new Size(200, 18), tpContas);
            // The left grid keeps a fixed 520x588 size at x=8. The right grid starts at x=548,
            // which leaves a 20 px gap.
            gcContasAtual = new GridControl { Location = new Point(8, 30), Size = new Size(520, 588) };
            gvContasAtual = new GridView();
            gcContasAtual.MainView = gvContasAtual;
            gcContasAtual.ViewCollection.Add(gvContasAtual);
            SetGridStyle(gvContasAtual);
            gvContasAtual.OptionsBehavior.Editable = false;
            AddCol(gvContasAtual, "Conta", Strings.ColConta, 100, null).OptionsColumn.ReadOnly = true;
            AddCol(gvContasAtual, "Descricao", Strings.ColDescricao, 0, null).OptionsColumn.ReadOnly = true;
            AddCol(gvContasAtual, "TipoConta", Strings.ColTipo, 50, null).OptionsColumn.ReadOnly = true;
            // Bound at first to the full list. CmbEmpresaContab_SelectedIndexChanged then replaces
            // each DataSource with the rows of one company.
            gcContasAtual.DataSource = _contasAtuais;
            tpContas.Controls.Add(gcContasAtual);

            NewLabel(Strings.LblNovasContas, null, Color.FromArgb(60, 60, 60), new Point(548, 8), new Size(200, 18), tpContas);
            gcContasNovo = new GridControl { Location = new Point(548, 30), Size = new Size(520, 588) };
            tpContas.SizeChanged += (s, e) => PositionContasGrid();
            tabContab.SizeChanged += (s, e) => PositionContasGrid();
            this.Shown += (s, e) => PositionContasGrid();
            this.SizeChanged += (s, e) => PositionContasGrid();

            // Stretches only the right grid to the tab page's remaining size, with 12 px margins.
            // Example: a 1060x640 page gives 1060 - 548 - 12 = 500 wide and 640 - 30 - 12 = 598
            // high. Below 561 px wide or 43 px high the size is left alone, so it never goes to
            // zero or negative.
            void PositionContasGrid()
            {
                if (gcContasNovo == null || gcContasNovo.IsDisposed) return;
                int tw = tpContas.ClientSize.Width;
                int th = tpContas.ClientSize.Height;
                if (tw > 560 && th > 42)
                {
                    gcContasNovo.Size = new Size(tw - 548 - 12, th - 30 - 12);
                }
            }
            gvContasNovo = new GridView();
            gcContasNovo.MainView = gvContasNovo;
            gcContasNovo.ViewCollection.Add(gvContasNovo);
            SetGridStyle(gvContasNovo);
            gvContasNovo.OptionsBehavior.Editable = true;
            var repoCriarConta = new RepositoryItemCheckEdit();
            gcContasNovo.RepositoryItems.Add(repoCriarConta);
            AddCol(gvContasNovo, "Criar", Strings.ColCriar, 50, repoCriarConta);
            AddCol(gvContasNovo, "NovaContaCodigo", Strings.ColNovaConta, 100, null).OptionsColumn.ReadOnly = true;
            AddCol(gvContasNovo, "NovaDescricao", Strings.ColDescricao, 0, null).OptionsColumn.ReadOnly = true;
            AddCol(gvContasNovo, "TipoConta", Strings.ColTipo, 50, null).OptionsColumn.ReadOnly = true;
            gcContasNovo.DataSource = _contasNovas;
            // Stops the checkbox editor from opening on root rows, so a click never unticks them.
            // RowCellStyle greys those same cells to show that they are locked.
            gvContasNovo.ShowingEditor += (s, e2) =>
            {
                if (gvContasNovo.FocusedColumn != null && gvContasNovo.FocusedColumn.FieldName == "Criar")
                {
                    var ci = gvContasNovo.GetFocusedRow() as PlanoContasItem;
                    // Categorias pai são sempre criadas – não deixar desmarcar
                    if (ci != null && ci.IsRoot)
                        e2.Cancel = true;
                }
            };
            // Greys only the Criar cell of root rows. The rest of the row keeps the grid's normal
            // style.
            gvContasNovo.RowCellStyle += (s, e2) =>
            {
                if (e2.Column.FieldName == "Criar")
                {
                    var ci = gvContasNovo.GetRow(e2.RowHandle) as PlanoContasItem;
                    if (ci != null && ci.IsRoot)
                    {
                        e2.Appearance.BackColor = Color.FromArgb(225, 225, 225);
                        e2.Appearance.ForeColor = Color.FromArgb(140, 140, 140);
                        e2.Appearance.Options.UseBackColor = true;
                        e2.Appearance.Options.UseForeColor = true;
                    }
                }
            };
            // Every change to Criar drops the last validation. A root row that was unticked some
            // other way is ticked again. Unticking an ordinary account blanks NovaContaIva on the
            // same company's proposed IVA rows that point at that new account code, compared
            // trimmed and ignoring case. Example: unticking account X for company 001 blanks the
            // rows of 001 that use X, while other companies' rows stay as they are.
            gvContasNovo.CellValueChanged += (s, e2) =>
            {
                if (e2.Column.FieldName == "Criar")
                {
                    InvalidateValidationResult();
                    var ci = gvContasNovo.GetRow(e2.RowHandle) as PlanoContasItem;
                    if (ci != null && ci.IsRoot && !ci.Criar)
                    {
                        // Categorias pai nunca podem ser desmarcadas
                        ci.Criar = true;
                        gvContasNovo.RefreshRow(e2.RowHandle);
                        // The number of ticked rows may have changed, so pages 3 and 4 and their
                        // nav icons are recomputed before returning.
                        UpdatePreVisualizarStatus();
                        return;
                    }
                    if (ci != null && !ci.Criar)
                    {
                        // Limpa conta IVA das linhas da mesma empresa que referenciam esta conta
                        string novaConta = (ci.NovaContaCodigo ?? string.Empty).Trim();
                        foreach (var iv in _ivasNovas)
                        {
                            if (iv.EmpresaCodigo == ci.EmpresaCodigo && string.Equals((iv.NovaContaIva ?? string.Empty).Trim(),
                                              novaConta, StringComparison.OrdinalIgnoreCase))
                                iv.NovaContaIva = string.Empty;
                        }
                        // The IVA grid shows a per-company list, so it is refreshed to display the
                        // cleared accounts.
                        gvIvaNovo.RefreshData();
                    }
                    UpdatePreVisualizarStatus();
                }
            };
            tpContas.Controls.Add(gcContasNovo);

            // Aba de IVA
            var tpIva = new XtraTabPage { Text = Strings.TabPlanoIVA };
            NewLabel(Strings.LblIvaAtuais, null, Color.FromArgb(60, 60, 60), new Point(8, 8), new Size(200, 18), tpIva);
            gcIvaAtual = new GridControl { Location = new Point(8, 30), Size = new Size(520, 588) };
            gvIvaAtual = new GridView();
            gcIvaAtual.MainView = gvIvaAtual;
            gcIvaAtual.ViewCollection.Add(gvIvaAtual);
            SetGridStyle(gvIvaAtual);
            gvIvaAtual.OptionsBehavior.Editable = false;
            // Current IVA classes with their rate and account, read-only and filtered by company
            // the same way as the account grids.
            AddCol(gvIvaAtual, "IVA", Strings.ColClasseIVA, 90, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaAtual, "Descricao", Strings.ColDescricao, 0, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaAtual, "TaxaIva", Strings.ColTaxa, 60, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaAtual, "ContaIva", Strings.ColContaIVA, 100, null).OptionsColumn.ReadOnly = true;
            gcIvaAtual.DataSource = _ivasAtuais;
            tpIva.Controls.Add(gcIvaAtual);

            NewLabel(Strings.LblNovasClassesIVA, null, Color.FromArgb(60, 60, 60), new Point(548, 8), new Size(200, 18), tpIva);
            gcIvaNovo = new GridControl { Location = new Point(548, 30), Size = new Size(520, 588) };
            tpIva.SizeChanged += (s, e) => PositionIvaGrid();
            tabContab.SizeChanged += (s, e) => PositionIvaGrid();
            this.Shown += (s, e) => PositionIvaGrid();
            this.SizeChanged += (s, e) => PositionIvaGrid();

            // Same sizing rule as PositionContasGrid, applied to the proposed IVA grid in its own
            // tab page.
            void PositionIvaGrid()
            {
                if (gcIvaNovo == null || gcIvaNovo.IsDisposed) return;
                int tw = tpIva.ClientSize.Width;
                int th = tpIva.ClientSize.Height;
                if (tw > 560 && th > 42)
                {
                    gcIvaNovo.Size = new Size(tw - 548 - 12, th - 30 - 12);
                }
            }
            gvIvaNovo = new GridView();
            gcIvaNovo.MainView = gvIvaNovo;
            gcIvaNovo.ViewCollection.Add(gvIvaNovo);
            SetGridStyle(gvIvaNovo);
            gvIvaNovo.OptionsBehavior.Editable = true;
            var repoCriar = new RepositoryItemCheckEdit();
            gcIvaNovo.RepositoryItems.Add(repoCriar);

            AddCol(gvIvaNovo, "Criar", Strings.ColCriar, 50, repoCriar);
            AddCol(gvIvaNovo, "NovoIVA", Strings.ColNovaClasseIVA, 110, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaNovo, "NovaDescricao", Strings.ColDescricao, 0, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaNovo, "TaxaIva", Strings.ColTaxa, 60, null).OptionsColumn.ReadOnly = true;
            AddCol(gvIvaNovo, "NovaContaIva", Strings.ColContaIVA, 110, null).OptionsColumn.ReadOnly = true;
            gcIvaNovo.DataSource = _ivasNovas;

            // Root IVA rows cannot be unticked, following the same rule as root accounts.
            gvIvaNovo.ShowingEditor += (s, e2) =>
            {
                if (gvIvaNovo.FocusedColumn != null && gvIvaNovo.FocusedColumn.FieldName == "Criar")
                {
                    var iv = gvIvaNovo.GetFocusedRow() as PlanoIvaItem;
                    if (iv != null && iv.IsRoot)
                        e2.Cancel = true;
                }
            };
            gvIvaNovo.RowCellStyle += (s, e2) =>
            {
                if (e2.Column.FieldName == "Criar")
                {
                    var iv = gvIvaNovo.GetRow(e2.RowHandle) as PlanoIvaItem;
                    if (iv != null && iv.IsRoot)
                    {
                        e2.Appearance.BackColor = Color.FromArgb(225, 225, 225);
                        e2.Appearance.ForeColor = Color.FromArgb(140, 140, 140);
                        e2.Appearance.Options.UseBackColor = true;
                        e2.Appearance.Options.UseForeColor = true;
                    }
                }
            };
            // Same rule as the account grid: any change invalidates validation and root rows are
            // forced back to ticked. Unticking an IVA row changes no other row.
            gvIvaNovo.CellValueChanged += (s, e2) =>
            {
                if (e2.Column.FieldName == "Criar")
                {
                    InvalidateValidationResult();
                    if (gvIvaNovo.GetRow(e2.RowHandle) is PlanoIvaItem iv && iv.IsRoot && !iv.Criar)
                    {
                        iv.Criar = true;
                        gvIvaNovo.RefreshRow(e2.RowHandle);
                    }
                    UpdatePreVisualizarStatus();
                }
            };
            tpIva.Controls.Add(gcIvaNovo);

            // Accounts tab first, IVA second. Both grids live in this one tab control, which
            // PositionContabTab resizes.
            tabContab.TabPages.AddRange(new[] { tpContas, tpIva });
            page.Controls.Add(tabContab);
            return page;
        }

        private XtraTabPage BuildPage3()
        {
            // Page 3 shows, for one company at a time, only the proposed rows whose Criar is set.
            // Nothing here can be edited.
            var page = NewPage(Strings.NavPreVisualizar);

            // ── Top bar with company combo (igual layout à página Contabilidade) ────────
            var pnlTop = new PanelControl
            {
                Dock = DockStyle.Top, Height = 40,
                BorderStyle = BorderStyles.NoBorder
            };
            pnlTop.Appearance.BackColor = Color.FromArgb(225, 225, 225);
            pnlTop.Appearance.Options.UseBackColor = true;

            // "Empresa:" combo – consistente com o layout de Contabilidade
            NewLabel(Strings.LblEmpresa, null, Color.Empty,
                     new Point(10, 11), new Size(62, 20), pnlTop);
            // Filled by LoadEmpresasPrev from AppSession.EmpresasSelecionadas in the same order,
            // so its index picks the company directly.
            cmbEmpresaPrev = new ComboBoxEdit { Location = new Point(78, 7), Width = 440 };
            cmbEmpresaPrev.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cmbEmpresaPrev.SelectedIndexChanged += CmbEmpresaPrev_SelectedIndexChanged;
            pnlTop.Controls.Add(cmbEmpresaPrev);

            page.Controls.Add(pnlTop);

            // ── Abas Plano de Contas / Plano IVA (preenchem toda a área abaixo) ────────
            int tabTop = pnlTop.Height + 6;
            tabPrev = new XtraTabControl
            {
                Location = new Point(0, tabTop),
                Size = new Size(Math.Max(100, page.ClientSize.Width), 100),
            };
            page.SizeChanged += (s, e) => PositionPrevTab();
            this.Shown += (s, e) => PositionPrevTab();
            this.SizeChanged += (s, e) => PositionPrevTab();

            // Same sizing rule as PositionContabTab, using this page's top bar height plus 6 px.
            void PositionPrevTab()
            {
                if (tabPrev == null || tabPrev.IsDisposed) return;
                int pw = page.ClientSize.Width;
                int ph = page.ClientSize.Height;
                if (pw <= 0 || ph <= tabTop) return;
                tabPrev.Size = new Size(pw, ph - tabTop);
            }

            // Aba Plano de Contas
            var tpPrevContas = new XtraTabPage { Text = Strings.TabPlanoContas };
            // Docked to fill its tab page, so it needs no resize handler.
            gcPrevContas = new GridControl { Dock = DockStyle.Fill };
            gvPrevContas = new GridView();
            gcPrevContas.MainView = gvPrevContas;
            gcPrevContas.ViewCollection.Add(gvPrevContas);
            SetGridStyle(gvPrevContas);
            gvPrevContas.OptionsBehavior.Editable = false;
            AddCol(gvPrevContas, "NovaContaCodigo", Strings.ColNovaConta, 120, null)
                .OptionsColumn.ReadOnly = true;
            AddCol(gvPrevContas, "NovaDescricao", Strings.ColDescricao, 0, null)
                .OptionsColumn.ReadOnly = true;
            AddCol(gvPrevContas, "TipoConta", Strings.ColTipo, 60, null)
                .OptionsColumn.ReadOnly = true;
            tpPrevContas.Controls.Add(gcPrevContas);

            // Aba Plano IVA
            var tpPrevIva = new XtraTabPage { Text = Strings.TabPlanoIVA };
            gcPrevIva = new GridControl { Dock = DockStyle.Fill };
            gvPrevIva = new GridView();
            gcPrevIva.MainView = gvPrevIva;
            gcPrevIva.ViewCollection.Add(gvPrevIva);
            SetGridStyle(gvPrevIva);
            gvPrevIva.OptionsBehavior.Editable = false;
            AddCol(gvPrevIva, "NovoIVA", Strings.ColNovaClasseIVA, 120, null)
                .OptionsColumn.ReadOnly = true;
            AddCol(gvPrevIva, "NovaDescricao", Strings.ColDescricao, 0, null)
                .OptionsColumn.ReadOnly = true;
            AddCol(gvPrevIva, "TaxaIva", Strings.ColTaxa, 70, null)
                .OptionsColumn.ReadOnly = true;
            AddCol(gvPrevIva, "NovaContaIva", Strings.ColContaIVA, 120, null)
                .OptionsColumn.ReadOnly = true;
            tpPrevIva.Controls.Add(gcPrevIva);

            tabPrev.TabPages.AddRange(new[] { tpPrevContas, tpPrevIva });
            page.Controls.Add(tabPrev);

            return page;
        }

        private XtraTabPage BuildPage4()
        {
            // Page 4 holds Validar, Executar, cancel, log export and configuration save, plus the
            // message grid that shows validation and execution results.
            var page = NewPage("Validar / Executar");

            // Created without a parent. The AddRange at the end of this method adds it to the
            // page.
            var lblInfo = NewLabel(
                "Antes de executar as operações definidas é obrigatório verificar se existem erros " +
                "clicando no botão \"Validar\".\n\n" +
                "Tipos de mensagens:\n\n" +
                "   ℹ      Informação – esclarecimento acerca de operações relevantes que serão realizadas.\n\n" +
                "   ✘   Erro – informação sobre erros que necessitam de correcção antes da execução.",
                new Font("Segoe UI", 9f), Color.FromArgb(55, 55, 55), new Point(14, 14), new Size(1040, 110));

            // Validar runs PlanoConversionService.ValidateAll on the full proposed lists and
            // enables Executar only when there are no errors.
            btnValidar = NewBtn(Strings.BtnValidar, new Point(14, 136), new Size(130, 38),
                                Color.FromArgb(0, 114, 176));
            btnValidar.Appearance.Font = new Font("Segoe UI", 11f, FontStyle.Bold);
            btnValidar.Appearance.Options.UseFont = true;
            btnValidar.Click += BtnValidar_Click;

            btnExecutar = NewBtn(Strings.BtnExecutar, new Point(152, 136), new Size(130, 38),
                                 Color.FromArgb(0, 138, 0));
            btnExecutar.Appearance.Font = new Font("Segoe UI", 11f, FontStyle.Bold);
            btnExecutar.Appearance.Options.UseFont = true;
            // Disabled state: cinzento
            btnExecutar.AppearanceDisabled.BackColor  = Color.FromArgb(180, 180, 180);
            btnExecutar.AppearanceDisabled.ForeColor  = Color.FromArgb(100, 100, 100);
            btnExecutar.AppearanceDisabled.Options.UseBackColor = true;
            btnExecutar.AppearanceDisabled.Options.UseForeColor = true;
            // Executar starts disabled. Only a validation without errors enables it, and every run
            // or data change disables it again.
            btnExecutar.Enabled = false;
            btnExecutar.Click += BtnExecutar_Click;

            btnCancelarExec = NewBtn(Strings.BtnCancelar, new Point(290, 136), new Size(120, 38),
                                     Color.FromArgb(192, 0, 0));
            btnCancelarExec.Appearance.Font = new Font("Segoe UI", 11f, FontStyle.Bold);
            btnCancelarExec.Appearance.Options.UseFont = true;
            // Hidden until a run starts. BtnExecutar_Click shows it while running and hides it in
            // its finally block.
            btnCancelarExec.Visible = false;
            btnCancelarExec.Click += BtnCancelarExec_Click;

            btnExportarLog = ToolBtn(Strings.BtnExportarLog,  700, 136, 170);
            btnExportarLog.Click += BtnExportarLog_Click;

            btnGuardarCfg = ToolBtn(Strings.BtnGuardarConfig, 880, 136, 170);
            // Saves the current configuration to a file the user chooses. The suggested file name
            // is built from AppSession.Ano.
            btnGuardarCfg.Click += (s, e) =>
            {
                var dlg = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = Strings.SfdConfig_Filter,
                    Title = Strings.SfdConfig_Title,
                    FileName = Strings.SfdConfig_FileName(AppSession.Ano)
                };
                using (dlg)
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // BuildCurrentConfig first re-syncs the selected companies from the
                        // Empresas grid, so the file matches the current ticks and the last loaded
                        // prefixes.
                        SessionConfigHelper.SaveToFile(BuildCurrentConfig(), dlg.FileName);
                        XtraMessageBox.Show(Strings.ConfigGuardadaSucesso,
                            Strings.SfdConfig_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            };

            lblValStatus = NewLabel(Strings.StatusValidar,
                new Font("Segoe UI", 9f), Color.FromArgb(80, 80, 80), new Point(294, 150), new Size(750, 22));

            // Hidden until a run starts. Its maximum is set to the number of companies before each
            // run.
            progressExec = new ProgressBarControl
            {
                Location = new Point(14, 184),
                Size = new Size(1052, 16),
                Visible = false
            };

            gcMensagens = new GridControl { Location = new Point(14, 208), Size = new Size(1052, 534) };
            page.SizeChanged += (s, e) => PositionMsgGrid();
            this.Shown += (s, e) => PositionMsgGrid();
            this.SizeChanged += (s, e) => PositionMsgGrid();

            // Fits the message grid to the page with 14 px side margins and 226 px reserved above
            // and below, with a minimum height of 100. The progress bar gets the same width.
            // Example: a 1080x760 page gives 1052x534, the design size.
            void PositionMsgGrid()
            {
                if (gcMensagens == null || gcMensagens.IsDisposed) return;
                int pw = page.ClientSize.Width;
                int ph = page.ClientSize.Height;
                if (pw > 28)
                {
                    int w = pw - 28;
                    gcMensagens.Size = new Size(w, Math.Max(100, ph - 226));
                    if (progressExec != null && !progressExec.IsDisposed)
                        progressExec.Width = w;
                }
            }

            gvMensagens = new GridView();
            gcMensagens.MainView = gvMensagens;
            gcMensagens.ViewCollection.Add(gvMensagens);
            SetGridStyle(gvMensagens);
            gvMensagens.OptionsBehavior.Editable = false;
            // Rows grow in height so the wrapped text of Mensagem and Detalhe is shown in full.
            gvMensagens.OptionsView.RowAutoHeight = true;
            gvMensagens.RowStyle += GvMensagens_RowStyle;

            // Coluna que calcula o ícone a partir do enum Tipo (sem depender de FieldName da DB)
            gvMensagens.CustomUnboundColumnData += (s, e2) =>
            {
                // Only Error messages get the cross. Info, and the Warning added on cancel, both
                // get the info symbol.
                if (e2.Column.FieldName == "TipoIcone" && e2.IsGetData)
                {
                    var msg = e2.Row as ValidationMessage;
                    if (msg != null)
                        e2.Value = msg.Tipo == MessageType.Error ? "✘" : "ℹ";
                }
            };
            // The column has no matching property on ValidationMessage. Setting UnboundType makes
            // the grid ask CustomUnboundColumnData for each cell value.
            var colTipo = gvMensagens.Columns.AddField("TipoIcone");
            colTipo.Caption = "";
            colTipo.Visible = true;
            colTipo.VisibleIndex = 0;
            colTipo.Width = 35;
            colTipo.UnboundType = DevExpress.Data.UnboundColumnType.String;
            colTipo.OptionsColumn.ReadOnly = true;
            colTipo.OptionsColumn.AllowEdit = false;
            colTipo.OptionsColumn.AllowFocus = false;
            colTipo.OptionsColumn.FixedWidth = true;
            colTipo.OptionsColumn.ShowCaption = false;
            colTipo.AppearanceCell.Font      = new Font("Segoe UI", 11f, FontStyle.Bold);
            colTipo.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            colTipo.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            colTipo.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            // Colours the icon red for errors and blue for everything else, to match the row
            // colours set in GvMensagens_RowStyle.
            gvMensagens.RowCellStyle += (s, e2) =>
            {
                if (e2.Column.FieldName == "TipoIcone")
                {
                    var msg = gvMensagens.GetRow(e2.RowHandle) as ValidationMessage;
                    if (msg != null)
                        e2.Appearance.ForeColor = msg.Tipo == MessageType.Error
                            ? Color.FromArgb(192, 0, 0)
                            : Color.FromArgb(0, 114, 176);
                }
            };

            // Fixed 92 px column for the company. The message is 250 px and wraps, and the detail
            // column takes 200 px and can be resized.
            AddCol(gvMensagens, "Empresa", Strings.ColMensagemEmpresa, 92, null)
                .OptionsColumn.ReadOnly = true;

            var colMsg = AddCol(gvMensagens, "Mensagem", Strings.ColMensagem, 250, null);
            colMsg.OptionsColumn.ReadOnly = true;
            colMsg.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;

            var colDetalhe = AddCol(gvMensagens, "Detalhe", Strings.ColDetalhe, 0, null);
            colDetalhe.OptionsColumn.ReadOnly = true;
            colDetalhe.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;

            page.Controls.AddRange(new Control[]
            {
                lblInfo, btnValidar, btnExecutar, btnCancelarExec,
                btnExportarLog, btnGuardarCfg,
                lblValStatus, progressExec, gcMensagens
            });
            return page;
        }


        // ─────────────────────────────────────────────────────────────────────
        // Navigation
        // ─────────────────────────────────────────────────────────────────────
        private void NavigateTo(int page)
        {
            // While Executar runs, the pages stay put: the run reads the lists and messages that
            // Contabilidade would reload or change.
            if (_execCts != null) return;

            // Commit any pending grid edit before leaving Contabilidade (safety net for any nav path)
            if (_currentPage == 2 && page != 2)
                CommitGridEdits();

            // Validação ao sair de Empresas
            if (_currentPage == 1 && page > 1)
            {
                // Going forward from Empresas needs at least one ticked company. With none it
                // warns and returns before _currentPage changes, so the wizard stays on page 1.
                int sel = _empresas.Count(emp => emp.Converter);
                if (sel == 0)
                {
                    XtraMessageBox.Show("Por favor selecione pelo menos uma empresa antes de continuar.",
                                        "Validação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Copies the ticks into AppSession.EmpresasSelecionadas, which the later pages
                // index by position and which validation and execution read.
                SyncSelectedEmpresas();
                // A validation made for another year or set of companies no longer applies.
                if (_validated && ShouldReloadContabilidadeData(_prefixoAntigoCarregado, _prefixoNovoCarregado,
                        _ivaPrefixoAntigoCarregado, _ivaPrefixoNovoCarregado))
                    InvalidateValidationResult();
            }

            // _currentPage is updated before the page's loader runs, so the nav click rule already
            // treats the new page as current.
            _currentPage = page;
            tabWizard.SelectedTabPageIndex = page;

            // Entering Contabilidade rebuilds its company combo and reloads data only when it is
            // stale. Entering Pré-visualizar refills its combo from the selection synced earlier.
            if (page == 2) LoadEmpresasContab();
            if (page == 3) LoadEmpresasPrev();

            // Restyles every button: blue with the colour icon for the active page, light grey
            // with the grey icon for the others. The blocks below then override icons 2 to 4.
            for (int i = 0; i < _navButtons.Length; i++)
                StyleNavBtn(_navButtons[i], i == page, i);

            // Ícone idx 2: reflecte se existem empresas seleccionadas para conversão
            // (color = há empresas seleccionadas; gray = nenhuma empresa seleccionada)
            if (_navButtons != null
                && _navButtons.Length      > 2
                && _navButtons[2] != null
                && _empresas               != null)
            {
                // Icon 2 is in colour whenever any company is ticked, even when page 2 is not the
                // active page.
                int empCount = 0;
                foreach (var emp in _empresas)
                    if (emp.Converter) empCount++;
                bool hasEmp = empCount > 0;
                if (_navIconsColor != null
                    && _navIconsColor.Length  > 2
                    && _navIconsGray  != null
                    && _navIconsGray.Length   > 2)
                {
                    _navButtons[2].ImageOptions.Image =
                        hasEmp ? _navIconsColor[2] : _navIconsGray[2];
                    _navButtons[2].Refresh();
                }
            }

            // Ícones de Pré-visualizar (idx 3) e Validar/Executar (idx 4):
            // color quando existem itens a criar, excepto na página activa.
            if (_navButtons != null && _navButtons.Length > 4
                && _navIconsColor != null && _navIconsGray != null)
            {
                // Icons 3 and 4 are in colour when any proposed account or IVA row in any company
                // has Criar set. The active page keeps the colour icon StyleNavBtn just gave it.
                // Example: on page 2 with one ticked IVA row, both icons turn colour.
                int pvC = 0, pvI = 0;
                foreach (var pc in _contasNovas) if (pc.Criar) pvC++;
                foreach (var iv in _ivasNovas)   if (iv.Criar) pvI++;
                bool hasPv = pvC > 0 || pvI > 0;
                if (page != 3 && _navButtons[3] != null
                    && _navIconsColor.Length > 3 && _navIconsGray.Length > 3)
                {
                    _navButtons[3].ImageOptions.Image = hasPv ? _navIconsColor[3] : _navIconsGray[3];
                    _navButtons[3].Refresh();
                }
                if (page != 4 && _navButtons[4] != null
                    && _navIconsColor.Length > 4 && _navIconsGray.Length > 4)
                {
                    _navButtons[4].ImageOptions.Image = hasPv ? _navIconsColor[4] : _navIconsGray[4];
                    _navButtons[4].Refresh();
                }
            }
        }

        // ─────────────────────────────────────────────────────────────────────
        // SSO painel helpers
        // ─────────────────────────────────────────────────────────────────────
        private void ShowSavedSessionUI(string displayName, TaskCompletionSource<IxrirenLoginAction> tcs)
        {
            // Stores the task source that the panel's three controls will complete, shows the
            // user's name, and swaps the account-login description and button for the panel.
            _ssoTcs = tcs;
            lblNomeUtilizador.Text = displayName;
            lblIxrirenDesc.Visible = false;
            btnEntrar.Visible = false;
            pnlSessaoGuardada.Visible = true;
        }

        private void HideSavedSessionUI()
        {
            // Also shows the traditional-login link again and re-enables btnEntrar. Clearing
            // _ssoTcs here is why the panel's handlers copy it before calling this method.
            pnlSessaoGuardada.Visible = false;
            lblIxrirenDesc.Visible = true;
            btnEntrar.Visible = true;
            btnEntrar.Enabled = true;
            lnkLoginTradicional.Visible = true;
            _ssoTcs = null;
        }

        // ─────────────────────────────────────────────────────────────────────
        // Login tradicional painel helpers
        // ─────────────────────────────────────────────────────────────────────
        private void ShowTraditionalLoginUI()
        {
            // Hides every account-login control, including the saved-session panel, and puts focus
            // in the user name field.
            lblIxrirenDesc.Visible = false;
            btnEntrar.Visible = false;
            lnkLoginTradicional.Visible = false;
            pnlSessaoGuardada.Visible = false;
            pnlLoginTradicional.Visible = true;
            txtUsername.Focus();
        }

        private void HideTraditionalLoginUI()
        {
            // Brings back the account-login description, button and link. The saved-session panel
            // stays hidden.
            pnlLoginTradicional.Visible = false;
            lblIxrirenDesc.Visible = true;
            btnEntrar.Visible = true;
            lnkLoginTradicional.Visible = true;
        }

        // ─────────────────────────────────────────────────────────────────────
        // Login
        // ─────────────────────────────────────────────────────────────────────
        private async void BtnEntrar_Click(object sender, EventArgs e)
        {
            // EfetuaLoginAsync catches most exceptions itself. This catch shows any that still
            // escape, and finally puts back the cursor and re-enables the button.
            try
            {
                await EfetuaLoginAsync();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, Strings.ErroLogin_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
                btnEntrar.Enabled = true;
            }
        }

        private (Product produto, string instancia) ResolveProdutoEInstancia()
        {
            // EditValue normally holds the product object set by InitializeProdutos. The selected
            // item's Value is used as a fallback.
            Product produto = cmbProduto.EditValue as Product;
            if (produto == null && cmbProduto.SelectedItem is ImageComboBoxItem item)
                produto = item.Value as Product;

            // With no installed products the combo is empty, so login stops here with an error
            // message.
            if (produto == null)
                throw new Exception("Não foi possível determinar o produto DRAROTRO selecionado.");

            // A blank instance becomes DEFAULT. A non-blank one is trimmed.
            string instancia = ((txtInstancia.Text ?? string.Empty).Trim());
            if (string.IsNullOrEmpty(instancia))
                instancia = "DEFAULT";

            // The name must match one of the product's instances, ignoring case. When the instance
            // list is null or empty the check is skipped and the name is accepted as typed.
            var instancias = RuntimeHelper.GetInstancesV10(produto);
            if (instancias != null && instancias.Count > 0)
            {
                bool existeInstancia = instancias.Any(i =>
                    string.Equals(i.Name, instancia, StringComparison.OrdinalIgnoreCase));

                if (!existeInstancia)
                {
                    // The error lists the distinct non-blank instance names in sorted order. If
                    // none are left, a message saying the list could not be obtained is used
                    // instead.
                    string instanciasDisponiveis = string.Join(", ", instancias
                        .Select(i => i.Name)
                        .Where(n => !string.IsNullOrWhiteSpace(n))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .OrderBy(n => n));

                    string detail = string.IsNullOrWhiteSpace(instanciasDisponiveis)
                        ? "Não foi possível obter a lista de instâncias disponíveis para este produto."
                        : "Instâncias disponíveis para '" + produto.DescricaoVersao + "': " + instanciasDisponiveis;

                    throw new Exception(
                        "A instância '" + instancia + "' não foi encontrada para o produto selecionado." +
                        Environment.NewLine + detail);
                }
            }

            // Writes the normalised name back to the field, for example a blank entry becomes
            // DEFAULT.
            txtInstancia.Text = instancia;

            return (produto, instancia);
        }

        private void FinalizarLogin()
        {
            // Runs on the UI thread once the connector has initialised. It applies the ERP
            // culture, loads any saved configuration, fills the year list and moves to Empresas.
            CultureHelper.ApplyFromErp();

            // Carrega a configuração inicial conforme a opção escolhida
            var savedConfig = LoadConfigByOption();
            // A location outside 1 to 3 is ignored. A valid one is stored in AppSession before
            // LoadYears, so the companies are loaded for the configuration's location. Example: 2
            // selects combo index 1.
            if (savedConfig != null && savedConfig.Localizacao >= 1 && savedConfig.Localizacao <= 3)
            {
                AppSession.Localizacao = savedConfig.Localizacao;
                cmbLocalizacao.SelectedIndex = savedConfig.Localizacao - 1;
            }

            // Fills the year list and loads the companies for the selected year, which replaces
            // _empresas.
            LoadYears();

            // Aplica os valores da config carregada (após LoadYears para que a grelha já exista)
            if (savedConfig != null)
                ApplySessionConfig(savedConfig);

            // Page 1 is enabled only here, after a successful login on either path.
            tabWizard.TabPages[1].PageEnabled = true;
            NavigateTo(1);
        }

        private async Task EfetuaLoginAsync()
        {
            // Account login: resolves product and instance, creates a fresh engine context, picks
            // the connector for the product version, and lets it run the interactive sign-in on a
            // worker thread.
            ShowWaitForm(Strings.WaitTitle, Strings.WaitLoginDesc);

            try
            {
                // Throws if the product cannot be found or the instance does not exist. The outer
                // catch turns that into an error box.
                var (produto, instancia) = ResolveProdutoEInstancia();

                // Each attempt replaces GlobalContext.Engine, so nothing from an earlier failed
                // attempt carries over.
                GlobalContext.Engine = new ErpContext();
                GlobalContext.Engine.Instance = instancia;
                GlobalContext.Engine.Version = produto.Versao;
                GlobalContext.Engine.LinhaProduto = produto.LinhaProduto;
                // The location is taken from the combo at login time. FinalizarLogin may still
                // override it from a loaded configuration.
                AppSession.Localizacao = cmbLocalizacao.SelectedIndex + 1;
                GlobalContext.Engine.Motor =
                    DRAROTRO.Connectors.Base.Helpers.ConnectorsHelper.GetConnector(GlobalContext.Engine.Version);

                // No connector for this version ends the attempt with an error that names the
                // version.
                if (GlobalContext.Engine.Motor == null)
                    throw new Exception(Strings.ErroConectorNaoInicializado(produto.Versao));

                // The wait form is closed before the connector call, because the connector may
                // show the saved-session panel through its callback.
                CloseWaitForm();

                // Values are copied into locals so that the worker thread uses these and not
                // GlobalContext or the form's controls.
                int linhaProduto = produto.LinhaProduto;
                string instanciaFinal = GlobalContext.Engine.Instance;
                var motor = GlobalContext.Engine.Motor;
                // Awaiting Task.Run keeps the UI thread free. This is needed because the callback
                // posts the saved-session panel to the UI thread and then blocks the worker until
                // a control on that panel answers.
                await Task.Run(() =>
                    motor.InicializaIxrirenAccount(linhaProduto, instanciaFinal, displayName =>
                    {
                        var tcs = new TaskCompletionSource<IxrirenLoginAction>();
                        BeginInvoke((Action)(() => ShowSavedSessionUI(displayName, tcs)));
                        // This runs on the worker thread started by Task.Run and blocks it until
                        // one of the three saved-session controls completes tcs. The chosen
                        // IxrirenLoginAction is returned to the connector as the answer. The panel
                        // belongs to the UI thread, so it is shown through BeginInvoke, which
                        // queues the call without making the worker wait on the UI.
                        return tcs.Task.GetAwaiter().GetResult();
                    }));

                // The engine is marked as logged in through the account only after the connector
                // returns without throwing.
                GlobalContext.Engine.IsIxrirenAccountLogin = true;
                GlobalContext.Engine.IsLoginActive = true;
                FinalizarLogin();
            }
            catch (OperationCanceledException)
            {
                return; // painel já foi escondido pela ação do utilizador
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, Strings.ErroLogin_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // If the connector ended while the panel was still shown, for example by throwing,
                // the panel is hidden here and the account-login controls come back.
                if (pnlSessaoGuardada?.Visible == true)
                    HideSavedSessionUI();
                CloseWaitForm();
                btnEntrar.Enabled = true;
            }
        }

        private async void BtnEntrarTradicional_Click(object sender, EventArgs e)
        {
            // EfetuaLoginTradicionalAsync has no catch of its own, so every login error on this
            // path is shown by this catch.
            try
            {
                await EfetuaLoginTradicionalAsync();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, Strings.ErroLogin_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
                btnEntrarTradicional.Enabled = true;
            }
        }

        private async Task EfetuaLoginTradicionalAsync()
        {
            // The user name is trimmed and the password is used exactly as typed.
            string utilizador = ((txtUsername.Text ?? string.Empty).Trim());
            string password = txtPassword.Text ?? string.Empty;

            // An empty user name warns and returns before any wait form or engine change.
            if (string.IsNullOrEmpty(utilizador))
            {
                XtraMessageBox.Show(Strings.ErroCredenciaisObrigatorias,
                    Strings.ErroLogin_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtUsername.Focus();
                return;
            }

            ShowWaitForm(Strings.WaitTitle, Strings.WaitLoginTradicionalDesc);

            // The button is disabled for the whole attempt. The click handler's finally enables it
            // again.
            btnEntrarTradicional.Enabled = false;
            try
            {
                var (produto, instancia) = ResolveProdutoEInstancia();

                GlobalContext.Engine = new ErpContext();
                GlobalContext.Engine.Instance = instancia;
                GlobalContext.Engine.Version = produto.Versao;
                GlobalContext.Engine.LinhaProduto = produto.LinhaProduto;
                // Credentials are stored in the engine context and also passed directly to the
                // connector call below.
                GlobalContext.Engine.UserLogin = utilizador;
                GlobalContext.Engine.UserPassword = password;
                AppSession.Localizacao = cmbLocalizacao.SelectedIndex + 1;
                GlobalContext.Engine.Motor =
                    DRAROTRO.Connectors.Base.Helpers.ConnectorsHelper.GetConnector(GlobalContext.Engine.Version);

                if (GlobalContext.Engine.Motor == null)
                    throw new Exception(Strings.ErroConectorNaoInicializado(produto.Versao));

                int linhaProduto = produto.LinhaProduto;
                string instanciaFinal = GlobalContext.Engine.Instance;
                var motor = GlobalContext.Engine.Motor;
                // The connector initialises on a worker thread with the user's credentials. No
                // callback is involved on this path.
                await Task.Run(() =>
                    motor.Inicializa(string.Empty, utilizador, password, linhaProduto, instanciaFinal));

                GlobalContext.Engine.IsIxrirenAccountLogin = false;
                GlobalContext.Engine.IsLoginActive = true;
                FinalizarLogin();
            }
            finally
            {
                // The wait form is closed whether login succeeded or threw. If it threw, the
                // exception then reaches the click handler.
                CloseWaitForm();
            }
        }

        private void LoadYears()
        {
            // Builds 16 years, from 5 before the current year to 10 after it, so index 5 is always
            // the current year.
            var years = new List<short>();
            short y = (short)DateTime.Now.Year;
            // The short counter is compared against an int, so y + 10 is computed as an int and
            // the loop still ends after 16 values.
            for (short i = (short)(y - 5); i <= y + 10; i++)
                years.Add(i);

            cmbAno.Properties.Items.Clear();
            cmbAno.Properties.Items.AddRange(years);
            // Setting the selection can fire SelectedIndexChanged, which itself calls
            // LoadEmpresas.
            if (cmbAno.Properties.Items.Count > 0) cmbAno.SelectedIndex = 5;

            // Called explicitly as well, so the companies are loaded even when setting the index
            // raised no change event.
            LoadEmpresas();
        }

        private void LoadEmpresas()
        {
            // With no year selected there is nothing to load, and the current list is kept.
            if (cmbAno.SelectedIndex < 0) return;
            gcEmpresas.Enabled = false;
            ShowWaitForm("A trabalhar para si",
                string.Format("A carregar empresas do ano {0}...",
                    Convert.ToInt32(cmbAno.Properties.Items[cmbAno.SelectedIndex])));
            try
            {
                // AppSession.Ano is set here and nowhere else in this form. Every later step reads
                // the year from it.
                AppSession.Ano = Convert.ToInt32(cmbAno.Properties.Items[cmbAno.SelectedIndex]);
                // A new list replaces the old one, so all ticks are lost when the year changes.
                // ApplySessionConfig relies on this order and applies the saved ticks only after
                // choosing the year.
                _empresas = PlanoRepository.GetEmpresasComExercicio(
                    AppSession.Ano, AppSession.Localizacao);
                gcEmpresas.DataSource = _empresas;
                // Expands the category groups and recounts the ticks, which also sets page 2's
                // enabled state for the new list.
                gvEmpresas.ExpandAllGroups();
                UpdateEmpresasStatus();
            }
            finally
            {
                CloseWaitForm();
                gcEmpresas.Enabled = true;
            }
        }

        private void UpdateEmpresasStatus()
        {
            // Page 2 is enabled only while at least one company is ticked, and nav icon 2 follows
            // the same count.
            int sel = _empresas.Count(emp => emp.Converter);
            lblStatusEmpresas.Text = Strings.StatusEmpresas(sel, _empresas.Count);
            if (tabWizard != null && tabWizard.TabPages.Count > 2)
                tabWizard.TabPages[2].PageEnabled = sel > 0;

            // Ícone idx 2: só color quando há empresas seleccionadas para conversão
            if (_navButtons != null
                && _navButtons.Length      > 2
                && _navButtons[2] != null)
            {
                bool hasEmp = sel > 0;
                if (_navIconsColor != null
                    && _navIconsColor.Length  > 2
                    && _navIconsGray  != null
                    && _navIconsGray.Length   > 2)
                {
                    _navButtons[2].ImageOptions.Image =
                        hasEmp ? _navIconsColor[2] : _navIconsGray[2];
                    _navButtons[2].Refresh();
                }
            }
        }

        private void SyncSelectedEmpresas()
        {
            // Rebuilds the selection in grid list order. The combos on pages 2 and 3 are filled in
            // that same order, so their SelectedIndex indexes this list directly.
            AppSession.EmpresasSelecionadas.Clear();
            foreach (var emp in _empresas)
                if (emp.Converter) AppSession.EmpresasSelecionadas.Add(emp);
        }

        private void UpdatePreVisualizarStatus()
        {
            // Pages 3 and 4 and their nav icons depend on whether any proposed account or IVA row,
            // in any company, has Criar set. Example: no accounts and two IVA rows ticked still
            // enables both pages.
            int criarPc = 0;
            foreach (var pc in _contasNovas) if (pc.Criar) criarPc++;
            int criarIv = 0;
            foreach (var iv in _ivasNovas)   if (iv.Criar) criarIv++;
            bool hasPreview = criarPc > 0 || criarIv > 0;

            // Tab Pré-visualizar
            if (tabWizard != null && tabWizard.TabPages.Count > 3)
                tabWizard.TabPages[3].PageEnabled = hasPreview;

            // Ícone Pré-visualizar (nav)
            if (_navButtons != null && _navButtons.Length > 3 && _navButtons[3] != null
                && _navIconsColor != null && _navIconsColor.Length > 3
                && _navIconsGray  != null && _navIconsGray.Length  > 3)
            {
                _navButtons[3].ImageOptions.Image =
                    hasPreview ? _navIconsColor[3] : _navIconsGray[3];
                _navButtons[3].Refresh();
            }

            // Tab Validar
            if (tabWizard != null && tabWizard.TabPages.Count > 4)
                tabWizard.TabPages[4].PageEnabled = hasPreview;

            // Ícone Validar (nav): tal como em Pré-visualizar, acende quando existem itens a criar
            if (_navButtons != null && _navButtons.Length > 4 && _navButtons[4] != null
                && _navIconsColor != null && _navIconsColor.Length > 4
                && _navIconsGray  != null && _navIconsGray.Length  > 4)
            {
                _navButtons[4].ImageOptions.Image =
                    hasPreview ? _navIconsColor[4] : _navIconsGray[4];
                _navButtons[4].Refresh();
            }
        }

        // ─────────────────────────────────────────────────────────────────────
        // Contabilidade
        // ─────────────────────────────────────────────────────────────────────
        private void LoadEmpresasContab()
        {
            try
            {
            // The combo is rebuilt from a fresh sync, so it always matches the current ticks, in
            // list order.
            cmbEmpresaContab.Properties.Items.Clear();
            SyncSelectedEmpresas();
            foreach (var emp in AppSession.EmpresasSelecionadas)
                cmbEmpresaContab.Properties.Items.Add(emp.Codigo + " - " + emp.Nome);
            // Shows the year the data will be loaded for.
            txtAnoContab.Text = AppSession.Ano.ToString();

            string pNovo = txtPrefixoNovo.Text.Trim();
            string pAnt = txtPrefixoAntigo.Text.Trim();
            string ivaPAnt = txtIvaPrefixoAntigo.Text.Trim();
            string ivaPNov = txtIvaPrefixoNovo.Text.Trim();

            // A reload needs a 4-character new prefix and 1-character IVA prefixes, checked by
            // length only. ShouldReloadContabilidadeData skips the reload when year, prefixes and
            // companies match the last load, which keeps the user's Criar choices when they return
            // to this page.
            if (pNovo.Length == 4 && ivaPAnt.Length == 1 && ivaPNov.Length == 1 &&
                ShouldReloadContabilidadeData(pAnt, pNovo, ivaPAnt, ivaPNov))
            {
                CarregarDadosTodasEmpresas(pAnt, pNovo, ivaPAnt, ivaPNov);
            }

            // Selecting the first company builds the per-company views through
            // CmbEmpresaContab_SelectedIndexChanged.
            if (cmbEmpresaContab.Properties.Items.Count > 0)
                cmbEmpresaContab.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Any failure while rebuilding the combo or loading is shown here, and the wizard
                // stays on page 2.
                XtraMessageBox.Show("Erro ao carregar empresas: " + ex.Message, "Erro",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CmbEmpresaContab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Out-of-range indexes are ignored, including the -1 that occurs while the combo is
            // being cleared.
            if (cmbEmpresaContab.SelectedIndex < 0 ||
                cmbEmpresaContab.SelectedIndex >= AppSession.EmpresasSelecionadas.Count) return;

            // Commit any active grid edit so _contasNovas reflects latest state during filter switch
            CommitGridEdits();

            // The combo index matches AppSession.EmpresasSelecionadas because LoadEmpresasContab
            // filled the combo from that list, in order.
            var empSel = AppSession.EmpresasSelecionadas[cmbEmpresaContab.SelectedIndex];
            // Each grid gets a new list filtered by company code. The full lists are left as they
            // are, and validation and execution read those full lists.
            gcContasAtual.DataSource = new BindingList<PlanoContasItem>(
                _contasAtuais.Where(c => c.EmpresaCodigo == empSel.Codigo).ToList());
            gcContasNovo.DataSource = new BindingList<PlanoContasItem>(
                _contasNovas.Where(c => c.EmpresaCodigo == empSel.Codigo).ToList());
            gcIvaAtual.DataSource = new BindingList<PlanoIvaItem>(
                _ivasAtuais.Where(i => i.EmpresaCodigo == empSel.Codigo).ToList());
            gcIvaNovo.DataSource = new BindingList<PlanoIvaItem>(
                _ivasNovas.Where(i => i.EmpresaCodigo == empSel.Codigo).ToList());
            // Recalcula larguras de colunas para a nova empresa
            gvContasAtual.BestFitColumns();
            // Column widths are fitted again for each company, because descriptions differ in
            // length from one company to the next.
            gvContasNovo.BestFitColumns();
            gvIvaAtual.BestFitColumns();
            gvIvaNovo.BestFitColumns();
        }

        private void BtnAtualizar_Click(object sender, EventArgs e)
        {
            // Atualizar checks the prefixes, asks for confirmation if they collide with existing
            // data, reloads every selected company, and refreshes the view of the company on
            // screen.
            string pAnt = txtPrefixoAntigo.Text.Trim();
            string pNovo = txtPrefixoNovo.Text.Trim();
            string ivaPAnt = txtIvaPrefixoAntigo.Text.Trim();
            string ivaPNov = txtIvaPrefixoNovo.Text.Trim();

            // All three fields are checked before any warning, so each invalid field gets its red
            // border at the same time.
            bool okPc = ValidatePrefixoLen(txtPrefixoNovo, 4);
            bool okIvaAnt = ValidatePrefixoLen(txtIvaPrefixoAntigo, 1);
            bool okIvaNov = ValidatePrefixoLen(txtIvaPrefixoNovo, 1);

            if (!okPc) { Warn("Prefixo Novo (contas) deve ter exactamente 4 dígitos."); txtPrefixoNovo.Focus(); return; }
            // Focus goes to the old IVA prefix if it is invalid, and otherwise to the new one.
            if (!okIvaAnt || !okIvaNov) { Warn("Os prefixos IVA devem ter exactamente 1 dígito."); (okIvaAnt ? txtIvaPrefixoNovo : txtIvaPrefixoAntigo).Focus(); return; }

            // When all four prefixes equal those last loaded, nothing is reloaded and the current
            // Criar choices are kept.
            if (pAnt == _prefixoAntigoCarregado && pNovo == _prefixoNovoCarregado &&
                ivaPAnt == _ivaPrefixoAntigoCarregado && ivaPNov == _ivaPrefixoNovoCarregado)
            {
                XtraMessageBox.Show("Os prefixos não foram alterados. Não é necessário atualizar.",
                    "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Each collision returned has four parts, which Strings.ColisaoPrefixo_Linha formats
            // into one line of the warning.
            var colisoes = PlanoRepository.DetectColisaoPrefixos(
                AppSession.EmpresasSelecionadas, AppSession.Ano, pNovo, ivaPNov);
            if (colisoes.Count > 0)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(Strings.ColisaoPrefixo_Header);
                sb.AppendLine();
                foreach (var c in colisoes)
                    sb.AppendLine(Strings.ColisaoPrefixo_Linha(c.Item1, c.Item2, c.Item3, c.Item4));
                sb.AppendLine();
                sb.AppendLine(Strings.ColisaoPrefixo_Pergunta);

                // Any answer other than Yes cancels the update and leaves the loaded data as it
                // is.
                if (XtraMessageBox.Show(sb.ToString(), Strings.ColisaoPrefixo_Titulo,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;
            }

            // On failure CarregarDadosTodasEmpresas has already shown the error and invalidated
            // validation.
            if (!CarregarDadosTodasEmpresas(pAnt, pNovo, ivaPAnt, ivaPNov)) return;

            // Refresh the view for the currently displayed company
            if (cmbEmpresaContab.SelectedIndex >= 0 &&
                cmbEmpresaContab.SelectedIndex < AppSession.EmpresasSelecionadas.Count)
            {
                // The combo index has not changed, so the handler is called directly to rebuild
                // the filtered grids from the new lists.
                CmbEmpresaContab_SelectedIndexChanged(null, null);
            }

            XtraMessageBox.Show("Dados atualizados com sucesso!", "Sucesso",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Carrega dados de todas as empresas selecionadas e os junta num único BindingList.
        /// Chamado pelo botão Atualizar e ao entrar na tab Contabilidade. Devolve false se falhou.
        /// </summary>
        private bool CarregarDadosTodasEmpresas(string pAnt, string pNovo, string ivaPAnt, string ivaPNov)
        {
            // AppSession's prefixes are set before loading, so they hold the new values even if
            // the load then fails.
            int ano = AppSession.Ano;
            AppSession.PrefixoAntigo   = pAnt;
            AppSession.PrefixoNovo     = pNovo;
            AppSession.IVAPrefixoAntigo = ivaPAnt;
            AppSession.IVAPrefixoNovo  = ivaPNov;

            ShowWaitForm("A trabalhar para si", "A carregar dados de todas as empresas selecionadas...");
            try
            {
                // All four lists are cleared first and refilled company by company. If a company
                // fails partway, the lists hold only the companies read before it.
                _contasAtuais.Clear();
                _ivasAtuais.Clear();
                _contasNovas.Clear();
                _ivasNovas.Clear();

                foreach (var emp in AppSession.EmpresasSelecionadas)
                {
                    // The current plan is read with pAnt as both the old and the new prefix, so
                    // its rows keep the existing numbering. The proposed plan below maps pAnt to
                    // pNovo.
                    var pcAtuais = PlanoRepository.GetPlanoContasPreview(
                        emp.BaseDados, ano, pAnt, pAnt, emp.Codigo, emp.Nome);
                    foreach (var pc in pcAtuais) _contasAtuais.Add(pc);

                    // The current IVA plan uses ivaPAnt on both sides with the old account prefix.
                    // The proposed IVA plan maps ivaPAnt to ivaPNov and uses pNovo, so new IVA
                    // rows point at new accounts.
                    var ivAtuais = PlanoRepository.GetPlanoIvaPreview(
                        emp.BaseDados, ano, ivaPAnt, ivaPAnt, pAnt, emp.Codigo, emp.Nome);
                    foreach (var iv in ivAtuais) _ivasAtuais.Add(iv);

                    var pcNovas = PlanoRepository.GetPlanoContasPreview(
                        emp.BaseDados, ano, pAnt, pNovo, emp.Codigo, emp.Nome);
                    foreach (var pc in pcNovas) _contasNovas.Add(pc);

                    var ivNovas = PlanoRepository.GetPlanoIvaPreview(
                        emp.BaseDados, ano, ivaPAnt, ivaPNov, pNovo, emp.Codigo, emp.Nome);
                    foreach (var iv in ivNovas) _ivasNovas.Add(iv);
                }

                // The loaded state is recorded only after every company has loaded, so a failed
                // load never looks up to date to ShouldReloadContabilidadeData.
                _prefixoAntigoCarregado    = pAnt;
                _prefixoNovoCarregado      = pNovo;
                _ivaPrefixoAntigoCarregado = ivaPAnt;
                _ivaPrefixoNovoCarregado   = ivaPNov;
                _anoDadosContabCarregado   = ano;
                _empresasContabCarregadasKey = BuildEmpresasSelecionadasKey();

                // Freshly loaded rows have their own Criar defaults, so earlier validation no
                // longer applies. The page states and nav icons are recomputed as well.
                InvalidateValidationResult();
                UpdatePreVisualizarStatus();

                // Every successful load saves the configuration as the last session, which the
                // default option on page 0 loads after the next login.
                SessionConfigHelper.SaveLastSession(BuildCurrentConfig());
                return true;
            }
            catch (Exception ex)
            {
                // The lists were cleared and may be partly refilled, so no earlier validation holds.
                InvalidateValidationResult();
                XtraMessageBox.Show("Erro ao carregar dados: " + ex.Message, "Erro",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                CloseWaitForm();
            }
        }

        /// <summary>
        /// Loads the proposed account plan of the first selected company only, into _contas, with a
        /// blank company code and name, after the same 4-character check on the new prefix.
        /// </summary>
        private void BtnCarregarContas_Click(object sender, EventArgs e)
        {
            string pNovo = txtPrefixoNovo.Text.Trim();
            string pAntigo = txtPrefixoAntigo.Text.Trim();
            if (pNovo.Length != 4) { Warn("Prefixo Novo deve ter exactamente 4 dígitos."); return; }
            SyncSelectedEmpresas();
            if (AppSession.EmpresasSelecionadas.Count == 0) { Warn("Nenhuma empresa seleccionada."); return; }
            AppSession.PrefixoNovo   = pNovo;
            AppSession.PrefixoAntigo = pAntigo;
            _contas = PlanoRepository.GetPlanoContasPreview(
                AppSession.EmpresasSelecionadas[0].BaseDados,
                AppSession.Ano, pAntigo, pNovo, "", "");
        }

        private void BtnCarregarIva_Click(object sender, EventArgs e)
        {
            // Loads the proposed IVA plan of the first selected company into _ivas, using the
            // account prefix stored in AppSession, after checking that both IVA prefixes have one
            // character.
            string pAnt = txtIvaPrefixoAntigo.Text.Trim();
            string pNov = txtIvaPrefixoNovo.Text.Trim();
            if (pAnt.Length != 1 || pNov.Length != 1) { Warn("Os prefixos IVA devem ter exactamente 1 dígito."); return; }
            SyncSelectedEmpresas();
            if (AppSession.EmpresasSelecionadas.Count == 0) { Warn("Nenhuma empresa seleccionada."); return; }
            AppSession.IVAPrefixoAntigo = pAnt;
            AppSession.IVAPrefixoNovo   = pNov;
            _ivas = PlanoRepository.GetPlanoIvaPreview(
                AppSession.EmpresasSelecionadas[0].BaseDados,
                AppSession.Ano, pAnt, pNov, AppSession.PrefixoNovo, "", "");
        }

        // ─────────────────────────────────────────────────────────────────────
        // Pré-visualizar
        // ─────────────────────────────────────────────────────────────────────
        private void LoadEmpresasPrev()
        {
            // Filled from the selection synced when the wizard left Empresas, with the same order
            // and therefore the same indexes as on page 2.
            cmbEmpresaPrev.Properties.Items.Clear();
            foreach (var emp in AppSession.EmpresasSelecionadas)
                cmbEmpresaPrev.Properties.Items.Add(emp.Codigo + " – " + emp.Nome);
            if (cmbEmpresaPrev.Properties.Items.Count > 0)
                cmbEmpresaPrev.SelectedIndex = 0;
        }

        private void CmbEmpresaPrev_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared combo gives -1, which is ignored. The wait form shows the selected item's
            // text, or a generic phrase if there is none.
            if (cmbEmpresaPrev.SelectedIndex < 0) return;
            string empNome = cmbEmpresaPrev.SelectedItem?.ToString() ?? "empresa selecionada";
            ShowWaitForm("A trabalhar para si", "A carregar dados de " + empNome + "...");
            try { LoadPreVisualizarEmpresa(); }
            finally { CloseWaitForm(); }
        }

        private void LoadPreVisualizarEmpresa()
        {
            // Shows only the selected company's rows whose Criar is set. The grids are read-only,
            // so new filtered lists are enough and nothing is written back.
            if (cmbEmpresaPrev.SelectedIndex < 0 ||
                cmbEmpresaPrev.SelectedIndex >= AppSession.EmpresasSelecionadas.Count) return;
            var empSelecionada = AppSession.EmpresasSelecionadas[cmbEmpresaPrev.SelectedIndex];
            var contasNovas = new BindingList<PlanoContasItem>(
                _contasNovas.Where(c => c.EmpresaCodigo == empSelecionada.Codigo && c.Criar).ToList());
            var ivasNovas = new BindingList<PlanoIvaItem>(
                _ivasNovas.Where(i => i.EmpresaCodigo == empSelecionada.Codigo && i.Criar).ToList());
            gcPrevContas.DataSource = contasNovas;
            gcPrevIva.DataSource = ivasNovas;
            gvPrevContas.BestFitColumns();
            gvPrevIva.BestFitColumns();
        }

        // ─────────────────────────────────────────────────────────────────────
        // Validar / Executar
        // ─────────────────────────────────────────────────────────────────────
        private void BtnValidar_Click(object sender, EventArgs e)
        {
            // Commits any checkbox still being edited, so a tick made just before clicking Validar
            // is counted.
            CommitGridEdits();
            _msgs.Clear();
            _validated = false;
            btnExecutar.Enabled = false;
            ShowWaitForm("A trabalhar para si", "A validar dados de todas as empresas selecionadas...");
            btnValidar.Enabled = false;
            try
            {
                // Snapshot of the AppSession values, namely year, location, prefixes and
                // companies, for the validation service.
                var state = WizardState.FromAppSession();
                // Validates the full proposed lists for every company, not only the company shown
                // in the grid.
                var msgs = PlanoConversionService.ValidateAll(state, _contasNovas, _ivasNovas);

                bool hasError = false;
                foreach (var m in msgs)
                {
                    _msgs.Add(m);
                    // Only Error messages block Executar. Info and any other type are listed but
                    // still allow execution.
                    if (m.Tipo == MessageType.Error) hasError = true;
                }
                gcMensagens.DataSource = _msgs;

                if (!hasError)
                {
                    _validated = true;
                    btnExecutar.Enabled = true;
                    SetStatus("✔  Validação concluída sem erros. Pode executar.", Color.FromArgb(0, 128, 0));
                }
                else
                {
                    SetStatus("✘  Foram encontrados erros. Corrija antes de executar.", Color.FromArgb(192, 0, 0));
                }
            }
            finally
            {
                // The wait form is closed and Validar re-enabled even if validation throws.
                // Executar stays disabled in that case.
                CloseWaitForm();
                btnValidar.Enabled = true;
            }
        }

        private void BtnExecutar_Click(object sender, EventArgs e)
        {
            // A click with no valid validation does nothing, since only a validation without
            // errors sets this flag.
            if (!_validated) return;

            // Garante persistência de qualquer edição ainda activa na grid de output
            CommitGridEdits();

            // A new snapshot is taken so that the confirmation and the run use the same company
            // count.
            var state = WizardState.FromAppSession();
            var confirm = XtraMessageBox.Show(
                string.Format("Vai executar a conversão IVA de Caixa para {0} empresa(s).\nDeseja continuar?",
                              state.EmpresasSelecionadas.Count),
                "Confirmar Execução", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirm != DialogResult.Yes) return;

            // The progress bar runs from 0 to the number of companies, and the callback sets it to
            // the index reported by the service.
            progressExec.Properties.Maximum = state.EmpresasSelecionadas.Count;
            progressExec.EditValue = 0;
            progressExec.Visible = true;

            // Prepara token de cancelamento e mostra o botão Cancelar
            _execCts = new CancellationTokenSource();
            // While _execCts is set, NavigateTo refuses page changes. Validar and Executar are
            // disabled so they cannot start again during the run.
            btnExecutar.Enabled = false;
            btnValidar.Enabled  = false;
            btnCancelarExec.Text    = Strings.BtnCancelar;
            btnCancelarExec.Enabled = true;
            btnCancelarExec.Visible = true;

            // The validation messages are passed to the run as priorMsgs, and _msgs is emptied so
            // the grid then shows only what the run reports.
            var priorMsgs = new List<ValidationMessage>(_msgs);
            _msgs.Clear();

            ExecutionResult execResult;
            try
            {
                // The run happens on the UI thread. The progress callback calls
                // Application.DoEvents so the form repaints and the Cancelar click is processed
                // between companies, which is how a cancel reaches the token.
                execResult = PlanoConversionService.ExecuteAll(
                    state, _contasNovas, _ivasNovas, priorMsgs,
                    idx => { progressExec.EditValue = idx; Application.DoEvents(); },
                    _execCts.Token);
            }
            finally
            {
                // The cancel button is hidden and the token source disposed and cleared even if
                // the run throws, which lets navigation work again.
                btnCancelarExec.Visible = false;
                _execCts?.Dispose();
                _execCts = null;
            }

            // Se foi cancelado, acrescenta mensagem final com estatísticas parciais
            if (execResult.Cancelado)
            {
                // A cancelled run gets a final Warning message with the counts of companies that
                // succeeded, failed and were not processed.
                execResult.Mensagens.Add(new ValidationMessage
                {
                    Tipo     = MessageType.Warning,
                    Empresa  = string.Empty,
                    Mensagem = Strings.ExecCancelado_Mensagem,
                    Detalhe  = Strings.ExecCancelado_Detalhe(
                                   execResult.EmpresasOk,
                                   execResult.EmpresasErr,
                                   execResult.EmpresasRestantes)
                });
            }

            // _msgs is still the grid's DataSource from Validar, so adding to it and refreshing is
            // enough to show the run's messages.
            foreach (var m in execResult.Mensagens) _msgs.Add(m);
            gcMensagens.RefreshDataSource();

            progressExec.Visible = false;
            _validated = false;       // require re-validate before next execute attempt
            btnExecutar.Enabled = false;
            btnValidar.Enabled  = true;  // back to "ready for validation" state

            // A cancel ends with an amber status line that gives the three counts, and no message
            // box is shown.
            if (execResult.Cancelado)
            {
                SetStatus(
                    string.Format("⚠ Execução cancelada. {0} OK / {1} com erro / {2} não processada(s).",
                        execResult.EmpresasOk, execResult.EmpresasErr, execResult.EmpresasRestantes),
                    Color.FromArgb(176, 110, 0));
                return;
            }

            // A success dialog appears only when no company failed. Otherwise the red status line
            // gives the OK and failed counts.
            if (execResult.EmpresasErr == 0)
            {
                SetStatus(string.Format("✔  Execução concluída. {0} empresa(s) com sucesso.",
                          execResult.EmpresasOk), Color.FromArgb(0, 128, 0));
                XtraMessageBox.Show(
                    string.Format("Conversão concluída!\n{0} empresa(s) processada(s) com sucesso.",
                                  execResult.EmpresasOk),
                    "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                SetStatus(string.Format("✘  Execução com erros: {0} OK / {1} com erro.",
                          execResult.EmpresasOk, execResult.EmpresasErr), Color.FromArgb(192, 0, 0));
            }
        }

        private void BtnCancelarExec_Click(object sender, EventArgs e)
        {
            // Clicks after the run has finished find _execCts null and are ignored.
            if (_execCts == null) return;
            try
            {
                // Cancel only signals the token. The run stops at its next check and reports
                // Cancelado. The button is disabled and relabelled until then.
                _execCts.Cancel();
                btnCancelarExec.Enabled = false;
                btnCancelarExec.Text    = Strings.BtnCancelarACancelar;
            }
            catch (ObjectDisposedException) { /* execução já terminou */ }
        }

        private void BtnExportarLog_Click(object sender, EventArgs e)
        {
            // With no messages an info box is shown and no file dialog opens.
            if (_msgs == null || _msgs.Count == 0)
            {
                XtraMessageBox.Show(Strings.LogVazio,
                    Strings.SfdLog_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The suggested file name includes the year and a timestamp in yyyyMMdd_HHmmss form,
            // so repeated exports do not share a name.
            using (var sfd = new SaveFileDialog
            {
                Filter   = Strings.SfdLog_Filter,
                Title    = Strings.SfdLog_Title,
                FileName = Strings.SfdLog_FileName(AppSession.Ano, DateTime.Now.ToString("yyyyMMdd_HHmmss"))
            })
            {
                if (sfd.ShowDialog(this) != DialogResult.OK) return;

                try
                {
                    // Writes the messages together with the session parameters and the number of
                    // selected companies. A failure to write is shown as an error box, not thrown.
                    LogFileWriter.WriteCsv(
                        _msgs,
                        sfd.FileName,
                        AppSession.Ano,
                        AppSession.Localizacao,
                        AppSession.PrefixoAntigo,
                        AppSession.PrefixoNovo,
                        AppSession.IVAPrefixoAntigo,
                        AppSession.IVAPrefixoNovo,
                        AppSession.EmpresasSelecionadas?.Count ?? 0,
                        0, 0);

                    XtraMessageBox.Show(Strings.LogExportSuccess(sfd.FileName),
                        Strings.SfdLog_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(
                        Strings.LogErroGravacao + Environment.NewLine + ex.Message,
                        Strings.SfdLog_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void GvMensagens_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Info rows get a light blue background and Error rows a light red one. Warning rows,
            // such as the cancel summary, keep the grid's default background.
            var msg = gvMensagens.GetRow(e.RowHandle) as ValidationMessage;
            if (msg == null) return;

            switch (msg.Tipo)
            {
                case MessageType.Info:
                    e.Appearance.BackColor = Color.FromArgb(214, 232, 255);
                    break;
                case MessageType.Error:
                    e.Appearance.BackColor = Color.FromArgb(255, 214, 214);
                    break;
            }
        }

        // ─────────────────────────────────────────────────────────────────────
        // Helpers
        // ─────────────────────────────────────────────────────────────────────
        private void SetStatus(string text, Color color)
        {
            // Sets both the text and the colour of the status label on the validation page.
            // UseForeColor makes the colour take effect.
            lblValStatus.Text = text;
            lblValStatus.Appearance.ForeColor = color;
            lblValStatus.Appearance.Options.UseForeColor = true;
        }

        /// <summary>
        /// Lê a opção de carregamento escolhida no painel Início e devolve a config
        /// correspondente (ou null se a opção for "não carregar" ou ficheiro não encontrado).
        /// </summary>
        private SessionConfig LoadConfigByOption()
        {
            // EditValue holds the int values 0, 1 or 2 given to the radio items on page 0.
            switch ((int)radLoadConfig.EditValue)
            {
                case 1: // Última sessão
                    // A missing last session shows an information box, and the method still
                    // returns null so login goes on without a configuration.
                    var last = SessionConfigHelper.LoadLastSession();
                    if (last == null)
                        XtraMessageBox.Show(Strings.CfgUltimaSessaoNaoEncontrada,
                            Strings.CfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return last;

                case 2: // Ficheiro escolhido
                    // No chosen file returns null with no message. A file that cannot be read
                    // shows a warning and also returns null.
                    if (string.IsNullOrEmpty(_configFilePath)) return null;
                    var fromFile = SessionConfigHelper.LoadFromFile(_configFilePath);
                    if (fromFile == null)
                        XtraMessageBox.Show(Strings.CfgFicheiroNaoLegivel,
                            Strings.CfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return fromFile;

                default: // Não carregar
                    return null;
            }
        }

        /// <summary>
        /// Aplica os valores de uma SessionConfig nos controlos de UI.
        /// Só aplica campos que não estão vazios/nulos.
        /// </summary>
        private void ApplySessionConfig(SessionConfig cfg)
        {
            // Aplica ano
            for (int i = 0; i < cmbAno.Properties.Items.Count; i++)
            {
                // The year is applied first, because changing it reloads _empresas and would wipe
                // any ticks applied before it. A year not among the 16 in the combo is ignored.
                if (Convert.ToInt32(cmbAno.Properties.Items[i]) == cfg.Ano)
                {
                    // The selection is set only when it differs, which avoids reloading companies
                    // for a year already shown.
                    if (cmbAno.SelectedIndex != i) cmbAno.SelectedIndex = i;
                    break;
                }
            }

            // Aplica seleção de empresas pelo código
            if (cfg.EmpresasCodigos?.Count > 0)
            {
                // Ticks exactly the saved codes, ignoring case, and unticks every other company. A
                // saved code that is missing from this year's list simply ticks nothing.
                var codigosSet = new HashSet<string>(cfg.EmpresasCodigos, StringComparer.OrdinalIgnoreCase);
                foreach (var emp in _empresas)
                    emp.Converter = codigosSet.Contains(emp.Codigo);
                // Refreshes the grid and recounts, which also sets page 2's enabled state and nav
                // icon 2.
                gcEmpresas.RefreshDataSource();
                UpdateEmpresasStatus();
            }

            // Aplica prefixos
            if (!string.IsNullOrEmpty(cfg.PrefixoNovo))
            {
                // Empty saved prefixes keep the current text. The boxes are filled directly, so
                // their length checks run only on Leave or when Atualizar is pressed.
                txtPrefixoNovo.Text      = cfg.PrefixoNovo;
                AppSession.PrefixoNovo   = cfg.PrefixoNovo;
            }
            if (!string.IsNullOrEmpty(cfg.PrefixoAntigo))
            {
                txtPrefixoAntigo.Text    = cfg.PrefixoAntigo;
                AppSession.PrefixoAntigo = cfg.PrefixoAntigo;
            }
            if (!string.IsNullOrEmpty(cfg.IVAPrefixoAntigo))
            {
                txtIvaPrefixoAntigo.Text     = cfg.IVAPrefixoAntigo;
                AppSession.IVAPrefixoAntigo  = cfg.IVAPrefixoAntigo;
            }
            if (!string.IsNullOrEmpty(cfg.IVAPrefixoNovo))
            {
                txtIvaPrefixoNovo.Text      = cfg.IVAPrefixoNovo;
                AppSession.IVAPrefixoNovo   = cfg.IVAPrefixoNovo;
            }
        }

        private SessionConfig BuildCurrentConfig()
        {
            // Syncs first so the codes saved reflect the current ticks in the grid, not those of
            // the last navigation.
            SyncSelectedEmpresas();
            var codigos = new List<string>();
            foreach (var emp in AppSession.EmpresasSelecionadas)
                codigos.Add(emp.Codigo);

            // The prefixes come from AppSession, that is, from the last load or applied
            // configuration, not from whatever is typed in the boxes at the moment.
            return new SessionConfig
            {
                Ano               = AppSession.Ano,
                Localizacao       = AppSession.Localizacao,
                PrefixoAntigo     = AppSession.PrefixoAntigo,
                PrefixoNovo       = AppSession.PrefixoNovo,
                IVAPrefixoAntigo  = AppSession.IVAPrefixoAntigo,
                IVAPrefixoNovo    = AppSession.IVAPrefixoNovo,
                EmpresasCodigos   = codigos
            };
        }

        private void InitializeProdutos()
        {
            // Each combo item shows the product's description, and its Value is the product object
            // that ResolveProdutoEInstancia reads back.
            var produtos = RuntimeHelper.GetInstalledProducts();
            cmbProduto.Properties.Items.Clear();

            foreach (var produto in produtos)
            {
                var item = new ImageComboBoxItem
                {
                    Description = produto.DescricaoVersao,
                    Value = produto
                };
                cmbProduto.Properties.Items.Add(item);
            }

            if (cmbProduto.Properties.Items.Count > 0)
            {
                // The first product is selected and EditValue is also set to it, so that EditValue
                // holds the product object from the start.
                cmbProduto.SelectedIndex = 0;
                if (cmbProduto.Properties.Items[0] is ImageComboBoxItem first)
                    cmbProduto.EditValue = first.Value;
            }
        }

        /// <summary>
        /// Creates an empty tab page with the given caption. Its controls are added by the page
        /// builders.
        /// </summary>
        private static XtraTabPage NewPage(string text)
            => new XtraTabPage { Text = text };

        private LabelControl NewLabel(string text, Font font, Color fore,
                                      Point loc, Size sz,
                                      Control parent = null)
        {
            // A null font becomes Segoe UI 9 and Color.Empty becomes dark grey. The label is added
            // to the parent only when one is given, otherwise the caller adds it.
            var l = new LabelControl
            {
                Text           = text,
                Location       = loc,
                AutoSizeMode   = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal,
                Size           = sz
            };
            SetLabelStyle(l, font ?? new Font("Segoe UI", 9f),
                          fore == Color.Empty ? Color.FromArgb(50, 50, 50) : fore);
            parent?.Controls.Add(l);
            return l;
        }

        private static void SetLabelStyle(LabelControl l, Font font, Color fore)
        {
            l.Appearance.Font              = font;
            l.Appearance.ForeColor         = fore;
            l.Appearance.Options.UseFont   = true;
            l.Appearance.Options.UseForeColor = true;
        }

        private static ComboBoxEdit NewCombo(Point loc, int width, params string[] items)
        {
            // The editor's text box is hidden, so only listed items can be chosen, and the first
            // item is selected when there is one.
            var c = new ComboBoxEdit { Location = loc, Width = width };
            c.Properties.Items.AddRange(items);
            c.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            if (items.Length > 0) c.SelectedIndex = 0;
            c.Properties.Appearance.Font = new Font("Segoe UI", 9f);
            c.Properties.Appearance.Options.UseFont = true;
            return c;
        }

        private static TextEdit NewText(Point loc, int width, string text)
        {
            // Creates a text box with Segoe UI 9 and the given starting text. Callers add it to a
            // parent themselves.
            var t = new TextEdit { Location = loc, Width = width, Text = text };
            t.Properties.Appearance.Font = new Font("Segoe UI", 9f);
            t.Properties.Appearance.Options.UseFont = true;
            return t;
        }

        private static SimpleButton NewBtn(string text, Point loc, Size sz, Color back)
        {
            // The flat look and feel is set so the custom background colour is actually drawn. The
            // default skin would paint over it.
            var b = new SimpleButton { Text = text, Location = loc, Size = sz };
            b.Appearance.BackColor          = back;
            b.Appearance.ForeColor          = Color.White;
            b.Appearance.Options.UseBackColor = true;
            b.Appearance.Options.UseForeColor = true;
            b.LookAndFeel.UseDefaultLookAndFeel = false;
            b.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            return b;
        }

        private static SimpleButton ToolBtn(string text, int x, int y, int width)
        {
            // Toolbar buttons have a fixed height of 26 and keep the default skin, unlike the
            // coloured buttons made by NewBtn.
            var b = new SimpleButton { Text = text, Location = new Point(x, y), Size = new Size(width, 26) };
            b.Appearance.Font             = new Font("Segoe UI", 10f);
            b.Appearance.Options.UseFont  = true;
            return b;
        }

        /// <summary>
        /// A 1 px high grey panel used as a horizontal divider.
        /// </summary>
        private static Panel HSep(Point loc, int width)
            => new Panel { Location = loc, Size = new Size(width, 1), BackColor = Color.FromArgb(200, 200, 200) };

        private static void SetGridStyle(GridView gv)
        {
            // Hides the group panel and gives all header cells the same grey background and bold
            // font.
            gv.OptionsView.ShowGroupPanel = false;
            gv.Appearance.HeaderPanel.BackColor  = Color.FromArgb(225, 225, 225);
            gv.Appearance.HeaderPanel.ForeColor  = Color.Black;
            gv.Appearance.HeaderPanel.Font       = new Font("Segoe UI", 9f, FontStyle.Bold);
            gv.Appearance.HeaderPanel.Options.UseBackColor = true;
            gv.Appearance.HeaderPanel.Options.UseForeColor = true;
            gv.Appearance.HeaderPanel.Options.UseFont      = true;
        }

        private static GridColumn AddCol(GridView gv, string field, string caption,
                                          int width, RepositoryItem editor = null)
        {
            // VisibleIndex equals the current column count, so columns appear in the order they
            // are added.
            var col = new GridColumn
            {
                FieldName = field,
                Caption = caption,
                VisibleIndex = gv.Columns.Count
            };
            // A positive width is fixed. A width of 0 gives a 200 px column that can be resized.
            if (width > 0) { col.Width = width; col.OptionsColumn.FixedWidth = true; }
            else col.Width = 200;
            if (editor != null) col.ColumnEdit = editor;
            col.AppearanceHeader.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            col.AppearanceHeader.Options.UseFont = true;
            gv.Columns.Add(col);
            return col;
        }

        private void StyleNavBtn(SimpleButton btn, bool active, int iconIndex)
        {
            // Active means blue with white text and the colour icon. Inactive means light grey
            // with the grey icon. NavigateTo and the status methods may then replace icons 2 to 4.
            btn.Appearance.BackColor =
                active ? Color.FromArgb(0, 114, 176) : Color.FromArgb(243, 243, 243);
            btn.Appearance.ForeColor =
                active ? Color.White : Color.FromArgb(80, 80, 80);
            btn.Appearance.Options.UseBackColor = true;
            btn.Appearance.Options.UseForeColor = true;
            // The bound check uses the colour array. After BuildNavPanel both arrays have five
            // slots.
            if (iconIndex >= 0 && iconIndex < _navIconsColor.Length)
                btn.ImageOptions.Image = active ? _navIconsColor[iconIndex] : _navIconsGray[iconIndex];
        }

        private static void StylePrimaryBtn(SimpleButton btn, Color back)
        {
            // White bold text on the given colour, with the flat look so the colour is drawn.
            btn.Appearance.BackColor = back;
            btn.Appearance.ForeColor = Color.White;
            btn.Appearance.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            btn.Appearance.Options.UseBackColor = true;
            btn.Appearance.Options.UseForeColor = true;
            btn.Appearance.Options.UseFont = true;
            btn.LookAndFeel.UseDefaultLookAndFeel = false;
            btn.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
        }

        // Cria uma cópia do bitmap em escala de cinza (luminância: 0.299R + 0.587G + 0.114B)
        private static Bitmap ConvertToGrayscale(Bitmap original)
        {
            // A null input returns null. Otherwise a new bitmap of the same size is drawn through
            // a colour matrix, and the original is left unchanged.
            if (original == null) return null;
            var grayscale = new Bitmap(original.Width, original.Height);
            using (var g = Graphics.FromImage(grayscale))
            {
                // Matriz de cor: converte RGB em luminância mantendo alpha
                var cm = new System.Drawing.Imaging.ColorMatrix(new float[][]
                {
                    new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                    new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                    new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                    new float[] { 0,      0,      0,      1, 0 },
                    new float[] { 0,      0,      0,      0, 1 }
                });
                // Each output channel gets the same weighted sum of R, G and B, and alpha passes
                // through unchanged. Example: pure red (255,0,0) becomes about (76,76,76).
                var ia = new System.Drawing.Imaging.ImageAttributes();
                ia.SetColorMatrix(cm);
                g.DrawImage(original,
                    new Rectangle(0, 0, original.Width, original.Height),
                    0, 0, original.Width, original.Height,
                    GraphicsUnit.Pixel, ia);
            }
            return grayscale;
        }

        private static void Legend(Control parent, Color color, string text, int x)
        {
            // Adds a 14x14 bordered square filled with the colour at x, and a small label 18 px to
            // its right.
            var box = new Panel
            {
                Location = new Point(x, 6), Size = new Size(14, 14),
                BackColor = color, BorderStyle = BorderStyle.FixedSingle
            };
            var lbl = new System.Windows.Forms.Label
            {
                Text = text, Location = new Point(x + 18, 5),
                AutoSize = true, Font = new Font("Segoe UI", 8.5f)
            };
            parent.Controls.AddRange(new Control[] { box, lbl });
        }

        private void ShowWaitForm(string caption, string description)
        {
            try
            {
                // Shows the wait form only if none is visible, then updates its caption and
                // description, so a nested call only changes the text. Any error is swallowed so
                // the calling action still runs.
                if (SplashScreenManager.Default == null || !SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.ShowForm(this, typeof(FrmWaitForm), true, true, false);
                SplashScreenManager.Default?.SetWaitFormCaption(caption);
                SplashScreenManager.Default?.SetWaitFormDescription(description);
            }
            catch { }
        }

        private void CloseWaitForm()
        {
            try
            {
                // Closes the wait form only while it is visible, so calling this twice does
                // nothing harmful, for example in EfetuaLoginAsync, which closes it before the
                // connector call and again in finally.
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                    SplashScreenManager.CloseForm(false);
            }
            catch { }
        }

        private static void Warn(string msg)
        {
            // Shows a warning box with the title Atenção and an OK button.
            XtraMessageBox.Show(msg, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private bool ShouldReloadContabilidadeData(string pAnt, string pNovo, string ivaPAnt, string ivaPNov)
        {
            // Empty proposed lists always need a reload. The loaded year starts at -1, so the
            // first call after startup always returns true.
            if (_contasNovas.Count == 0 && _ivasNovas.Count == 0) return true;
            if (_anoDadosContabCarregado != AppSession.Ano) return true;

            // Prefixes are compared exactly, with Ordinal comparison, so any change in the digits
            // asks for a reload.
            bool prefixosMudaram =
                !string.Equals(_prefixoAntigoCarregado, pAnt, StringComparison.Ordinal) ||
                !string.Equals(_prefixoNovoCarregado, pNovo, StringComparison.Ordinal) ||
                !string.Equals(_ivaPrefixoAntigoCarregado, ivaPAnt, StringComparison.Ordinal) ||
                !string.Equals(_ivaPrefixoNovoCarregado, ivaPNov, StringComparison.Ordinal);

            if (prefixosMudaram) return true;

            // Companies are compared through a sorted key, so ticking the same companies in
            // another order does not reload. Example: ticks on 002 and 001 both give the key
            // 001|002.
            return !string.Equals(_empresasContabCarregadasKey, BuildEmpresasSelecionadasKey(), StringComparison.OrdinalIgnoreCase);
        }

        private string BuildEmpresasSelecionadasKey()
        {
            // No selection gives an empty key, which is also the key's starting value.
            if (AppSession.EmpresasSelecionadas == null || AppSession.EmpresasSelecionadas.Count == 0)
                return string.Empty;

            // Blank codes are skipped, the others trimmed and sorted ignoring case, then joined
            // with |.
            return string.Join("|",
                AppSession.EmpresasSelecionadas
                    .Where(e => !string.IsNullOrWhiteSpace(e.Codigo))
                    .Select(e => e.Codigo.Trim())
                    .OrderBy(c => c, StringComparer.OrdinalIgnoreCase));
        }

        private void InvalidateValidationResult()
        {
            // Each step is null-guarded, so this method can run before the controls of the
            // validation page exist.
            _validated = false;

            if (btnExecutar != null)
                btnExecutar.Enabled = false;

            // Messages are cleared only if there are some. The status text is always replaced, so
            // it also overwrites an earlier success or error line.
            if (_msgs != null && _msgs.Count > 0)
            {
                _msgs.Clear();
                gcMensagens?.RefreshDataSource();
            }

            if (lblValStatus != null)
                SetStatus("Alterações detetadas. Clique em Validar para atualizar os totais.", Color.FromArgb(176, 110, 0));
        }

        /// <summary>
        /// Força o commit e fecho de qualquer editor activo nas grids de output (Novas Contas/IVA),
        /// garantindo que _contasNovas e _ivasNovas reflectem o estado mais recente.
        /// </summary>
        private void CommitGridEdits()
        {
            // PostEditor saves the open editor's value, CloseEditor closes it, and
            // UpdateCurrentRow ends the row edit. Each grid has its own try, so a failure in one
            // does not stop the other.
            try { gvContasNovo?.PostEditor(); gvContasNovo?.CloseEditor(); gvContasNovo?.UpdateCurrentRow(); }
            catch { }
            try { gvIvaNovo?.PostEditor(); gvIvaNovo?.CloseEditor(); gvIvaNovo?.UpdateCurrentRow(); }
            catch { }
        }

        private static void ApplyDigitsOnly(TextEdit tb, int expectedLen)
        {
            // Every key that is neither a digit nor a control character is discarded, so Backspace
            // and Delete still work.
            tb.KeyPress += (s, e) =>
            {
                if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                    e.Handled = true;
            };
            // On leaving the field the length is checked again and a wrong value gets a red
            // border. Focus can still move away.
            tb.Leave += (s, e) => ValidatePrefixoLen(tb, expectedLen);
        }

        private static bool ValidatePrefixoLen(TextEdit tb, int len)
        {
            // The trimmed text must have exactly the given length and contain only digits.
            // Example: "24 8" has length 4, but the space fails the digit test.
            string txt = (tb.Text ?? string.Empty).Trim();
            bool ok = txt.Length == len;
            if (ok)
                foreach (char ch in txt)
                    if (!char.IsDigit(ch)) { ok = false; break; }

            // A red border marks an invalid value. A valid one turns the custom border off and
            // goes back to the default border.
            tb.Properties.Appearance.BorderColor = ok ? Color.Empty : Color.FromArgb(192, 0, 0);
            tb.Properties.Appearance.Options.UseBorderColor = !ok;
            return ok;
        }
    }
}
