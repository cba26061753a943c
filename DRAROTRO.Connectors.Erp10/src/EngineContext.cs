/*
 * Holds the settings for one ERP connection (instance, product line, user, password, company) and
 * turns them into open engines and SQL Server connection strings. The engine and platform it
 * exposes are not its own fields but the static ones in PriEngine, so every context reads and
 * closes the same shared objects. Callers set the properties, optionally start the ADM engine with
 * InicializaMotorADM, then call AbreEmpresaTrabalho or AbrePlataforma before reading Motor,
 * Plataforma or ConnectionString. The close methods and Dispose also clear the cached company
 * connection string so the next read rebuilds it.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Principal;
using AdmEngine100;
using ErpBS100;
using DRAROTRO.Connectors.Base;
using StdBE100;

namespace DRAROTRO.Connectors.Erp10
{
    internal class EngineContext : DisposableObject
    {
        #region Variables

        private string _CommonFiles;
        private clsCriaMotorAdm _AdmEngine = null;
        private clsAdmMotor _MotorAdm = null;
        public string _ConnectionString;

        /// <summary>
        /// Default instance name; InicializaMotorADM and AbrePlataforma overwrite it, and every
        /// connection string lookup passes it to the platform.
        /// </summary>
        public string Instancia = "DEFAULT"; //update env   POR OMISSAO instancia DEFAULT 

        #endregion Variables

        #region License

        internal DateTime DemoDateEnd
        {
            get { return new DateTime(2027, 2, 27); }
        }

        internal bool IsDemo
        {
            // True once the current local time is later than DemoDateEnd.
            get { return (DemoDateEnd < DateTime.Now); }
        }

        #endregion License

        #region Propriedades
        public string Version { get; set; }

        public StdBETipos.EnumTipoPlataforma LinhaProdutos { get; set; }

        public string Utilizador { get; set; }

        public string Password { get; set; }

        public string Empresa { get; set; }

        public bool IntegratedSecurity { get; set; }

        public clsCriaMotorAdm AdmEngine
        {
            get { return _AdmEngine; }
        }

        public clsAdmMotor MotorAdm
        {
            get { return _MotorAdm; }
        }

        public ErpBS Motor
        {
            get
            {
                return PriEngine.Engine;
            }
        }

        public StdPlatBS100.StdPlatBS Plataforma
        {
            get { return PriEngine.Platform; }
        }

        public string ConnectionString
        {
            get
            {
                // With no company set, the code of the company open in the shared engine is taken,
                // so Motor must already exist here or this read throws a NullReferenceException.
                if (string.IsNullOrEmpty(Empresa))
                {
                    Empresa = Motor.Contexto.CodEmp;
                }
                // The OLE DB string is fetched once and cached until FechaPlataforma, FechaEmpresa
                // or Dispose clears it, so changing Empresa alone does not rebuild it. Example:
                // Empresa "DEMO" looks up database "PRIDEMO" in the current instance.
                if (string.IsNullOrEmpty(_ConnectionString))
                {
                    _ConnectionString = Plataforma.BaseDados.DaConnectionString(string.Format("PRI{0}", Empresa), Instancia);
                }

                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                // The platform returns OLE DB syntax; its keys are copied into SqlClient form,
                // accepting either "database"/"server" or "Initial Catalog"/"Data Source", and a
                // 600 second connect timeout is added. Example: "Data Source=S;Initial
                // Catalog=PRIDEMO;User Id=u;Password=p" becomes a SqlClient string with the same
                // server, catalog and credentials plus Connect Timeout=600.
                OleDbConnectionStringBuilder oleDbConnectionString = new OleDbConnectionStringBuilder(_ConnectionString);

                connectionStringBuilder.InitialCatalog = (oleDbConnectionString.ContainsKey("database") ? oleDbConnectionString["database"] : oleDbConnectionString["Initial Catalog"]).ToString();
                connectionStringBuilder.DataSource = (oleDbConnectionString.ContainsKey("server") ? oleDbConnectionString["server"] : oleDbConnectionString["Data Source"]).ToString();
                connectionStringBuilder.UserID = oleDbConnectionString["User Id"].ToString();
                connectionStringBuilder.Password = oleDbConnectionString["Password"].ToString();
                connectionStringBuilder.ConnectTimeout = 600;

                return connectionStringBuilder.ConnectionString;
            }
        }

        public string ConnectionStringPRIEMPRE
        {
            get
            {
                // Same conversion as ConnectionString, but for the database the platform names as
                // PRIEMPRE, and without caching: each read asks the platform again.
                string databaseName = Plataforma.BaseDados.DaNomeBDdoPRIEMPRE();

                OleDbConnectionStringBuilder oleDbConnectionString = new OleDbConnectionStringBuilder(Plataforma.BaseDados.DaConnectionString(databaseName, Instancia));
                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();

                connectionStringBuilder.InitialCatalog = oleDbConnectionString.ContainsKey("database") ? oleDbConnectionString["database"].ToString() : oleDbConnectionString["Initial Catalog"].ToString();
                connectionStringBuilder.DataSource = oleDbConnectionString.ContainsKey("server") ? oleDbConnectionString["server"].ToString() : oleDbConnectionString["Data Source"].ToString();
                connectionStringBuilder.UserID = oleDbConnectionString["User Id"].ToString();
                connectionStringBuilder.Password = oleDbConnectionString["Password"].ToString();
                connectionStringBuilder.ConnectTimeout = 600;

                return connectionStringBuilder.ConnectionString;

            }
        }

        /// <summary>
        /// Same conversion for any database name, uncached; Plataforma must be open or the lookup
        /// throws.
        /// </summary>
        public string GetConnectionString(string databaseName)
        {
            OleDbConnectionStringBuilder oleDbConnectionString = new OleDbConnectionStringBuilder(Plataforma.BaseDados.DaConnectionString(databaseName, Instancia));
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
            connectionStringBuilder.InitialCatalog = oleDbConnectionString.ContainsKey("database") ? oleDbConnectionString["database"].ToString() : oleDbConnectionString["Initial Catalog"].ToString();
            connectionStringBuilder.DataSource = oleDbConnectionString.ContainsKey("server") ? oleDbConnectionString["server"].ToString() : oleDbConnectionString["Data Source"].ToString();
            connectionStringBuilder.UserID = oleDbConnectionString["User Id"].ToString();
            connectionStringBuilder.Password = oleDbConnectionString["Password"].ToString();
            connectionStringBuilder.ConnectTimeout = 600;

            return connectionStringBuilder.ConnectionString;


        }
        #endregion Propriedades

        #region Engine


        /// <summary>Verifica se a empresa esta aberta</summary>
        /// <returns></returns>
        public bool EmpresaAberta()
        {
            // Reads the shared engine directly, so it throws if no context has been created yet.
            return PriEngine.Engine.Contexto.EmpresaAberta;
        }

        /// <summary>Inicializa o motor de ADM</summary>
        /// <param name="version">versao drarotro</param>
        /// <param name="instancia">instancia de trabalho a inicializar</param>
        /// <param name="linha">linha de produtos</param>
        public void InicializaMotorADM(DRAROTRO.Connectors.Base.Helpers.Enums.LinhaProdutos linha, string version = "", string instancia = "DEFAULT")
        {
            this.Version = version;
            // The cast keeps the numeric value, so it relies on both enums using the same number
            // for each product line.
            this.LinhaProdutos = (StdBETipos.EnumTipoPlataforma)linha;
            this.Instancia = instancia;

            // The parameterless overload reads LinhaProdutos and Instancia, which is why they are
            // set first.
            InicializaMotorADM();
        }

        /// <summary>Inicializa o motor de ADM sem motor de dados</summary>
        public void InicializaMotorADM()
        {
            // A failure reaches the caller, which would otherwise go on without an ADM engine.
            try
            {
                _AdmEngine = new clsCriaMotorAdm();
                // Passes an empty string and null for the second and third arguments; the ADM
                // engine is kept in this instance, apart from the shared ERP engine.
                _MotorAdm = AdmEngine.CriaMotorADMEx2(this.LinhaProdutos, string.Empty, null, this.Instancia);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>Inicializa a plataforma a inicializa a engine</summary>
        /// <returns></returns>
        public bool AbreEmpresaTrabalho()
        {
            try
            {

                // With integrated security the user and password come from the Windows login
                // mapping before the company is opened.
                if (this.IntegratedSecurity)
                    LoadUserData();

                if (Motor != null)
                {
                    // Any company already open on the shared engine is closed first, whichever
                    // context opened it.
                    Motor.FechaEmpresaTrabalho();
                }

                //inicializa a PriEngine e abre a empresa de trabalho
                if (!string.IsNullOrEmpty(Empresa))
                    PriEngine.CreateContext(Empresa, Utilizador, Password, this.Instancia, this.LinhaProdutos);

                // With an empty Empresa nothing is opened, yet true is still returned; failures
                // reach the caller only as exceptions.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool AbrePlataforma(string apl, string instancia)
        {
            this.Instancia = instancia;

            // An empty Empresa makes PriEngine open only the platform, without a company; the new
            // instancia is also used by later connection string lookups.
            PriEngine.CreateContext(this.Empresa, this.Utilizador, this.Password, instancia, this.LinhaProdutos);

            return true;
        }

        public void FechaPlataforma()
        {
            // Because Plataforma and Motor are static in PriEngine, this closes them for every
            // EngineContext, not just this one.
            if (null != Plataforma)
            {
                Plataforma.FechaPlataformaEmpresa();
                Plataforma.FechaPlataformaEx();
            }

            if (null != Motor)
            {
                Motor.FechaEmpresaTrabalho();
            }

            _ConnectionString = string.Empty;

        }

        public void FechaEmpresa()
        {
            if (null != Motor)
            {
                // Closes only when a company is actually open, leaving the platform up so
                // AbreEmpresaTrabalho can open another company.
                if (Motor.Contexto.EmpresaAberta)
                    PriEngine.Engine.FechaEmpresaTrabalho();
            }

            _ConnectionString = string.Empty;

        }

        private void LoadUserData()
        {
            string userName = string.Empty;

            try
            {
                userName = WindowsIdentity.GetCurrent().Name;

                var login = Plataforma.Administrador.NovoMotorAdm.Utilizadores.DaLoginDrarotro(userName);
                // A mapping found replaces both Utilizador and Password, the stored password
                // decrypted through the platform; with no mapping, values already set are kept and
                // only an empty Utilizador raises an error.
                if (login != null)
                {
                    Utilizador = login.Utilizador;
                    Password = Plataforma.Criptografia.Descripta(login.Password, 20);
                }
                else
                {
                    if (string.IsNullOrEmpty(Utilizador))
                        throw new Exception(string.Format("Invalid user {0}.", userName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        internal void ValidaLicenca(bool raiseErro = false)
        {
        }

        protected override void DisposeUnmanagedResources()
        {
            // The company is closed before the platform, and since both live in PriEngine,
            // disposing any context shuts them for all callers.
            if (null != Motor)
            {
                Motor.FechaEmpresaTrabalho();
            }

            if (null != Plataforma)
            {
                Plataforma.FechaPlataformaEmpresa();
                Plataforma.FechaPlataformaEx();
            }

            _ConnectionString = string.Empty;
            base.DisposeUnmanagedResources();
        }

        #endregion engine
    }


}
