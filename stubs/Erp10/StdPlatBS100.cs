// Stands in for the ERP's StdPlatBS100 assembly: the platform (instance, context, databases, administrator, account sign-in, licence).
using System;
using System.Threading.Tasks;
using AdmEngine100;
using Erp10StandIn;
using StdBE100;

namespace StdPlatBS100
{
    public class StdBSConfApl
    {
        public string Build, AbvtApl, NomeAplicacao, Instancia, Utilizador, PwdUtilizador, VersaoPrincipal, LicVersaoMinima, CommandLine;
        public StdBESSOLoginData SSOLoginData;
    }

    public class StdPlatBS
    {
        public bool Inicializada { get; private set; }
        public StdBSContexto Contexto { get; private set; }
        public StdBSBaseDados BaseDados { get; private set; }
        public StdBSAdministrador Administrador { get; private set; }
        public StdBSSingleSignOn SingleSignOn { get; private set; }
        public StdBSRegistry RegistryDrarotro { get; private set; }
        public StdBSCriptografia Criptografia { get; } = new StdBSCriptografia();

        /// <summary>Opens the platform for an instance that the registry lists; the user is not checked here.</summary>
        public void AbrePlataforma(StdBETipos.EnumTipoPlataforma tipo, StdBSConfApl conf)
        {
            var inst = new Instancia(tipo, conf.Instancia);
            var adm = new clsAdmMotor(inst);
            Contexto = new StdBSContexto { TipoPlataforma = tipo, Utilizador = new StdBSUtilizador(conf.Utilizador, adm.ParametrosInstalacao.Idioma) };
            BaseDados = new StdBSBaseDados(tipo, inst);
            Administrador = new StdBSAdministrador(adm, inst);
            SingleSignOn = new StdBSSingleSignOn(inst);
            RegistryDrarotro = new StdBSRegistry { DaVersaoAPL = inst.Versao };
            Inicializada = true;
        }

        /// <summary>Opens the platform and the company, which checks the user's credentials and the company's database.</summary>
        public void AbrePlataformaEmpresa(string empresa, StdBETransaccao transaccao, StdBSConfApl conf, StdBETipos.EnumTipoPlataforma tipo)
        {
            new Instancia(tipo, conf.Instancia).ValidaEmpresa(empresa, conf.Utilizador, conf.PwdUtilizador, conf.SSOLoginData?.Success == true);
            AbrePlataforma(tipo, conf);
        }

        public void FechaPlataformaEmpresa() { }

        public void FechaPlataformaEx() => Inicializada = false;
    }

    public class StdBSContexto
    {
        public StdBETipos.EnumTipoPlataforma TipoPlataforma { get; internal set; }
        public StdBSUtilizador Utilizador { get; internal set; }
        public StdBSLicenca Licenca { get; } = new StdBSLicenca();
    }

    public class StdBSUtilizador
    {
        internal StdBSUtilizador(string codigo, int cultura) { Utilizador = codigo; Cultura = CulturaPorDefeito = cultura; }
        public string Utilizador { get; }
        /// <summary>LCIDs; the admin database keeps no culture per user, so both are the installation's language.</summary>
        public int Cultura { get; }
        public int CulturaPorDefeito { get; }
    }

    /// <summary>The licence stand-in: no module is licensed and nothing passes as a demo.</summary>
    public class StdBSLicenca
    {
        public bool VersaoDemo => false;
        public bool SubmoduloActivo(string submodulo) => false;
    }

    public class StdBSBaseDados
    {
        private readonly StdBETipos.EnumTipoPlataforma tipo;
        private readonly Instancia inst;
        internal StdBSBaseDados(StdBETipos.EnumTipoPlataforma tipo, Instancia inst) { this.tipo = tipo; this.inst = inst; }

        /// <summary>An OLE DB style string for a database of the given instance, from its registry settings.</summary>
        public string DaConnectionString(string baseDados, string instancia) =>
            (string.Equals(instancia, inst.Nome, StringComparison.OrdinalIgnoreCase) ? inst : new Instancia(tipo, instancia)).OleDb(baseDados);

        public string DaNomeBDdoPRIEMPRE() => inst.BaseDados;
    }

    public class StdBSAdministrador
    {
        private readonly Instancia inst;
        internal StdBSAdministrador(clsAdmMotor motor, Instancia inst) { NovoMotorAdm = motor; this.inst = inst; }
        public clsAdmMotor NovoMotorAdm { get; }
        public StdBELista Consulta(string sql) => new StdBELista(inst.Adm(sql, Sql.Fill));
    }

    /// <summary>The account (single sign-on) service: the settings DRAROTRO_SSO_ACCOUNT and DRAROTRO_SSO_SAVED_SESSION say who signs in.</summary>
    public class StdBSSingleSignOn
    {
        private readonly Instancia inst;
        internal StdBSSingleSignOn(Instancia inst) { this.inst = inst; }
        private static string Conta => Environment.GetEnvironmentVariable("DRAROTRO_SSO_ACCOUNT");

        /// <summary>Element [1] is the saved session, when one is kept for the account.</summary>
        public StdBESSOLoginData[] CheckRefreshToken() =>
            new[] { null, Environment.GetEnvironmentVariable("DRAROTRO_SSO_SAVED_SESSION") == "1" && !string.IsNullOrEmpty(Conta) ? Entra(Conta) : null };

        /// <summary>Signs in the account of the setting; none means the login window was closed (Skipped).</summary>
        public Task<StdBESSOLoginData> MakeIxrirenLoginInitialization(bool forcar) =>
            Task.FromResult(string.IsNullOrEmpty(Conta) ? new StdBESSOLoginData { Skipped = true } : Entra(Conta));

        private StdBESSOLoginData Entra(string email) => new StdBESSOLoginData
        {
            Success = true, Email = email,
            Nome = inst.Adm("SELECT Nome FROM Utilizadores WHERE Email = @p0", c => c.ExecuteScalar() as string, email)
        };
    }

    public class StdBSRegistry
    {
        public string DaVersaoAPL { get; internal set; }
    }

    /// <summary>Decrypts nothing: the text comes back as given.</summary>
    public class StdBSCriptografia
    {
        public string Descripta(string texto, int chave) => texto;
    }
}
