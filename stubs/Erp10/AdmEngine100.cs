// Stands in for the ERP's AdmEngine100 and AdmBE100 assemblies: the administration engine and its users (the sign-in stand-in).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AdmBE100;
using Erp10StandIn;
using StdBE100;

namespace AdmEngine100
{
    public class clsCriaMotorAdm
    {
        public clsAdmMotor CriaMotorADMEx2(StdBETipos.EnumTipoPlataforma tipo, string utilizador, object ligacao, string instancia) =>
            new clsAdmMotor(new Instancia(tipo, instancia));
    }

    public class clsAdmMotor
    {
        internal clsAdmMotor(Instancia inst) { Utilizadores = new clsUtilizadores(inst); BaseDadosInfo = new AdmBaseDadosInfo { VerExercs = inst.Versao }; }
        public clsUtilizadores Utilizadores { get; }
        public AdmParametrosInstalacao ParametrosInstalacao { get; } = new AdmParametrosInstalacao();
        public AdmBaseDadosInfo BaseDadosInfo { get; }
        public List<clsUtilizador> ListaUtilizadores(bool activos) => Utilizadores.Lista(activos ? "Activo = 1" : "1 = 1");
        public List<clsUtilizador> ListaAdministradores() => Utilizadores.Lista("Administrador = 1");
    }

    public class AdmParametrosInstalacao
    {
        public int Idioma => 2070; // pt-PT, the installation's language
    }

    public class AdmBaseDadosInfo
    {
        public string VerExercs { get; internal set; }
    }

    public class clsUtilizador
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Password { get; set; }
        public bool Activo { get; set; } = true;
        public bool Administrador { get; set; }
        public string Email { get; set; }
    }

    /// <summary>Users of the admin database's Utilizadores table.</summary>
    public class clsUtilizadores
    {
        public enum EnumLogin { loginOk, loginPassInvalida, loginUtilizadorInativo, loginUtilizadorNaoExiste, loginUtilizadorSemLicenca, EnumLogin_UtilizadorExiste }

        private readonly Instancia inst;
        internal clsUtilizadores(Instancia inst) { this.inst = inst; }

        /// <summary>
        /// Checks only that the user exists, that the password matches and that the user is active,
        /// in that order, and ignores silencioso; no licence is looked at, so
        /// loginUtilizadorSemLicenca never comes back.
        /// </summary>
        public EnumLogin Login(string utilizador, string password, bool silencioso)
        {
            var u = Edita(utilizador);
            return u == null ? EnumLogin.loginUtilizadorNaoExiste : u.Password != password ? EnumLogin.loginPassInvalida
                : !u.Activo ? EnumLogin.loginUtilizadorInativo : EnumLogin.loginOk;
        }

        public clsUtilizador Edita(string utilizador) => Lista("Codigo = @p0", utilizador).FirstOrDefault();

        public void Actualiza(clsUtilizador u)
        {
            object[] v = { u.Codigo, u.Nome, u.Password, u.Activo, u.Administrador, u.Email };
            if (inst.Adm("UPDATE Utilizadores SET Nome = @p1, Password = @p2, Activo = @p3, Administrador = @p4, Email = @p5 WHERE Codigo = @p0", c => c.ExecuteNonQuery(), v) == 0)
                inst.Adm("INSERT INTO Utilizadores (Codigo, Nome, Password, Activo, Administrador, Email) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", c => c.ExecuteNonQuery(), v);
        }

        /// <summary>The user whose code is the Windows login's name (after the domain); null when none.</summary>
        public AdmBELogin DaLoginDrarotro(string utilizadorWindows) => Login(Lista("Codigo = @p0", utilizadorWindows.Split('\\').Last()));

        /// <summary>The user whose e-mail is the account's; null when none.</summary>
        public AdmBELogin DaLoginIxrirenAccount(string idConta, string email) => Login(Lista("Email = @p0", email ?? ""));

        private static AdmBELogin Login(List<clsUtilizador> l) => l.Count == 0 ? null : new AdmBELogin { Utilizador = l[0].Codigo, Password = l[0].Password };

        internal List<clsUtilizador> Lista(string filtro, params object[] valores) =>
            inst.Adm("SELECT Codigo, Nome, Password, Activo, Administrador, Email FROM Utilizadores WHERE " + filtro + " ORDER BY Codigo", Sql.Fill, valores)
                .Tables[0].Rows.Cast<DataRow>().Select(r => new clsUtilizador
                {
                    Codigo = (string)r["Codigo"], Nome = r["Nome"] as string, Password = r["Password"] as string,
                    Activo = System.Convert.ToBoolean(r["Activo"]), Administrador = System.Convert.ToBoolean(r["Administrador"]), Email = r["Email"] as string
                }).ToList();
    }
}

namespace AdmBE100
{
    public class AdmBEUtilizadorApl
    {
        public string Utilizador { get; set; }
        public string Aplicacao { get; set; }
    }

    public class AdmBELogin
    {
        public string Utilizador { get; set; }
        public string Password { get; set; }
    }
}
