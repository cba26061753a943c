/*
 * Checks three helpers of the connector base against hand-built data. RegistryHelper must find a
 * product's instances, line and configuration path under a registry key that the test creates and
 * then deletes. DataConvert must map one DataRow onto an entity's properties, and DataHelper must
 * turn a whole DataTable into a list of entities. The only state that outlives a test is that
 * registry key, so its test removes the key in a finally block even when an assertion fails.
 */
using System.Data;
using DRAROTRO.Connectors.Base.Dto;
using DRAROTRO.Connectors.Base.Helpers;
using Microsoft.Win32;
using Xunit;

namespace ConverteIVACaixa2026.Tests
{
    public class BaseTests
    {
        public enum Estado { Activa, Inactiva }

        /// <summary>
        /// Target entity for the mapping test: it has a nullable int, an enum filled from a string
        /// column, and a get-only property that a column of the same name must not disturb.
        /// </summary>
        public class Linha
        {
            public string Codigo { get; set; }
            public int? Ano { get; set; }
            public Estado Estado { get; set; }
            public string SoLeitura => "fixo";
        }

        [Fact]
        public void RegistryHelper_FindsProductInstancesAndPath()
        {
            // Mono keeps registry key names in lower case.
            const string root = @"SOFTWARE\Wow6432Node\DRAROTRO\SGP999";
            // The test expects version "999" of the lpProfissional line under SGP999, with "teste"
            // as the instance and ADM holding the PERCURSOCONFIG value that DaPercurso returns.
            using (var adm = Registry.LocalMachine.CreateSubKey(root + @"\teste\ADM"))
                adm.SetValue("PERCURSOCONFIG", "/srv/config");
            try
            {
                Assert.Equal(new[] { "teste" }, RegistryHelper.DrarotroInstances("999", Enums.LinhaProdutos.lpProfissional));
                Assert.Equal(Enums.LinhaProdutos.lpProfissional, RegistryHelper.GetLinhaProduct("999"));
                Assert.Equal("/srv/config", RegistryHelper.DaPercurso("999", Enums.LinhaProdutos.lpProfissional, "teste"));
                Assert.False(RegistryHelper.ExistDrarotroProdut("999", Enums.LinhaProdutos.lpEvolution));
                // For a line that has no key, the instances are expected to come back as null, not
                // as an empty array.
                Assert.Null(RegistryHelper.DrarotroInstances("999", Enums.LinhaProdutos.lpEvolution));
            }
            finally
            {
                // Deleting the whole tree keeps later runs from finding the test instance.
                Registry.LocalMachine.DeleteSubKeyTree(root);
            }
        }

        [Fact]
        public void ConvertDataRowToEntity_MapsByNameIgnoringCase()
        {
            var t = new DataTable();
            t.Columns.Add("CODIGO", typeof(string));
            // The column is lower case and holds a long, so the mapping must match names without
            // case and narrow 2026L into the int? property.
            t.Columns.Add("ano", typeof(long));
            t.Columns.Add("Estado", typeof(string));
            t.Columns.Add("SoLeitura", typeof(string));
            // No property has this name, and the test expects the column to be skipped without an
            // exception.
            t.Columns.Add("Desconhecida", typeof(string));
            t.Rows.Add("DEMO", 2026L, "Inactiva", "outro", "x");
            t.Rows.Add("ALFA", null, "Activa", null, null);
            // This row leaves Estado null, and the assertion below expects the enum's default
            // value, Activa.
            t.Rows.Add("BETA", 2025L, null, null, null);

            var a = DataConvert.ConvertDataRowToEntity<Linha>(t.Rows[0]);
            var b = DataConvert.ConvertDataRowToEntity<Linha>(t.Rows[1]);

            Assert.Equal("DEMO", a.Codigo);
            Assert.Equal(2026, a.Ano);
            Assert.Equal(Estado.Inactiva, a.Estado);
            // The get-only property keeps "fixo", so the "outro" value in the column is not
            // written to it.
            Assert.Equal("fixo", a.SoLeitura);
            Assert.Null(b.Ano);
            Assert.Equal(Estado.Activa, DataConvert.ConvertDataRowToEntity<Linha>(t.Rows[2]).Estado);
        }

        [Fact]
        public void DataHelper_ConvertToList_GivesOneEntityPerRow()
        {
            var t = new DataTable();
            t.Columns.Add("Codigo", typeof(string));
            t.Columns.Add("Selecionada", typeof(bool));
            t.Rows.Add("DEMO", true);
            t.Rows.Add("BETA", false);

            var empresas = DataHelper.ConvertToList<BeEmpresa>(t);

            Assert.Equal(new[] { "DEMO", "BETA" }, empresas.ConvertAll(e => e.Codigo).ToArray());
            // The bool column must land in Selecionada, and the row order must match the table's
            // order.
            Assert.True(empresas[0].Selecionada);
        }
    }
}
