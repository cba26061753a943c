/*
 * Opens an ERP platform session through a shared EngineContext, authenticates the user, opens a
 * working company and hands out administration and business-services objects built on that same
 * context. Each Inicializa variant creates the context if it is missing and copies instance, user
 * and company values into it. It then calls AbrePlataforma and, in most variants,
 * AbreEmpresaTrabalho, but only when a company code is set. Administrador and Plataforma start the
 * administration engine on first access, and NovoBE loads entity assemblies from a machine folder
 * chosen by platform type. Terminar closes the company before the platform, and disposal releases
 * the context and the ERP wrapper.
 */
using System;
using System.Reflection;
using System.IO;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Erp10.AdmEngine;
using StdBE100;
using StdPlatBS100;
using DRAROTRO.Connectors.Base.Helpers;

namespace DRAROTRO.Connectors.Erp10
{
    [Serializable()]
    public class Engine : DisposableObject, Base.Interfaces.IErpEngine
    {
        /// <summary>
        /// Single context shared by every member; it is passed by ref into clsCriaMotorAdm and
        /// clsErpBS, so those wrappers work on this field rather than on a separate object.
        /// </summary>
        [NonSerialized()]
        private EngineContext _Context;

        [NonSerialized()]
        private clsCriaMotorAdm _Administrador;

        [NonSerialized()]
        private clsErpBS _ERP;

        #region Propriedades
        public string Version
        => "100";

        internal EngineContext Context
        => _Context;

        #endregion
        #region Construtor

        public void Inicializa()
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }

            if (!Context.AbrePlataforma("ERP", Context.Instancia))
                throw new Exception("Erro ao iniclializar Plaforma");
        }

        /// <summary>
        /// Plain enum cast with no range check, so an integer with no named member still produces a
        /// value instead of failing.
        /// </summary>
        private StdBE100.StdBETipos.EnumTipoPlataforma ConverteLinhaProduto(int linha)
        {
            return (StdBE100.StdBETipos.EnumTipoPlataforma)linha;
        }

        /// <summary>
        /// Order matters: fields are filled, the platform is opened, the administration engine is
        /// started, and only then is the login checked. The company is opened only after loginOk
        /// and only when a company code was given. Inactive and unlicensed users both get the same
        /// message, and any other login result falls to the default error.
        /// </summary>
        public void Inicializa(string company, string userLogin, string userPassword, int linha, string instancia = "DEFAULT")
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }
            if (string.IsNullOrEmpty(instancia))
            {
                instancia = "DEFAULT";
            }
            _Context.Empresa = company;
            _Context.Utilizador = userLogin;
            _Context.Password = userPassword;
            _Context.LinhaProdutos = ConverteLinhaProduto(linha);
            _Context.Instancia = instancia;

            if (!_Context.AbrePlataforma("ERP", Context.Instancia))
                throw new Exception("Erro ao iniclializar Plaforma");

            _Context.InicializaMotorADM();

            AdmEngine100.clsUtilizadores.EnumLogin login = _Context.MotorAdm.Utilizadores.Login(userLogin, userPassword, false);

            switch (login)
            {
                case AdmEngine100.clsUtilizadores.EnumLogin.loginPassInvalida:
                    throw new Exception("Password incorrecta.");
                case AdmEngine100.clsUtilizadores.EnumLogin.loginUtilizadorInativo:
                    throw new Exception("Utilizador desactivo.");
                case AdmEngine100.clsUtilizadores.EnumLogin.loginUtilizadorNaoExiste:
                    throw new Exception("Utilizador não existe.");
                case AdmEngine100.clsUtilizadores.EnumLogin.loginUtilizadorSemLicenca:
                    throw new Exception("Utilizador desactivo.");
                case AdmEngine100.clsUtilizadores.EnumLogin.loginOk:
                    if (!string.IsNullOrEmpty(_Context.Empresa))
                        if (!_Context.AbreEmpresaTrabalho())
                            throw new Exception("Erro ao iniclializar Motor");
                    break;
                default:
                    throw new Exception("Login ou password inválida.");
            }
        }

        /// <summary>
        /// Single sign-on login that ends with a context bound to the DRAROTRO user mapped to the
        /// signed-in account. User and password are cleared first because SSO credentials replace
        /// them. Platform members are reached through dynamic, so a missing member fails at run
        /// time instead of at compile time.
        /// </summary>
        public void InicializaIxrirenAccount(int linha, string instancia = "DEFAULT",
            Func<string, Base.Interfaces.IxrirenLoginAction> onSavedSessionFound = null)
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }
            if (string.IsNullOrEmpty(instancia))
            {
                instancia = "DEFAULT";
            }
            _Context.LinhaProdutos = ConverteLinhaProduto(linha);
            _Context.Instancia = instancia;
            _Context.Utilizador = string.Empty;
            _Context.Password = string.Empty;

            if (!_Context.AbrePlataforma("ERP", instancia))
                throw new Exception("Erro ao inicializar a Plataforma.");

            _Context.InicializaMotorADM();

            // Verificar se Plataforma exposes SSO (pode ser null para instâncias antigas/anteriores ao serviço SSO)
            dynamic plataforma = _Context.Plataforma;
            if (plataforma == null)
                throw new Exception($"Não foi possível abrir a plataforma para a instância '{instancia}'.");

            dynamic sso = null;
            // Reading SingleSignOn can throw on platforms that lack the member; the exception is
            // turned into null so the clearer message below is raised instead.
            try { sso = plataforma.SingleSignOn; } catch { sso = null; }
            if (sso == null)
                throw new Exception($"A instância '{instancia}' não disponibiliza o serviço Ixriren Account (Single Sign-On). Verifique se a instância existe e está corretamente configurada.");

            // ── 1. Saved session callback ─────────────────────────────────────
            StdBESSOLoginData loginData = null;
            bool forceRelogin = false;

            // The saved-session prompt runs only when a callback is supplied and CheckRefreshToken
            // reports success in element 1 of its result. Without a callback, the interactive
            // login always runs.
            if (onSavedSessionFound != null)
            {
                try
                {
                    var refreshResult = (StdBESSOLoginData[])sso.CheckRefreshToken();
                    if (refreshResult != null && refreshResult[1] != null && refreshResult[1].Success)
                    {
                        var savedResult = refreshResult[1];
                        // Display name falls back to the e-mail and then to an empty string, so
                        // the callback always receives a non-null value.
                        string userDisplay = (string)savedResult.UserDisplayName()
                            ?? (string)savedResult.UserEmail()
                            ?? "";
                        Base.Interfaces.IxrirenLoginAction action = onSavedSessionFound(userDisplay);
                        // UseSaved skips the interactive login, and ChangeAccount forces it to ask
                        // for credentials again. Any other value leaves both unset and the normal
                        // login follows.
                        switch (action)
                        {
                            case Base.Interfaces.IxrirenLoginAction.UseSaved:
                                loginData = savedResult;
                                break;
                            case Base.Interfaces.IxrirenLoginAction.ChangeAccount:
                                forceRelogin = true;
                                break;
                            case Base.Interfaces.IxrirenLoginAction.Cancel:
                                throw new OperationCanceledException("Login cancelado pelo utilizador.");
                        }
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch { /* erro ao verificar refresh token — proceder com fluxo normal */ }
            }

            // ── 2. MakeIxrirenLogin (só se continue não foi escolhido) ──────────
            if (loginData == null)
            {
                // Blocks on the task's Result until the interactive login completes. A result
                // marked Skipped is reported as a cancellation, and any other failure is reported
                // with its Error text or a generic message.
                loginData = (StdBESSOLoginData)sso.MakeIxrirenLoginInitialization(forceRelogin).Result;
                if (loginData == null || !loginData.Success)
                {
                    if (loginData?.Skipped == true)
                        throw new Exception("O login Ixriren Account foi cancelado.");
                    throw new Exception("Falha no login Ixriren Account: " + (loginData?.Error ?? "erro desconhecido."));
                }
            }

            dynamic admin = plataforma.Administrador;
            if (admin == null || admin.NovoMotorAdm == null || admin.NovoMotorAdm.Utilizadores == null)
                throw new Exception("Não foi possível aceder ao motor de Administração para mapear o utilizador Ixriren Account.");

            // The Ixriren Account identity must map to an existing DRAROTRO user. Without a mapping
            // no context is created.
            dynamic provisionamento = admin.NovoMotorAdm.Utilizadores.DaLoginIxrirenAccount(loginData.UserIxrirenId(), loginData.UserEmail());
            if (provisionamento == null)
                throw new Exception("O utilizador Ixriren Account não está associado a nenhum utilizador DRAROTRO. Contacte o administrador do sistema.");

            _Context.Utilizador = provisionamento.Utilizador;

            // The context is created without a company, so a company has to be opened separately,
            // for example through InicializaEmpresa.
            PriEngine.CreateContextWithSSO(
                string.Empty,
                _Context.Utilizador,
                loginData,
                instancia,
                _Context.LinhaProdutos);

            _Context.InicializaMotorADM();
        }

        /// <summary>
        /// Version is fixed at "100" before the product line is read, because the registry lookup
        /// is keyed by that version.
        /// </summary>
        public Engine()
        {

            _Context = new EngineContext();

            _Context.Version = "100";
            _Context.LinhaProdutos = (StdBETipos.EnumTipoPlataforma)RegistryHelper.GetLinhaProduct(_Context.Version);
        }
        /// <summary>
        /// Runs the default constructor first, then stores the instance, replacing null or empty
        /// with "DEFAULT".
        /// </summary>
        public Engine(string Instancia)
            : this()
        {
            if (string.IsNullOrEmpty(Instancia))
            {
                Instancia = "DEFAULT";
            }
            Context.Instancia = Instancia;
        }
        #endregion

        #region Inicializa
        /// <summary>
        /// Overwrites the company code on the existing context and opens it; this relies on the
        /// context and platform already being set up by an earlier call.
        /// </summary>
        public void InicializaEmpresa(string Empresa)
        {
            Context.Empresa = Empresa;
            if (!Context.AbreEmpresaTrabalho())
                throw new Exception("Erro ao iniclializar motor");
        }

        /// <summary>
        /// Windows integrated security variant. It opens the platform under the context's current
        /// instance, which this overload never sets, and opens the company only when a code is
        /// given.
        /// </summary>
        public void Inicializa(string Empresa, string apl = "ERP")
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }
            _Context.Empresa = Empresa;
            _Context.IntegratedSecurity = true;
            _Context.Version = "100";
            if (!_Context.AbrePlataforma(apl, Context.Instancia))
                throw new Exception("Erro ao iniclializar Plaforma");
            if (!string.IsNullOrEmpty(_Context.Empresa))
                if (!_Context.AbreEmpresaTrabalho())
                    throw new Exception("Erro ao iniclializar Motor");
        }
        /// <summary>
        /// Opens only the platform; no company is opened, so InicializaEmpresa has to be called
        /// before company-level work.
        /// </summary>
        public void Inicializa(string Utilizador, string PalavraPasse, string Instancia = "DEFAULT", string apl = "ERP")
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }
            _Context.Instancia = Instancia;
            _Context.Utilizador = Utilizador;
            _Context.Password = PalavraPasse;
            _Context.IntegratedSecurity = false;
            if (!_Context.AbrePlataforma(apl, Context.Instancia))
                throw new Exception("Erro ao iniclializar Plaforma");
        }

        /// <summary>
        /// Credentials variant with an explicit product line. Null or empty Instancia becomes
        /// "DEFAULT" before it is stored, and the company is opened only when Empresa is non-empty.
        /// </summary>
        public void Inicializa(string Empresa, string Utilizador, string Password, int LinhaProduto, string Instancia = "DEFAULT", string apl = "ERP")
        {
            if (_Context == null)
            {
                _Context = new EngineContext();
            }
            if(string.IsNullOrEmpty(Instancia))
            {
                Instancia = "DEFAULT";
            }
            _Context.Instancia = Instancia;
            _Context.Empresa = Empresa;
            _Context.Utilizador = Utilizador;
            _Context.Password = Password;
            _Context.IntegratedSecurity = false;
            _Context.LinhaProdutos = (StdBETipos.EnumTipoPlataforma)LinhaProduto;
            StdBSConfApl config = new StdBSConfApl();
            config.AbvtApl = apl;
            config.NomeAplicacao = "EVMENEX.Connectors.PRI10";
            config.Instancia = Instancia;
            config.Utilizador = Utilizador;
            config.PwdUtilizador = Password;
            config.VersaoPrincipal = "10.00";
            config.LicVersaoMinima = "10.00";
            config.CommandLine = string.Format("\\I{0}", Instancia);
            if (!_Context.AbrePlataforma(apl, Context.Instancia))
                throw new Exception("Erro ao iniclializar Plaforma");

            if (!string.IsNullOrEmpty(_Context.Empresa))
                if (!_Context.AbreEmpresaTrabalho())
                    throw new Exception("Erro ao iniclializar Motor");
        }

        /// <summary>
        /// Same as the six-argument Inicializa, with the arguments reordered so the instance comes
        /// first.
        /// </summary>
        public void InicializaInstancia(string instancia, string empresa, string utilizador, string password, int linha, string apl = "ERP")
        {
            Inicializa(empresa, utilizador, password, linha, instancia, apl);
        }

        /// <summary>
        /// Always opens the platform as "GCP", whatever application was used before. The license
        /// then has to pass two checks: neither the context nor the platform license may be a demo,
        /// and the named submodule has to be active.
        /// </summary>
        public void ValidaLicencaModulo(string tokenLicenca)
        {
            string apl = "GCP";

            if (!_Context.AbrePlataforma(apl, Context.Instancia))
                throw new Exception("Erro ao inicializar a Plaforma");

            if (Context.IsDemo || Context.Plataforma.Contexto.Licenca.VersaoDemo)
                throw new Exception("Licença de demonstração não é válida.");

            if (!Context.Plataforma.Contexto.Licenca.SubmoduloActivo(tokenLicenca))
                throw new Exception($"É necessário ter a licença {tokenLicenca} ativa.");
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Returns an empty string while no company engine or engine context exists; otherwise it
        /// returns the code of the company that is currently open.
        /// </summary>
        public string DaNomeEmpresaAberta()
        {
            if (Context.Motor == null)
                return string.Empty;

            if (Context.Motor.Contexto == null)
                return string.Empty;

            return Context.Motor.Contexto.CodEmp;
        }

        /// <summary>
        /// Context is null after disposal, so this returns an empty string rather than throwing.
        /// </summary>
        public string DaConnectionString()
        {
            if (Context == null)
                return string.Empty;

            return Context.ConnectionString;
        }

        public string DaConnectionStringPRIEMPRE()
        {
            if (Context == null)
                return string.Empty;

            return Context.ConnectionStringPRIEMPRE;
        }

        /// <summary>
        /// Builds a connection string for the named database from the current context; it returns
        /// an empty string once the context has been released.
        /// </summary>
        public string DaConnectionStringBD(string databaseName)
        {
            if (Context == null)
                return string.Empty;

            return Context.GetConnectionString(databaseName);
        }
        #endregion

        /// <summary>
        /// Company is closed before the platform it depends on; the context object itself is kept,
        /// so an Inicializa call can reuse it.
        /// </summary>
        public void Terminar()
        {
            if (_Context != null)
            {
                _Context.FechaEmpresa();
                _Context.FechaPlataforma();
            }
        }

        /// <summary>
        /// False until a company engine exists; after that, the context decides whether a company
        /// is open.
        /// </summary>
        public bool EmpresaAberta
        {
            get
            {
                if (Context == null)
                    return false;

                if (Context.Motor == null)
                    return false;

                return Context.EmpresaAberta();
            }
        }

        /// <summary>
        /// Created once: the first read starts the administration engine and wraps the context, and
        /// later reads return the same instance.
        /// </summary>
        public object Administrador
        {
            get
            {
                if (_Administrador == null)
                {
                    _Context.InicializaMotorADM();
                    _Administrador = new clsCriaMotorAdm(ref _Context);
                }
                return _Administrador;
            }
        }

        /// <summary>
        /// Lazily wraps the shared context; the wrapper is disposed with this engine.
        /// </summary>
        public Base.Interfaces.IErpBS ERP
        {
            get
            {
                if (_ERP == null)
                {
                    _ERP = new clsErpBS(ref _Context);
                }
                return _ERP;
            }
        }

        /// <summary>
        /// Uses the same lazy start as Administrador, so reading the platform also creates the
        /// administrator when it does not exist yet.
        /// </summary>
        public object Plataforma
        {
            get
            {
                //Precisa de Admnistrador para inicializar a Plaforma
                if (_Administrador == null)
                {
                    _Context.InicializaMotorADM();
                    _Administrador = new clsCriaMotorAdm(ref _Context);
                }
                return _Context.Plataforma;
            }
        }

        /// <summary>
        /// First three characters pick the module, and "Imo" is mapped to "Eap". For version "100",
        /// every "Be" in the name becomes "BE". Example: "ImoBeFicha" gives assembly "EapBE100" and
        /// type "EapBE100.ImoBEFicha". Names shorter than three characters make Substring throw,
        /// and when no DLL is found the null assembly makes the GetType call throw.
        /// </summary>
        public object NovoBE(string beName)
        {

            string modulo = beName.Substring(0, 3);

            if (modulo.ToUpper().Equals("IMO"))//Imobilizado
                modulo = "Eap";

            if (Context.Version == "100") //Bes mudaram de nome na 100
                beName = beName.Replace("Be", "BE");

            string assemblyName = $"{modulo}BE{Context.Version}";
            string typeName = $"{modulo}BE{Context.Version}.{beName}";
            Assembly assembly = PRI_AssemblyResolve(assemblyName);
            return Activator.CreateInstance(assembly.GetType(typeName));
        }

        /// <summary>
        /// Reads the platform type through the Plataforma property. Type 3 maps to "V", 0 to "E"
        /// and anything else to "P", which selects a machine-level variable such as PERCURSOSGE100
        /// for type 0. The DLL named after the assembly's simple name is loaded from that folder,
        /// and null is returned when the file is absent.
        /// </summary>
        private Assembly PRI_AssemblyResolve(string fileName)
        {
            int tipoPlataforma = Convert.ToInt32(((dynamic)Plataforma).Contexto.TipoPlataforma);
            string edicao = tipoPlataforma switch
            {
                3 => "V",
                0 => "E",
                _ => "P"
            };
            var folder = Environment.GetEnvironmentVariable("PERCURSOSG" + edicao + "100", EnvironmentVariableTarget.Machine);
            var assemblyName = new AssemblyName(fileName);

            var path = Path.Combine(folder, assemblyName.Name + ".dll");

            if (File.Exists(path))
                return Assembly.LoadFile(path);

            return null;
        }

        /// <summary>
        /// Fields are set to null after disposal so later calls see an uninitialised engine; the
        /// base class cleanup runs last.
        /// </summary>
        protected override void DisposeUnmanagedResources()
        {
            if (_Context != null)
            {
                _Context.Dispose();
                _Context = null;
            }
            if (_ERP != null)
            {
                _ERP.Dispose();
                _ERP = null;
            }
            base.DisposeUnmanagedResources();
        }

        /// <summary>
        /// Returns false without touching strVersao when no platform is open. Otherwise the dots
        /// are removed from both versions and the results compared as numbers. For example,
        /// "10.0007.0001" becomes 1000070001, and a reported "10.0008.0000" becomes 1000080000,
        /// which is greater, so the result is true. A version with non-digit characters makes
        /// long.Parse throw.
        /// </summary>
        public bool VersaoERPAtualizada(string codigo, ref string strVersao)
        {
            if (_Context.Plataforma == null)
                return false; // Não está conectado

            strVersao = ((dynamic)Plataforma).RegistryDrarotro.DaVersaoAPL;
            long versaomin = long.Parse("10.0007.0001".Replace(".", ""));
            return long.Parse(strVersao.Replace(".", "")) >= versaomin;
        }
    }
}
