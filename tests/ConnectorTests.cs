using System;
using System.Linq;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Interfaces;
using DRAROTRO.Connectors.Erp10.AdmEngine;
using StdPlatBS100;
using Xunit;

namespace ConverteIVACaixa2026.Tests
{
    /// <summary>The v10 connector as the program joins it (GetConnector, then the engine) on the ERP and SQL Server stand-ins.</summary>
    [Collection("StandIns")]
    public class ConnectorTests
    {
        private readonly StandIns fx;

        public ConnectorTests(StandIns fx) { this.fx = fx; }

        private static IErpEngine Login(string empresa, string utilizador, string password)
        {
            // Version "100" selects the v10 engine. The test below shows that "90" gives null
            // instead.
            var engine = ConnectorsHelper.GetConnector("100");
            engine.Inicializa(empresa, utilizador, password, 0, "DEFAULT");
            return engine;
        }

        private static string SsoUser(Func<string, IxrirenLoginAction> onSaved, string conta, bool guardada = false)
        {
            Environment.SetEnvironmentVariable("DRAROTRO_SSO_ACCOUNT", conta);
            // Setting a variable to null removes it, so a sign-in without guardada sees no saved
            // session.
            Environment.SetEnvironmentVariable("DRAROTRO_SSO_SAVED_SESSION", guardada ? "1" : null);
            try
            {
                var engine = ConnectorsHelper.GetConnector("100");
                engine.InicializaIxrirenAccount(0, "DEFAULT", onSaved);
                // The signed-in user's code is read from the platform context, which is reached
                // through the cast to StdPlatBS.
                return ((StdPlatBS)engine.Plataforma).Contexto.Utilizador.Utilizador;
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRAROTRO_SSO_ACCOUNT", null);
                Environment.SetEnvironmentVariable("DRAROTRO_SSO_SAVED_SESSION", null);
            }
        }

        [Fact]
        public void GetConnector_UnknownVersion_GivesNull() => Assert.Null(ConnectorsHelper.GetConnector("90"));

        [Fact]
        public void Login_WithPassword_OpensTheCompany()
        {
            var engine = Login("DEMO", "admin", "admin");
            Assert.True(engine.EmpresaAberta);
            Assert.Equal("DEMO", engine.ERP.Contexto.CodEmp);
            engine.Terminar();
        }

        [Theory]
        [InlineData("admin", "errada", "Password incorrecta.")]
        [InlineData("antigo", "antigo", "Utilizador desactivo.")]
        public void Login_WrongPasswordOrInactiveUser_IsRefused(string utilizador, string password, string mensagem)
            => Assert.Equal(mensagem, Assert.Throws<Exception>(() => Login("", utilizador, password)).Message);

        [Fact]
        public void AccountLogin_WithoutSavedSession_SignsInTheUserOfTheAccount_ClosedWindowCancels()
        {
            // With no account set, the sign-in is treated as a closed window and surfaces as a
            // plain Exception, not as a cancellation exception.
            Assert.Equal("O login Ixriren Account foi cancelado.", Assert.Throws<Exception>(() => SsoUser(null, null)).Message);
            bool oferecida = false;
            Assert.Equal("maria", SsoUser(_ => { oferecida = true; return IxrirenLoginAction.UseSaved; }, "maria@drarotro.test"));
            // Without a saved session, the callback is never offered.
            Assert.False(oferecida);
        }

        [Fact]
        public void AccountLogin_SavedSession_IsOffered_CancelStops_UseSavedKeepsIt_ChangeAccountSignsInAgain()
        {
            string oferecida = null;
            // Cancel on the offer surfaces as OperationCanceledException, and the callback
            // receives the saved user's display name, not the login code.
            Assert.Throws<OperationCanceledException>(() => SsoUser(nome => { oferecida = nome; return IxrirenLoginAction.Cancel; }, "admin@drarotro.test", true));
            Assert.Equal("Administrador", oferecida);
            // After the offer, a new sign-in would be maria's: only ChangeAccount signs in again.
            Func<string, IxrirenLoginAction> Responde(IxrirenLoginAction a) => _ => { Environment.SetEnvironmentVariable("DRAROTRO_SSO_ACCOUNT", "maria@drarotro.test"); return a; };
            Assert.Equal("admin", SsoUser(Responde(IxrirenLoginAction.UseSaved), "admin@drarotro.test", true));
            Assert.Equal("maria", SsoUser(Responde(IxrirenLoginAction.ChangeAccount), "admin@drarotro.test", true));
        }

        [Fact]
        public void Empresas_ListsActiveCompaniesOfLocation1_WithCategoryAndDatabase()
        {
            var engine = Login("", "admin", "admin");
            var empresas = ((clsCriaMotorAdm)engine.Administrador).Empresas();
            // The order of the companies is not part of the contract, so the codes are sorted
            // before they are compared.
            Assert.Equal(new[] { "ALFA", "BETA", "DEMO" }, empresas.Select(e => e.Codigo).OrderBy(c => c));
            var demo = empresas.Single(e => e.Codigo == "DEMO");
            // The tuple checks the category description, the database name and that the company
            // starts unselected, all in one assertion.
            Assert.Equal(("Comércio", "PRIDEMO", false), (demo.DescricaoCategoria, demo.BaseDados, demo.Selecionada));
        }

        [Fact]
        public void ValidaLoginUtilizador_RightPasswordIsValid_WrongIsNot()
        {
            var adm = (clsCriaMotorAdm)Login("", "admin", "admin").Administrador;
            Assert.True(adm.ValidaLoginUtilizador("maria", "maria123"));
            Assert.False(adm.ValidaLoginUtilizador("maria", "errada"));
        }

        [Fact]
        public void Consulta_ReadsTheCompany_AndARolledBackInsertIsGone()
        {
            var erp = Login("DEMO", "admin", "admin").ERP;
            Assert.Equal("IVA dedutível - outros bens e serviços", erp.Consulta("SELECT Descricao FROM PlanoContas WHERE Ano = 2026 AND Conta = '24322'").Rows[0][0]);
            const string nova = "SELECT Conta FROM PlanoContas WHERE Ano = 2026 AND Conta = '2489'";
            erp.IniciaTransaccao();
            // The insert and the check run inside the open transaction, so ConsultaMotor must see
            // the uncommitted row.
            erp.ExecuteNonQueryMotor("INSERT INTO PlanoContas (Ano, Conta, Descricao, TipoConta) VALUES (2026, '2489', 'IVA de caixa', 'R')");
            Assert.Single(erp.ConsultaMotor(nova).Tables[0].Rows);
            erp.DesfazTransaccao();
            // After DesfazTransaccao the row must be gone, which shows that the insert was never
            // committed.
            Assert.Empty(erp.Consulta(nova).Rows);
        }

        [Fact]
        public void ReconstrucaoAcumulados_WithoutAnOpenCompany_Fails()
            => Assert.ThrowsAny<Exception>(() => Login("", "admin", "admin").ERP.Contabilidade.ReconstrucaoAcumulados(2026));

        [Fact]
        public void ValidaLicencaModulo_IsRefused()
        {
            var engine = Login("DEMO", "admin", "admin");
            // Only part of the message, "icença", is matched, so the check holds whatever case the
            // first letter takes.
            Assert.Contains("icença", Assert.Throws<Exception>(() => engine.ValidaLicencaModulo("IVACX")).Message);
        }
    }
}
