namespace ConverteIVACaixa2026.Properties
{
    using System.Reflection;

    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources : object
    {
        private static global::System.Drawing.Bitmap _cached_01_login;
        private static global::System.Drawing.Bitmap _cached_02_companies;
        private static global::System.Drawing.Bitmap _cached_05_mapeamento;
        private static global::System.Drawing.Bitmap _cached_06_previsualizar;
        private static global::System.Drawing.Bitmap _cached_07_executar;
        private static global::System.Drawing.Bitmap _cached_LayoutTopBrand;
        private static global::System.Drawing.Bitmap _cached_Setup165x301_jpg;
        private static global::System.Drawing.Bitmap _cached_Setup165x301_png;
        private static global::System.Drawing.Bitmap _cached_Setup498x65_jpg;
        private static global::System.Drawing.Bitmap _cached_Setup498x65_png;
        private static global::System.Drawing.Bitmap _cached_Setup606x326_jpg;
        private static global::System.Drawing.Bitmap _cached_Setup606x326_png;

        internal Resources()
        {
        }

        private static global::System.Drawing.Bitmap LoadBitmapResource(string resourceName)
        {
            try
            {
                global::System.Reflection.Assembly asm = global::System.Reflection.Assembly.GetExecutingAssembly();
                string resourcePath = "ConverteIVACaixa2026.Images." + resourceName;
                // The stream is left open: the bitmap reads from it for as long as the bitmap lives.
                global::System.IO.Stream stream = asm.GetManifestResourceStream(resourcePath);
                if (stream != null)
                {
                    return new global::System.Drawing.Bitmap(stream);
                }
            }
            catch { }
            return null;
        }

        internal static global::System.Drawing.Bitmap _01_login
        {
            get { return _cached_01_login ?? (_cached_01_login = LoadBitmapResource("01_login.png")); }
        }

        internal static global::System.Drawing.Bitmap _02_companies
        {
            get { return _cached_02_companies ?? (_cached_02_companies = LoadBitmapResource("02_companies.png")); }
        }

        internal static global::System.Drawing.Bitmap _05_mapeamento
        {
            get { return _cached_05_mapeamento ?? (_cached_05_mapeamento = LoadBitmapResource("05_mapeamento.png")); }
        }

        internal static global::System.Drawing.Bitmap _06_previsualizar
        {
            get { return _cached_06_previsualizar ?? (_cached_06_previsualizar = LoadBitmapResource("06_previsualizar.png")); }
        }

        internal static global::System.Drawing.Bitmap _07_executar
        {
            get { return _cached_07_executar ?? (_cached_07_executar = LoadBitmapResource("07_executar.png")); }
        }

        internal static global::System.Drawing.Bitmap LayoutTopBrand
        {
            get { return _cached_LayoutTopBrand ?? (_cached_LayoutTopBrand = LoadBitmapResource("LayoutTopBrand.png")); }
        }

        internal static global::System.Drawing.Bitmap Setup165x301_jpg
        {
            get { return _cached_Setup165x301_jpg ?? (_cached_Setup165x301_jpg = LoadBitmapResource("Setup165x301.jpg")); }
        }

        internal static global::System.Drawing.Bitmap Setup165x301_png
        {
            get { return _cached_Setup165x301_png ?? (_cached_Setup165x301_png = LoadBitmapResource("Setup165x301.png")); }
        }

        internal static global::System.Drawing.Bitmap Setup498x65_jpg
        {
            get { return _cached_Setup498x65_jpg ?? (_cached_Setup498x65_jpg = LoadBitmapResource("Setup498x65.jpg")); }
        }

        internal static global::System.Drawing.Bitmap Setup498x65_png
        {
            get { return _cached_Setup498x65_png ?? (_cached_Setup498x65_png = LoadBitmapResource("Setup498x65.png")); }
        }

        internal static global::System.Drawing.Bitmap Setup606x326_jpg
        {
            get { return _cached_Setup606x326_jpg ?? (_cached_Setup606x326_jpg = LoadBitmapResource("Setup606x326.jpg")); }
        }

        internal static global::System.Drawing.Bitmap Setup606x326_png
        {
            get { return _cached_Setup606x326_png ?? (_cached_Setup606x326_png = LoadBitmapResource("Setup606x326.png")); }
        }
    }

    internal static class Strings
    {
        private static global::System.Resources.ResourceManager _rm;

        private static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (_rm == null)
                    _rm = new global::System.Resources.ResourceManager("ConverteIVACaixa2026.Properties.Strings", typeof(Strings).Assembly);
                return _rm;
            }
        }

        private static string Get(string name)
        {
            // Turn escaped newlines into real line breaks; a missing key falls back to its name.
            return (ResourceManager.GetString(name, global::System.Globalization.CultureInfo.CurrentUICulture) ?? name)
                   .Replace("\\r\\n", global::System.Environment.NewLine)
                   .Replace("\\n", global::System.Environment.NewLine)
                   .Replace("\\r", global::System.Environment.NewLine);
        }

        #region Resource strings

        public static string AppTitle => Get("AppTitle");
        public static string HeaderProduct => Get("HeaderProduct");
        public static string HeaderTitle => Get("HeaderTitle");
        public static string LnkManual => Get("LnkManual");
        public static string LnkActualizacoes => Get("LnkActualizacoes");
        public static string LblVersao => Get("LblVersao");
        public static string ManualNaoEncontrado(string path) => string.Format(Get("ManualNaoEncontrado"), path);
        public static string ManualTitle => Get("ManualTitle");

        public static string NavInicio => Get("NavInicio");
        public static string NavEmpresas => Get("NavEmpresas");
        public static string NavContabilidade => Get("NavContabilidade");
        public static string NavPreVisualizar => Get("NavPreVisualizar");
        public static string NavValidarExecutar => Get("NavValidarExecutar");

        public static string Page0_Title => Get("Page0_Title");
        public static string Page0_Desc => Get("Page0_Desc");
        public static string LblProduto => Get("LblProduto");
        public static string LblInstancia => Get("LblInstancia");
        public static string LblLocalizacao => Get("LblLocalizacao");
        public static string LocalizacaoContinente => Get("LocalizacaoContinente");
        public static string LocalizacaoAcores => Get("LocalizacaoAcores");
        public static string LocalizacaoMadeira => Get("LocalizacaoMadeira");

        public static string IxrirenLoginDesc => Get("IxrirenLoginDesc");
        public static string BtnEntrar => Get("BtnEntrar");
        public static string SessaoGuardada_BemVindo => Get("SessaoGuardada_BemVindo");
        public static string BtnIniciarSessao => Get("BtnIniciarSessao");
        public static string LnkCancelar => Get("LnkCancelar");
        public static string LblContaDiferente => Get("LblContaDiferente");
        public static string LnkLoginTradicional => Get("LnkLoginTradicional");
        public static string LnkVoltarIxrirenAccount => Get("LnkVoltarIxrirenAccount");
        public static string LblUtilizador => Get("LblUtilizador");
        public static string LblPassword => Get("LblPassword");
        public static string BtnEntrarTradicional => Get("BtnEntrarTradicional");
        public static string ErroCredenciaisObrigatorias => Get("ErroCredenciaisObrigatorias");
        public static string WaitLoginTradicionalDesc => Get("WaitLoginTradicionalDesc");
        public static string LnkMudarConta => Get("LnkMudarConta");

        public static string LblCarregamentoConfig => Get("LblCarregamentoConfig");
        public static string RadConfig_NaoCarregar => Get("RadConfig_NaoCarregar");
        public static string RadConfig_UltimaSessao => Get("RadConfig_UltimaSessao");
        public static string RadConfig_FicheiroUtilizador => Get("RadConfig_FicheiroUtilizador");
        public static string OfdConfig_Filter => Get("OfdConfig_Filter");
        public static string OfdConfig_Title => Get("OfdConfig_Title");

        public static string BtnExpandir => Get("BtnExpandir");
        public static string BtnColapsar => Get("BtnColapsar");
        public static string BtnSelecionarTodas => Get("BtnSelecionarTodas");
        public static string BtnInverterSeleccao => Get("BtnInverterSeleccao");
        public static string LblAno => Get("LblAno");
        public static string ColConverter => Get("ColConverter");
        public static string ColEmpresa => Get("ColEmpresa");
        public static string ColNome => Get("ColNome");
        public static string ColCategoria => Get("ColCategoria");
        public static string StatusEmpresas(int sel, int total) => string.Format(Get("StatusEmpresas"), sel, total);
        public static string BtnLimparFiltro => Get("BtnLimparFiltro");

        public static string LblEmpresa => Get("LblEmpresa");
        public static string LblPrefixoAntigo => Get("LblPrefixoAntigo");
        public static string LblPrefixoNovo => Get("LblPrefixoNovo");
        public static string LblIvaPrefixoAntigo => Get("LblIvaPrefixoAntigo");
        public static string LblIvaPrefixoNovo => Get("LblIvaPrefixoNovo");
        public static string BtnAtualizar => Get("BtnAtualizar");
        public static string InfoSelecioneEmpresa => Get("InfoSelecioneEmpresa");
        public static string TabPlanoContas => Get("TabPlanoContas");
        public static string TabPlanoIVA => Get("TabPlanoIVA");
        public static string LblContasAtuais => Get("LblContasAtuais");
        public static string LblNovasContas => Get("LblNovasContas");
        public static string LblIvaAtuais => Get("LblIvaAtuais");
        public static string LblNovasClassesIVA => Get("LblNovasClassesIVA");
        public static string ColConta => Get("ColConta");
        public static string ColDescricao => Get("ColDescricao");
        public static string ColTipo => Get("ColTipo");
        public static string ColCriar => Get("ColCriar");
        public static string ColNovaConta => Get("ColNovaConta");
        public static string ColClasseIVA => Get("ColClasseIVA");
        public static string ColNovaClasseIVA => Get("ColNovaClasseIVA");
        public static string ColTaxa => Get("ColTaxa");
        public static string ColContaIVA => Get("ColContaIVA");

        public static string Page4_Instrucoes => Get("Page4_Instrucoes");
        public static string BtnValidar => Get("BtnValidar");
        public static string BtnExecutar => Get("BtnExecutar");
        public static string BtnGuardarConfig => Get("BtnGuardarConfig");
        public static string StatusValidar => Get("StatusValidar");
        public static string ColMensagemEmpresa => Get("ColMensagemEmpresa");
        public static string ColMensagem => Get("ColMensagem");
        public static string ColDetalhe => Get("ColDetalhe");
        public static string SfdConfig_Filter => Get("SfdConfig_Filter");
        public static string SfdConfig_Title => Get("SfdConfig_Title");
        public static string SfdConfig_FileName(int ano) => string.Format(Get("SfdConfig_FileName"), ano);
        public static string ConfigGuardadaSucesso => Get("ConfigGuardadaSucesso");

        public static string BtnExportarLog => Get("BtnExportarLog");
        public static string SfdLog_Filter => Get("SfdLog_Filter");
        public static string SfdLog_Title => Get("SfdLog_Title");
        public static string SfdLog_FileName(int ano, string timestamp) => string.Format(Get("SfdLog_FileName"), ano, timestamp);
        public static string LogExportSuccess(string path) => string.Format(Get("LogExportSuccess"), path);
        public static string LogAutoSavedTo => Get("LogAutoSavedTo");
        public static string LogAutoSavedFalhou => Get("LogAutoSavedFalhou");
        public static string LogVazio => Get("LogVazio");
        public static string LogErroGravacao => Get("LogErroGravacao");

        public static string ColisaoPrefixo_Titulo => Get("ColisaoPrefixo_Titulo");
        public static string ColisaoPrefixo_Header => Get("ColisaoPrefixo_Header");
        public static string ColisaoPrefixo_Linha(string codigo, string nome, int contas, int ivas) => string.Format(Get("ColisaoPrefixo_Linha"), codigo, nome, contas, ivas);
        public static string ColisaoPrefixo_Pergunta => Get("ColisaoPrefixo_Pergunta");
        public static string BtnCancelar => Get("BtnCancelar");
        public static string BtnCancelarACancelar => Get("BtnCancelarACancelar");
        public static string ExecCancelado_Mensagem => Get("ExecCancelado_Mensagem");
        public static string ExecCancelado_Detalhe(int ok, int err, int restantes) => string.Format(Get("ExecCancelado_Detalhe"), ok, err, restantes);
        public static string WaitTitle => Get("WaitTitle");
        public static string WaitLoginDesc => Get("WaitLoginDesc");
        public static string ErroLogin_Title => Get("ErroLogin_Title");
        public static string ErroConectorNaoInicializado(string versao) => string.Format(Get("ErroConectorNaoInicializado"), versao);
        public static string CfgUltimaSessaoNaoEncontrada => Get("CfgUltimaSessaoNaoEncontrada");
        public static string CfgFicheiroNaoLegivel => Get("CfgFicheiroNaoLegivel");
        public static string CfgTitle => Get("CfgTitle");
        public static string Val_NenhumRegistoSelecionado => Get("Val_NenhumRegistoSelecionado");
        public static string Val_NenhumRegistoDetalhe(string nomeEmpresa) => string.Format(Get("Val_NenhumRegistoDetalhe"), nomeEmpresa);
        public static string Val_ConcluidaSemErros => Get("Val_ConcluidaSemErros");
        public static string Val_ConcluidaDetalhe(int contas, int ivas, string empresa, int ano) => string.Format(Get("Val_ConcluidaDetalhe"), contas, ivas, empresa, ano);
        public static string Val_ErroConcluir => Get("Val_ErroConcluir");

        public static string Sql_ContaDuplicada(string conta, string ano) => string.Format(Get("Sql_ContaDuplicada"), conta, ano);
        public static string Sql_IvaDuplicado(string iva, string ano) => string.Format(Get("Sql_IvaDuplicado"), iva, ano);
        public static string Sql_RegistoDuplicado(string tabela, string chaves) => string.Format(Get("Sql_RegistoDuplicado"), tabela, chaves);
        public static string Sql_ChaveEstrangeira => Get("Sql_ChaveEstrangeira");
        public static string Sql_ChaveEstrangeira_Detalhe(string stmt, string constraint, string tabela, string coluna) => string.Format(Get("Sql_ChaveEstrangeira_Detalhe"), stmt, constraint, tabela, coluna);
        public static string Sql_Timeout => Get("Sql_Timeout");
        public static string IvaCaixaPrefixo => Get("IvaCaixaPrefixo");

        #endregion
    }

    #pragma warning restore 1591
}
