// Stands in for the ERP's accounting assemblies: CblBE100 (entities), ICblBS100 (VAT plan and its models) and CblForms100 (accumulations).
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using CblBE100;
using ErpBS100;
using StdBE100;

namespace CblBE100
{
    public class CblBEIva
    {
        public short Ano { get; set; }
        public string Iva { get; set; }
        public string Descricao { get; set; }
        public decimal Taxa { get; set; }
        public string TipoConta { get; set; }
        public string ClasseIva { get; set; }
        public string Conta { get; set; }
    }

    public class CblBEPlanoIvaModelo
    {
        public string Iva { get; set; }
        public string Modelo { get; set; }
    }
}

namespace ICblBS100
{
    public class CblBSContabilidade
    {
        internal CblBSContabilidade(ErpBS motor) { PlanoIVA = new CblBSPlanoIVA(motor); PlanoIvaModelos = new CblBSPlanoIvaModelos(motor); }
        public CblBSPlanoIVA PlanoIVA { get; }
        public CblBSPlanoIvaModelos PlanoIvaModelos { get; }
        public CblForms100.clsCblAcumulados AcumuladosContas { get; } = new CblForms100.clsCblAcumulados();
    }

    /// <summary>The company's PlanoIVA table (VAT classes by year and code).</summary>
    public class CblBSPlanoIVA
    {
        private const string Onde = " WHERE Ano = @p0 AND Iva = @p1", Chave = " FROM PlanoIVA" + Onde;
        private readonly ErpBS motor;
        internal CblBSPlanoIVA(ErpBS motor) { this.motor = motor; }

        private DataTable Tabela(short ano, string iva) => motor.Run("SELECT *" + Chave, Erp10StandIn.Sql.Fill, ano, iva).Tables[0];
        private object Atributo(short ano, string iva, string atributo)
        {
            var t = Tabela(ano, iva);
            var v = t.Rows.Count > 0 ? t.Rows[0][atributo] : null;
            return v is DBNull ? null : v;
        }
        private int Conta(string sql, params object[] valores) => motor.Run(sql, c => Convert.ToInt32(c.ExecuteScalar()), valores);
        private bool ContaExiste(short ano, string conta) => Conta("SELECT COUNT(*) FROM PlanoContas WHERE Ano = @p0 AND Conta = @p1", ano, conta) > 0;

        public bool Existe(short ano, string iva) => Tabela(ano, iva).Rows.Count > 0;
        public string DaDescricao(short ano, string iva) => (string)Atributo(ano, iva, "Descricao");
        public object DaValorAtributo(short ano, string iva, string atributo) => Atributo(ano, iva, atributo);
        public object[] DaValorAtributos(short ano, string iva, object[] atributos) => atributos.Select(a => Atributo(ano, iva, (string)a)).ToArray();
        public object[] DaValorAtributosArray(short ano, string iva, Array atributos) => DaValorAtributos(ano, iva, atributos.Cast<object>().ToArray());
        // The stand-in takes no row locks.
        public object DaValorAtributoLock(short ano, string iva, string atributo) => Atributo(ano, iva, atributo);
        public object[] DaValorAtributosLock(short ano, string iva, object[] atributos) => DaValorAtributos(ano, iva, atributos);
        public string[] DaDefCamposUtil() => Tabela(0, "").Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(n => n.StartsWith("CDU_")).ToArray();
        public StdBELista LstPlanoIva() => motor.Consulta("SELECT * FROM PlanoIVA ORDER BY Ano, Iva");
        public CblBEIva NovoBEIVA() => new CblBEIva();

        public CblBEIva Edita(short ano, string iva)
        {
            var t = Tabela(ano, iva);
            if (t.Rows.Count == 0) throw new Exception($"A classe de IVA '{iva}' não existe em {ano}.");
            DataRow r = t.Rows[0];
            return new CblBEIva { Ano = ano, Iva = iva, Descricao = r["Descricao"] as string, Taxa = Convert.ToDecimal(r["Taxa"]),
                TipoConta = r["TipoConta"] as string, ClasseIva = r["ClasseIva"] as string, Conta = r["Conta"] as string };
        }

        public void Actualiza(CblBEIva be, ref string avisos)
        {
            object[] v = { be.Ano, be.Iva, be.Descricao, be.Taxa, be.TipoConta, be.ClasseIva, be.Conta };
            if (motor.Run("UPDATE PlanoIVA SET Descricao = @p2, Taxa = @p3, TipoConta = @p4, ClasseIva = @p5, Conta = @p6" + Onde, c => c.ExecuteNonQuery(), v) == 0)
                motor.Run("INSERT INTO PlanoIVA (Ano, Iva, Descricao, Taxa, TipoConta, ClasseIva, Conta) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", c => c.ExecuteNonQuery(), v);
        }

        public void Remove(short ano, string iva) => motor.Run("DELETE" + Chave, c => c.ExecuteNonQuery(), ano, iva);

        public void ActualizaValorAtributo(short ano, string iva, string atributo, object valor)
        {
            if (!Tabela(ano, iva).Columns.Contains(atributo)) throw new ArgumentException($"O atributo '{atributo}' não existe.");
            motor.Run($"UPDATE PlanoIVA SET [{atributo}] = @p2" + Onde, c => c.ExecuteNonQuery(), ano, iva, valor);
        }

        public void ActualizaValorAtributos(short ano, string iva, object atributos)
        {
            foreach (DictionaryEntry e in (IDictionary)atributos) ActualizaValorAtributo(ano, iva, (string)e.Key, e.Value);
        }

        public bool ValidaActualizacao(CblBEIva be, ref string erro)
        {
            erro = string.IsNullOrEmpty(be.Iva) ? "A classe de IVA não tem código."
                : be.Conta != null && !ContaExiste(be.Ano, be.Conta) ? $"A conta '{be.Conta}' não existe em {be.Ano}." : "";
            return erro == "";
        }

        public bool ValidaRemocao(short ano, string iva, ref string erro)
        {
            erro = Existe(ano, iva) ? "" : $"A classe de IVA '{iva}' não existe em {ano}.";
            return erro == "";
        }

        /// <summary>Creates the VAT class's account in the chart of accounts when it is missing there.</summary>
        public void CriaContaRazao(short ano, string iva) => motor.Run("INSERT INTO PlanoContas (Ano, Conta, Descricao, TipoConta) SELECT Ano, Conta, Descricao, 'M'"
            + Chave + " AND Conta IS NOT NULL AND NOT EXISTS (SELECT 1 FROM PlanoContas C WHERE C.Ano = PlanoIVA.Ano AND C.Conta = PlanoIVA.Conta)", c => c.ExecuteNonQuery(), ano, iva);

        public bool ValidaParteConta(short ano, string iva) => !(Atributo(ano, iva, "Conta") is string conta) || ContaExiste(ano, conta);
        public string VerificaTipoConta(short ano, string iva) => (string)Atributo(ano, iva, "TipoConta");
        public bool ContaTemMovimentos(short ano, string iva) => false; // the stand-in keeps no journal entries
        public object UltimaConta(short ano, string iva) => motor.Run("SELECT MAX(Iva) FROM PlanoIVA WHERE Ano = @p0 AND Iva LIKE @p1", c => c.ExecuteScalar(), ano, iva + "%");
        public bool ContaAnterior(short ano, string iva) => iva.Length > 1 && Existe(ano, iva.Substring(0, iva.Length - 1));
        public bool ExisteClasseIVALancamento(short ano, string iva, string tipoConta) => Conta("SELECT COUNT(*)" + Chave + " AND TipoConta = @p2", ano, iva, tipoConta) > 0;
        // The stand-in has no company categories, so nothing restricts an operation.
        public bool ValidaOperacaoCategoria(short ano, string iva, ref string msgErro, int linha = -1) => true;
        /// <summary>
        /// Returns an empty string, so a caller that appends it to its SQL adds no category
        /// condition.
        /// </summary>
        public string GeraSqlWhereCategoriaSubQuery(string tabelaPrincipal = "", string campoPrincipal = "", string tabelaFiltro = "", string campoFiltro = "", string utilizador = "") => "";
    }

    /// <summary>The company's PlanoIvaModelos table (VAT return models of a VAT class).</summary>
    public class CblBSPlanoIvaModelos
    {
        private readonly ErpBS motor;
        internal CblBSPlanoIvaModelos(ErpBS motor) { this.motor = motor; }

        public void Actualiza(CblBEPlanoIvaModelo be, string avisos) => motor.Run("INSERT INTO PlanoIvaModelos (Iva, Modelo) SELECT @p0, @p1"
            + " WHERE NOT EXISTS (SELECT 1 FROM PlanoIvaModelos WHERE Iva = @p0 AND Modelo = @p1)", c => c.ExecuteNonQuery(), be.Iva, be.Modelo);

        public void Remove(string iva, string modelo) => motor.Run("DELETE FROM PlanoIvaModelos WHERE Iva = @p0 AND Modelo = @p1", c => c.ExecuteNonQuery(), iva, modelo);
    }
}

namespace CblForms100
{
    [ComVisible(true), ProgId("CblForms100.clsCblAcumulados")]
    public class clsCblAcumulados
    {
        /// <summary>The stand-in keeps no journal entries, so there are no accumulations to rebuild.</summary>
        public void ReconstrucaoAcumulados(object dso, string tipoLancamento, int exercicio, params bool[] opcoes) { }
    }
}
