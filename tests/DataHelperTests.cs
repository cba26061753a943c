/*
 * Runs DataHelper's read and write calls against the SQL Server instance that the shared fixture
 * starts over seeded data, using the PRIDEMO and PRIALFA databases. The insert test restores the
 * seeded data afterwards, so other tests in the collection still see the original rows.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DRAROTRO.Connectors.Base.Helpers;
using Xunit;

namespace ConverteIVACaixa2026.Tests
{
    /// <summary>002's DataHelper on the SQL Server stand-in.</summary>
    [Collection("StandIns")]
    public class DataHelperTests
    {
        /// <summary>
        /// Shared across every class in the "StandIns" collection, so xUnit runs these tests one
        /// after another and not in parallel.
        /// </summary>
        private readonly StandIns fx;

        public DataHelperTests(StandIns fx) { this.fx = fx; }

        [Fact]
        public void GetSqlData_ReadsTheSeededRows()
        {
            var t = DataHelper.GetSqlData(fx.ConnectionString("PRIDEMO"),
                "SELECT DISTINCT TipoLancamento FROM TiposLancamentoExercicio WITH (NOLOCK)");

            // DISTINCT gives no guaranteed row order, so the codes are sorted before they are
            // compared.
            Assert.Equal(new[] { "000", "001" }, t.Rows.Cast<DataRow>().Select(r => (string)r[0]).OrderBy(x => x));
        }

        [Fact]
        public void ExecuteNonQuery_InsertIsReadBack()
        {
            string cs = fx.ConnectionString("PRIDEMO");
            try
            {
                Assert.True(DataHelper.ExecuteNonQuery(cs,
                    "INSERT INTO PlanoContas (Ano, Conta, Descricao, TipoConta) VALUES (2026, '2489', N'IVA de caixa', 'R')"));
                var t = DataHelper.GetSqlData(cs, "SELECT Descricao FROM PlanoContas WHERE Ano = 2026 AND Conta = '2489'");
                Assert.Equal("IVA de caixa", t.Rows.Cast<DataRow>().Single()["Descricao"]);
            }
            finally
            {
                // The insert changes the shared data. Resetting in finally puts back the seeded
                // rows even when an assert fails.
                fx.ResetData();
            }
        }

        [Fact]
        public void ExecuteNonQuery_DuplicateKey_GivesSqlError2627()
        {
            // PRIALFA's seed already holds account 2489 for 2026. SQL Server raises 2627 for a
            // primary key violation, and its message names the constraint and the duplicate key.
            var e = Assert.Throws<SqlException>(() => DataHelper.ExecuteNonQuery(fx.ConnectionString("PRIALFA"),
                "INSERT INTO PlanoContas (Ano, Conta, Descricao, TipoConta) VALUES (2026, '2489', 'x', 'R')"));

            Assert.Equal(2627, e.Number);
            Assert.Contains("'PK_PlanoContas'", e.Message);
            Assert.Contains("(2026, 2489)", e.Message);
        }
    }
}
