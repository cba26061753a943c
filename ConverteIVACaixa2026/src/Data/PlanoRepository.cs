/*
 * Moves a company's chart of accounts and VAT classes from one code prefix to another for a fiscal
 * year. Companies come from the admin database and are kept only when their own database, named
 * "PRI" plus the company code, holds that year. The preview methods read the rows under the origin
 * prefix and compute each new code and description, and the caller marks rows Criar.
 * ValidateOptimized and ExecuteConversaoOptimized then act only on the marked rows of one company
 * at a time, so one item list may hold rows of several companies. FriendlySqlErrorVerbose turns
 * the exceptions of these steps into the text shown to the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using ConverteIVACaixa2026.Models;
using ConverteIVACaixa2026.Properties;

namespace ConverteIVACaixa2026.Data
{
    /// <summary>
    /// Reads the companies and their charts of accounts and VAT classes, validates the chosen rows and
    /// creates them in each company database.
    /// </summary>
    public static class PlanoRepository
    {
        /// <summary>
        /// Lists active companies whose headquarters location equals localizacao, in code order,
        /// keeping each only if its database has a row for ano in Exercicios; this costs one extra
        /// query per company. A missing category gives an empty DescricaoCategoria, because the
        /// LEFT JOIN yields DBNull and the as-cast turns it into null.
        /// </summary>
        public static BindingList<Empresa> GetEmpresasComExercicio(int ano, int localizacao)
        {
            var empresas = new BindingList<Empresa>();
            var t = DatabaseHelper.ExecuteQuery(AppSession.GetAdminConnectionString(),
                "SELECT e.Codigo, e.IDNome, c.Descricao FROM Empresas e LEFT JOIN CategoriasEmpresas c ON c.Categoria = e.Categoria " +
                "WHERE e.Inactiva = 0 AND e.IFLocalizacaoSede = @Loc ORDER BY e.Codigo",
                new SqlParameter("@Loc", localizacao));
            foreach (DataRow r in t.Rows)
            {
                string codigo = r["Codigo"].ToString();
                try
                {
                    // A company whose database cannot be read is left out.
                    if (DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString("PRI" + codigo),
                            "SELECT Ano FROM Exercicios WHERE Ano = @Ano", new SqlParameter("@Ano", ano)).Rows.Count == 0)
                        continue;
                }
                catch (Exception) { continue; }
                // BaseDados is built the same way as the database name used for the year check
                // above, so later calls reach the same database.
                empresas.Add(new Empresa
                {
                    Codigo = codigo,
                    Nome = r["IDNome"].ToString(),
                    BaseDados = "PRI" + codigo,
                    DescricaoCategoria = r["Descricao"] as string ?? string.Empty
                });
            }
            return empresas;
        }

        /// <summary>
        /// Accounts of the year under the origin prefix, each with the destination prefix in place of the
        /// origin one. With origin = destination the description is kept (the current plan).
        /// </summary>
        public static BindingList<PlanoContasItem> GetPlanoContasPreview(string baseDados, int ano, string prefixoOrigem,
            string prefixoDestino, string empresaCodigo, string empresaNome)
        {
            var lista = new BindingList<PlanoContasItem>();
            // The trailing % makes the LIKE a prefix match, and the Substring below then drops as
            // many leading characters as prefixoOrigem has.
            var t = DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString(baseDados),
                "SELECT Conta, Descricao, TipoConta FROM PlanoContas WHERE Ano = @Ano AND Conta LIKE @Prefixo ORDER BY Conta",
                new SqlParameter("@Ano", ano), new SqlParameter("@Prefixo", prefixoOrigem + "%"));
            foreach (DataRow r in t.Rows)
            {
                // Conta and TipoConta go through ToString, so a DBNull becomes an empty string; a
                // null or DBNull Descricao also becomes empty.
                string conta = r["Conta"].ToString(), descricao = r["Descricao"] as string ?? string.Empty, tipo = r["TipoConta"].ToString();
                // IsRoot marks TipoConta "R". The new code swaps the origin prefix for the
                // destination one by length: Conta "24321" with origin "243" and destination "249"
                // becomes "249" + "21" = "24921", and prefixes of different lengths change the
                // code's length.
                lista.Add(new PlanoContasItem
                {
                    IsRoot = tipo == "R",
                    EmpresaCodigo = empresaCodigo,
                    EmpresaNome = empresaNome,
                    Conta = conta,
                    Descricao = descricao,
                    TipoConta = tipo,
                    NovaContaCodigo = prefixoDestino + conta.Substring(prefixoOrigem.Length),
                    NovaDescricao = NovaDescricao(descricao, prefixoOrigem, prefixoDestino)
                });
            }
            return lista;
        }

        /// <summary>
        /// VAT classes of the year under the origin prefix; the VAT account moves from the old account
        /// prefix (AppSession.PrefixoAntigo) to contaPrefixo.
        /// </summary>
        public static BindingList<PlanoIvaItem> GetPlanoIvaPreview(string baseDados, int ano, string ivaPrefixoOrigem,
            string ivaPrefixoDestino, string contaPrefixo, string empresaCodigo, string empresaNome)
        {
            var lista = new BindingList<PlanoIvaItem>();
            var t = DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString(baseDados),
                "SELECT Iva, Descricao, Taxa, TipoConta, ClasseIva, Conta FROM PlanoIVA WHERE Ano = @Ano AND Iva LIKE @Prefixo ORDER BY Iva",
                new SqlParameter("@Ano", ano), new SqlParameter("@Prefixo", ivaPrefixoOrigem + "%"));
            // A null old prefix counts as empty, and the Length check below then keeps every VAT
            // account unchanged.
            string prefixoAntigo = AppSession.PrefixoAntigo ?? string.Empty;
            foreach (DataRow r in t.Rows)
            {
                string iva = r["Iva"].ToString(), descricao = r["Descricao"] as string ?? string.Empty;
                string tipo = r["TipoConta"] as string ?? string.Empty, conta = r["Conta"] as string ?? string.Empty;
                // TaxaIva is the rate with at most two decimals in the current culture, for
                // example 23.00 giving "23" and 6.5 giving "6.5" or "6,5", and it is empty when
                // Taxa is NULL. NovaContaIva replaces the old account prefix only when the VAT
                // account starts with it: with PrefixoAntigo "243" and contaPrefixo "2439", Conta
                // "24321" becomes "2439" + "21" = "243921", while "2211" stays as it is.
                lista.Add(new PlanoIvaItem
                {
                    IsRoot = tipo == "R",
                    EmpresaCodigo = empresaCodigo,
                    EmpresaNome = empresaNome,
                    IVA = iva,
                    Descricao = descricao,
                    TaxaIva = r["Taxa"] == DBNull.Value ? string.Empty : Convert.ToDecimal(r["Taxa"]).ToString("0.##"),
                    TipoConta = tipo,
                    ClasseIva = r["ClasseIva"] as string ?? string.Empty,
                    ContaIva = conta,
                    NovoIVA = ivaPrefixoDestino + iva.Substring(ivaPrefixoOrigem.Length),
                    NovaDescricao = NovaDescricao(descricao, ivaPrefixoOrigem, ivaPrefixoDestino),
                    NovaContaIva = prefixoAntigo.Length > 0 && conta.StartsWith(prefixoAntigo)
                        ? contaPrefixo + conta.Substring(prefixoAntigo.Length) : conta
                });
            }
            return lista;
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. Equal prefixes keep the description, so
        /// the current plan previews unchanged; otherwise Strings.IvaCaixaPrefixo is put in front.
        /// </summary>
        private static string NovaDescricao(string descricao, string origem, string destino)
            => origem == destino ? descricao : Strings.IvaCaixaPrefixo + descricao;

        /// <summary>Companies that already have accounts or VAT classes under the new prefixes: (code, name, accounts, VAT classes).</summary>
        public static List<(string, string, int, int)> DetectColisaoPrefixos(IEnumerable<Empresa> empresas, int ano,
            string prefixoNovo, string ivaPrefixoNovo)
        {
            var colisoes = new List<(string, string, int, int)>();
            foreach (var emp in empresas)
            {
                // Each company costs one round trip with two scalar subqueries, so the result has
                // exactly one row and Rows[0] exists even when both counts are zero. An exception
                // from any company ends the method with no result for the rest.
                var r = DatabaseHelper.ExecuteQuery(AppSession.GetEmpresaConnectionString(emp.BaseDados),
                    "SELECT (SELECT COUNT(*) FROM PlanoContas WHERE Ano = @Ano AND Conta LIKE @Conta) AS Contas, " +
                    "(SELECT COUNT(*) FROM PlanoIVA WHERE Ano = @Ano AND Iva LIKE @Iva) AS Ivas",
                    new SqlParameter("@Ano", ano), new SqlParameter("@Conta", prefixoNovo + "%"),
                    new SqlParameter("@Iva", ivaPrefixoNovo + "%")).Rows[0];
                int contas = Convert.ToInt32(r["Contas"]), ivas = Convert.ToInt32(r["Ivas"]);
                if (contas > 0 || ivas > 0) colisoes.Add((emp.Codigo, emp.Nome, contas, ivas));
            }
            return colisoes;
        }

        /// <summary>
        /// What would stop this company's conversion (nothing marked Criar; a new account or VAT class that
        /// already exists in the year) as errors; otherwise one summary message.
        /// </summary>
        public static List<ValidationMessage> ValidateOptimized(Empresa empresa, int ano, string prefixoNovo, string prefixoAntigo,
            string ivaPrefixoAntigo, string ivaPrefixoNovo, IEnumerable<PlanoContasItem> contasNovas, IEnumerable<PlanoIvaItem> ivasNovas)
        {
            var msgs = new List<ValidationMessage>();
            // Local helper that stamps each message with this company's code.
            void Add(MessageType tipo, string mensagem, string detalhe)
                => msgs.Add(new ValidationMessage { Tipo = tipo, Empresa = empresa.Codigo, Mensagem = mensagem, Detalhe = detalhe });

            // Only items marked Criar whose EmpresaCodigo equals this company's code take part.
            var contas = Selecionadas(contasNovas, empresa);
            var ivas = Selecionadas(ivasNovas, empresa);
            // When nothing is selected, the method adds a single error and returns before any
            // database access.
            if (contas.Count == 0 && ivas.Count == 0)
            {
                Add(MessageType.Error, Strings.Val_NenhumRegistoSelecionado, Strings.Val_NenhumRegistoDetalhe(empresa.Nome));
                return msgs;
            }
            try
            {
                // One query per table: the codes already under the new prefixes.
                string cs = AppSession.GetEmpresaConnectionString(empresa.BaseDados);
                // Each set holds every code under the new prefix for the year, so each check below
                // is a set lookup rather than a query per item. Both sets compare
                // case-insensitively, so a new code that differs from an existing one only in
                // letter case still counts as a duplicate.
                var contasExistentes = Codigos(cs, "SELECT Conta FROM PlanoContas WHERE Ano = @Ano AND Conta LIKE @Prefixo", ano, prefixoNovo);
                var ivasExistentes = Codigos(cs, "SELECT Iva FROM PlanoIVA WHERE Ano = @Ano AND Iva LIKE @Prefixo", ano, ivaPrefixoNovo);
                foreach (var c in contas.Where(c => contasExistentes.Contains(c.NovaContaCodigo)))
                    Add(MessageType.Error, Strings.Sql_ContaDuplicada(c.NovaContaCodigo, ano.ToString()), c.NovaDescricao);
                foreach (var i in ivas.Where(i => ivasExistentes.Contains(i.NovoIVA)))
                    Add(MessageType.Error, Strings.Sql_IvaDuplicado(i.NovoIVA, ano.ToString()), i.NovaDescricao);
            }
            catch (Exception ex)
            {
                // A failure while reading becomes one error carrying the text of
                // FriendlySqlErrorVerbose, and no summary follows, since msgs is then not empty.
                Add(MessageType.Error, Strings.Val_ErroConcluir, FriendlySqlErrorVerbose(ex));
            }
            // The Info summary appears only when no error was added, so a result without any Error
            // message means nothing stops this company's conversion.
            if (msgs.Count == 0)
                Add(MessageType.Info, Strings.Val_ConcluidaSemErros, Strings.Val_ConcluidaDetalhe(contas.Count, ivas.Count, empresa.Nome, ano));
            return msgs;
        }

        /// <summary>
        /// Creates this company's rows marked Criar in one transaction, accounts first, then VAT classes, copying
        /// the other columns of the rows they come from. A failure rolls everything back and throws.
        /// </summary>
        public static (int contas, int ivas) ExecuteConversaoOptimized(Empresa empresa, int ano, string prefixoNovo, string prefixoAntigo,
            string ivaPrefixoAntigo, string ivaPrefixoNovo, IEnumerable<PlanoContasItem> contasNovas, IEnumerable<PlanoIvaItem> ivasNovas)
        {
            int nContas = 0, nIvas = 0;
            // One connection per call; the using blocks close it even when an insert throws.
            using (var cn = new SqlConnection(AppSession.GetEmpresaConnectionString(empresa.BaseDados)))
            {
                cn.Open();
                // Every insert runs inside this transaction. If one throws, Commit is skipped and
                // disposing the transaction rolls back the inserts already made, so a company gets
                // all its marked rows or none.
                using (var tx = cn.BeginTransaction())
                {
                    // Each command must carry tx, because SqlClient rejects a command that does
                    // not name the connection's pending local transaction. The helper returns the
                    // number of rows inserted.
                    int Exec(string sql, params SqlParameter[] p)
                    {
                        using (var cmd = new SqlCommand(sql, cn, tx))
                        {
                            cmd.Parameters.AddRange(p);
                            return cmd.ExecuteNonQuery();
                        }
                    }
                    // INSERT ... SELECT copies Ano and TipoConta from the source account of the
                    // same year. If that source row is gone, nothing is inserted, no error is
                    // raised and the item adds 0 to nContas.
                    foreach (var c in Selecionadas(contasNovas, empresa))
                        nContas += Exec("INSERT INTO PlanoContas (Ano, Conta, Descricao, TipoConta) " +
                            "SELECT Ano, @Nova, @Descricao, TipoConta FROM PlanoContas WHERE Ano = @Ano AND Conta = @Conta",
                            new SqlParameter("@Nova", c.NovaContaCodigo), new SqlParameter("@Descricao", c.NovaDescricao),
                            new SqlParameter("@Ano", ano), new SqlParameter("@Conta", c.Conta));
                    // Taxa, TipoConta and ClasseIva come from the source VAT class. @ContaIva
                    // carries an explicit NVarChar(20) type so that a DBNull value still has a
                    // type, and an empty NovaContaIva is stored as NULL.
                    foreach (var i in Selecionadas(ivasNovas, empresa))
                        nIvas += Exec("INSERT INTO PlanoIVA (Ano, Iva, Descricao, Taxa, TipoConta, ClasseIva, Conta) " +
                            "SELECT Ano, @Novo, @Descricao, Taxa, TipoConta, ClasseIva, @ContaIva FROM PlanoIVA WHERE Ano = @Ano AND Iva = @Iva",
                            new SqlParameter("@Novo", i.NovoIVA), new SqlParameter("@Descricao", i.NovaDescricao),
                            new SqlParameter("@ContaIva", SqlDbType.NVarChar, 20) { Value = string.IsNullOrEmpty(i.NovaContaIva) ? (object)DBNull.Value : i.NovaContaIva },
                            new SqlParameter("@Ano", ano), new SqlParameter("@Iva", i.IVA));
                    // Reached only after every insert succeeded. The returned counts are the rows
                    // actually inserted, which can be lower than the number of marked items.
                    tx.Commit();
                }
            }
            return (nContas, nIvas);
        }

        /// <summary>The text shown for a failure: duplicate key, foreign key and timeout in words, else the messages.</summary>
        public static string FriendlySqlErrorVerbose(Exception ex)
        {
            // Walks the exception and its inner exceptions from the outside in; the first
            // recognised timeout, duplicate key or constraint error gives the text.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is TimeoutException) return Strings.Sql_Timeout;
                if (!(e is SqlException sql)) continue;
                // SqlClient reports a client-side timeout with Number -2.
                if (sql.Number == -2) return Strings.Sql_Timeout;
                // 2627 and 2601 are the SQL Server errors for a duplicate key under a unique
                // constraint or a unique index.
                if (sql.Number == 2627 || sql.Number == 2601)
                {
                    // Takes the table name without its schema and the list of key values. For
                    // "Cannot insert duplicate key row in object 'dbo.PlanoContas' ... The
                    // duplicate key value is (2026, 24921).", tabela is "PlanoContas" and chaves
                    // is "2026, 24921", so k is ["2026", "24921"] and the text is
                    // Sql_ContaDuplicada("24921", "2026"), the same (code, year) order
                    // ValidateOptimized uses. Without a match, tabela is empty and chaves is the
                    // whole message.
                    var m = Regex.Match(sql.Message, @"object '(?:\w+\.)?([^']+)'.*duplicate key value is \((.*)\)", RegexOptions.Singleline);
                    string tabela = m.Success ? m.Groups[1].Value : string.Empty, chaves = m.Success ? m.Groups[2].Value : sql.Message;
                    var k = chaves.Split(',').Select(s => s.Trim()).ToArray();
                    if (k.Length == 2 && tabela.Equals("PlanoContas", StringComparison.OrdinalIgnoreCase))
                        return Strings.Sql_ContaDuplicada(k[1], k[0]);
                    if (k.Length == 2 && tabela.Equals("PlanoIVA", StringComparison.OrdinalIgnoreCase))
                        return Strings.Sql_IvaDuplicado(k[1], k[0]);
                    // Any other table or key count, or a message the pattern did not match, is
                    // reported with the table and the raw key list.
                    return Strings.Sql_RegistoDuplicado(tabela, chaves);
                }
                // 547 is the SQL Server error for a statement that conflicts with a foreign key or
                // check constraint.
                if (sql.Number == 547)
                {
                    // The groups are the statement kind, the constraint name, the table without
                    // its schema and, when the message names one, the column, which is empty
                    // otherwise. A message that does not match is shown as it stands under the
                    // general text.
                    var m = Regex.Match(sql.Message, "The (\\w+) statement conflicted with the .*?constraint \"([^\"]*)\".*?table \"(?:\\w+\\.)?([^\"]*)\"(?:, column '([^']*)')?", RegexOptions.Singleline);
                    return Strings.Sql_ChaveEstrangeira + Environment.NewLine + (m.Success
                        ? Strings.Sql_ChaveEstrangeira_Detalhe(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value)
                        : sql.Message);
                }
            }
            // When nothing is recognised, the messages of the whole chain are joined outermost
            // first, one per line.
            var textos = new List<string>();
            for (var e = ex; e != null; e = e.InnerException) textos.Add(e.Message);
            return string.Join(Environment.NewLine, textos);
        }

        /// <summary>
        /// A null list counts as empty. The company code is compared with ==, which is ordinal and
        /// case-sensitive.
        /// </summary>
        private static List<PlanoContasItem> Selecionadas(IEnumerable<PlanoContasItem> itens, Empresa empresa)
            => (itens ?? Enumerable.Empty<PlanoContasItem>()).Where(c => c.Criar && c.EmpresaCodigo == empresa.Codigo).ToList();

        private static List<PlanoIvaItem> Selecionadas(IEnumerable<PlanoIvaItem> itens, Empresa empresa)
            => (itens ?? Enumerable.Empty<PlanoIvaItem>()).Where(i => i.Criar && i.EmpresaCodigo == empresa.Codigo).ToList();

        private static HashSet<string> Codigos(string cs, string sql, int ano, string prefixo)
            => new HashSet<string>(DatabaseHelper.ExecuteQuery(cs, sql, new SqlParameter("@Ano", ano), new SqlParameter("@Prefixo", prefixo + "%"))
                .Rows.Cast<DataRow>().Select(r => r[0].ToString()), StringComparer.OrdinalIgnoreCase);
    }
}
