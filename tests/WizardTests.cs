/*
 * Drives the wizard's helpers and the plan conversion service against the fixture's server.
 * Prepare must run before ValidateAll or ExecuteAll. It resets the data, logs the engine in,
 * selects companies, sets the account prefixes 243→2489 and IVA prefixes 1→9 for 2026, and fills
 * _contas and _ivas with each company's previews. WizardState.FromAppSession then captures that
 * session. Each test reads the results back from the databases or from the written files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ConverteIVACaixa2026.Data;
using ConverteIVACaixa2026.Helpers;
using ConverteIVACaixa2026.Models;
using ConverteIVACaixa2026.Services;
using DRAROTRO.Connectors.Base.Helpers;
using Xunit;

namespace ConverteIVACaixa2026.Tests
{
    [Collection("StandIns")]
    public class WizardTests
    {
        private readonly StandIns fx;
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so these lists start empty and
        /// Prepare only appends to them.
        /// </summary>
        private BindingList<PlanoContasItem> _contas = new BindingList<PlanoContasItem>();
        private BindingList<PlanoIvaItem> _ivas = new BindingList<PlanoIvaItem>();

        public WizardTests(StandIns fx) => this.fx = fx;

        [Fact]
        public void SessionConfig_SavedToFile_LoadsBack_UnreadableGivesNull()
        {
            string path = Path.GetTempFileName();
            var cfg = new SessionConfig { Ano = 2026, Localizacao = 2, PrefixoAntigo = "243", PrefixoNovo = "2489",
                IVAPrefixoAntigo = "1", IVAPrefixoNovo = "9", EmpresasCodigos = new List<string> { "DEMO", "BETA" } };
            // A full save and load must give back every field, including the list of company codes
            // in the same order.
            SessionConfigHelper.SaveToFile(cfg, path);
            var back = SessionConfigHelper.LoadFromFile(path);
            Assert.Equal((2026, 2, "243", "2489", "1", "9"), (back.Ano, back.Localizacao, back.PrefixoAntigo, back.PrefixoNovo, back.IVAPrefixoAntigo, back.IVAPrefixoNovo));
            Assert.Equal(new[] { "DEMO", "BETA" }, back.EmpresasCodigos);
            // Unparsable content and a missing file both make LoadFromFile return null and not
            // throw.
            File.WriteAllText(path, "não é uma configuração");
            Assert.Null(SessionConfigHelper.LoadFromFile(path));
            File.Delete(path);
            Assert.Null(SessionConfigHelper.LoadFromFile(path));
            var xml = new StringWriter();
            // Serialising ErpContext with XmlSerializer must not write the password value.
            new System.Xml.Serialization.XmlSerializer(typeof(ErpContext)).Serialize(xml, new ErpContext { UserLogin = "admin", UserPassword = "segredo" });
            Assert.DoesNotContain("segredo", xml.ToString());
        }

        [Fact]
        public void LogCsv_DetailWithSeparatorQuotesAndLineBreak_ParsesBack()
        {
            string path = Path.GetTempFileName();
            // The detail holds the ';' separator, double quotes and a CRLF, so the writer has to
            // quote it for it to come back as one field.
            string detalhe = "Conta 2489; já existe\r\nver \"PK_PlanoContas\"";
            LogFileWriter.WriteCsv(new[] { new ValidationMessage { Tipo = MessageType.Error, Empresa = "ALFA", Mensagem = "Falhou", Detalhe = detalhe } },
                path, 2026, 1, "243", "2489", "1", "9", 3, 2, 1);
            var records = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            // The header section includes a record that pairs the new prefix label with 2489.
            Assert.Contains(records, r => r.SequenceEqual(new[] { "Prefixo novo", "2489" }));
            // The message is the last record, with its type written as "Erro" and the detail
            // unchanged, line break included.
            Assert.Equal(new[] { "Erro", "ALFA", "Falhou", detalhe }, records.Last());
            File.Delete(path);
        }

        [Fact]
        public void Manual_IsBesideTheBuiltWizard()
        {
            // The manual is looked up next to the assembly that contains FrmWizard, and only its
            // "%PDF" header is checked.
            string pdf = Path.Combine(Path.GetDirectoryName(typeof(Forms.FrmWizard).Assembly.Location), "Manual", "ConverteIVACaixa2026.pdf");
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        }

        [Fact]
        public void RuntimeHelper_FindsInstalledProductAndItsInstance()
        {
            // Exactly one product must be found, the one the fixture registered when it started.
            var produto = Assert.Single(RuntimeHelper.GetInstalledProducts());
            Assert.Equal(("100", 0), (produto.Versao, produto.LinhaProduto));
            var inst = Assert.Single(RuntimeHelper.GetInstancesV10(produto), i => i.Name.Equals("DEFAULT", StringComparison.OrdinalIgnoreCase));
            // The DEFAULT instance must point at the fixture's loopback port and the PRIEMPRE
            // database.
            Assert.Equal(("127.0.0.1," + fx.Port, "PRIEMPRE"), (inst.Server, inst.Database));
        }

        [Fact]
        public void CleanRun_ValidatesAndCreatesTheRows()
        {
            var state = Prepare("DEMO");
            // DEMO has no conflicting rows, so validation returns a single informational message.
            var msg = Assert.Single(PlanoConversionService.ValidateAll(state, _contas, _ivas));
            Assert.Equal(MessageType.Info, msg.Tipo);

            var res = PlanoConversionService.ExecuteAll(state, _contas, _ivas, null, null, CancellationToken.None);

            Assert.Equal((1, 0), (res.EmpresasOk, res.EmpresasErr));
            Assert.True(File.Exists(res.AutoLogPath));
            string cs = AppSession.GetEmpresaConnectionString("PRIDEMO");
            // Account 248921 is created with its description and TipoConta "M".
            var conta = DatabaseHelper.ExecuteQuery(cs, "SELECT Descricao, TipoConta FROM PlanoContas WHERE Ano = 2026 AND Conta = '248921'").Rows[0];
            Assert.Equal(("IVA Caixa - IVA dedutível - existências", "M"), ((string)conta[0], (string)conta[1]));
            // After the run, DEMO holds seven accounts that start with 2489 for 2026.
            Assert.Equal(7, DatabaseHelper.ExecuteQuery(cs, "SELECT Conta FROM PlanoContas WHERE Ano = 2026 AND Conta LIKE '2489%'").Rows.Count);
            var ivas = DatabaseHelper.ExecuteQuery(cs, "SELECT Iva, Conta, Taxa FROM PlanoIVA WHERE Ano = 2026 AND Iva LIKE '9%' ORDER BY Iva").Rows;
            // Five IVA codes are created under prefix 9. Code "9" has no account (NULL), and "91"
            // points to 248921 with a rate of 23.
            Assert.Equal(new[] { "9", "91", "92", "93", "94" }, ivas.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(DBNull.Value, ivas[0][1]);
            Assert.Equal(("248921", 23m), ((string)ivas[1][1], Convert.ToDecimal(ivas[1][2])));
        }

        [Fact]
        public void Duplicate_FailsOneCompanyOnly_AndRollsItBack()
        {
            var state = Prepare("DEMO", "ALFA", "BETA");
            var val = PlanoConversionService.ValidateAll(state, _contas, _ivas);
            // ALFA already has 2489, 24892 and 248921, so it gets one error for each. The account
            // is the third space-separated word of each message.
            Assert.Equal(new[] { "ALFA 2489", "ALFA 24892", "ALFA 248921" },
                val.Where(m => m.Tipo == MessageType.Error).Select(m => m.Empresa + " " + m.Mensagem.Split(' ')[2]));
            Assert.All(val.Where(m => m.Empresa != "ALFA"), m => Assert.Equal(MessageType.Info, m.Tipo));

            var res = PlanoConversionService.ExecuteAll(state, _contas, _ivas, null, null, CancellationToken.None);

            // DEMO and BETA succeed and ALFA fails, so one company's error does not stop the
            // others.
            Assert.Equal((2, 1), (res.EmpresasOk, res.EmpresasErr));
            var erro = Assert.Single(res.Mensagens, m => m.Tipo == MessageType.Error);
            Assert.Equal("ALFA", erro.Empresa);
            Assert.Equal("A conta 2489 já existe no ano 2026.", erro.Detalhe);
            // ALFA still has only the three accounts that validation reported, so none of its new
            // rows remained after the failure.
            Assert.Equal(3, DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString("PRIALFA"),
                "SELECT Conta FROM PlanoContas WHERE Ano = 2026 AND Conta LIKE '2489%'").Rows.Count);
        }

        [Fact]
        public void Cancelled_CountsTheRemainingCompanies_AndRunsNothing()
        {
            var state = Prepare("DEMO", "BETA");
            // The token is already cancelled, so no company is processed and both selected
            // companies count as remaining.
            var res = PlanoConversionService.ExecuteAll(state, _contas, _ivas, null, null, new CancellationToken(true));

            Assert.True(res.Cancelado);
            Assert.Equal((0, 0, 2), (res.EmpresasOk, res.EmpresasErr, res.EmpresasRestantes));
            // No year filter is used, so no 2489 row may exist in DEMO at all.
            Assert.Empty(DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString("PRIDEMO"),
                "SELECT Conta FROM PlanoContas WHERE Conta LIKE '2489%'").Rows);
        }

        [Fact]
        public void ForeignKeyFailure_IsExplained()
        {
            // Account 999 is not in PRIBETA's PlanoContas, so the insert breaks the foreign key.
            // The verbose message ends by naming the statement, constraint, table and column.
            var ex = Assert.Throws<SqlException>(() => DatabaseHelper.ExecuteNonQuery(fx.ConnectionString("PRIBETA"),
                "INSERT INTO PlanoIVA (Ano, Iva, Descricao, Taxa, TipoConta, ClasseIva, Conta) VALUES (2026, '99', 'x', 0, 'D', '1', '999')"));
            Assert.EndsWith("Instrução INSERT, restrição FK_PlanoIVA_PlanoContas, tabela PlanoContas, coluna Conta.", PlanoRepository.FriendlySqlErrorVerbose(ex));
        }

        /// <summary>Seeded data, login as the program does, then the new plans of the companies as Contabilidade loads them.</summary>
        private WizardState Prepare(params string[] codigos)
        {
            // Earlier tests may have changed the data, so each preparation starts again from the
            // seed.
            fx.ResetData();
            // Clearing before Initialize means no engine or login from an earlier test carries
            // over.
            GlobalContext.Clear();
            GlobalContext.Initialize();
            GlobalContext.Engine.Version = "100";
            GlobalContext.Engine.LinhaProduto = 0;
            GlobalContext.Engine.Motor = ConnectorsHelper.GetConnector("100");
            GlobalContext.Engine.Motor.Inicializa(string.Empty, "admin", "admin", 0, "DEFAULT");

            var empresas = PlanoRepository.GetEmpresasComExercicio(2026, 1);
            // The repository returns the companies that have a 2026 exercise in code order.
            Assert.Equal(new[] { "ALFA", "BETA", "DEMO" }, empresas.Select(e => e.Codigo));
            AppSession.Ano = 2026;
            AppSession.PrefixoAntigo = "243"; AppSession.PrefixoNovo = "2489";
            AppSession.IVAPrefixoAntigo = "1"; AppSession.IVAPrefixoNovo = "9";
            // First throws if a requested code is not among the loaded companies.
            AppSession.EmpresasSelecionadas = codigos.Select(c => empresas.First(e => e.Codigo == c)).ToList();
            foreach (var emp in AppSession.EmpresasSelecionadas)
            {
                // Previews are appended company by company, in the order the companies were
                // selected.
                foreach (var pc in PlanoRepository.GetPlanoContasPreview(emp.BaseDados, 2026, "243", "2489", emp.Codigo, emp.Nome)) _contas.Add(pc);
                foreach (var iv in PlanoRepository.GetPlanoIvaPreview(emp.BaseDados, 2026, "1", "9", "2489", emp.Codigo, emp.Nome)) _ivas.Add(iv);
            }
            return WizardState.FromAppSession();
        }

        /// <summary>
        /// Splits semicolon-separated text into records. A double quote opens or closes a quoted
        /// field, and "" inside quotes gives one quote. A '\n' ends a record only outside quotes,
        /// and '\r' is dropped only outside quotes. A record is emitted only at '\n', so a last
        /// line without one is not returned. For example, a;"b;""c"""\n gives the record a and
        /// b;"c".
        /// </summary>
        private static List<string[]> ParseCsv(string text)
        {
            var records = new List<string[]>();
            var fields = new List<string>();
            var f = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote appends one quote character, and ++i skips
                    // the second one.
                    if (c != '"') f.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') f.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ';') { fields.Add(f.ToString()); f.Clear(); }
                else if (c == '\n') { fields.Add(f.ToString()); f.Clear(); records.Add(fields.ToArray()); fields.Clear(); }
                else if (c != '\r') f.Append(c);
            }
            return records;
        }
    }
}
