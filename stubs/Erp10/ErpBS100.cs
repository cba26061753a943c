// Stands in for the ERP's ErpBS100 assembly: the company engine, working on the company database through SqlClient.
using System;
using System.Data.SqlClient;
using Erp10StandIn;
using ICblBS100;
using StdBE100;

namespace ErpBS100
{
    public class ErpBS
    {
        private string cs;
        private SqlTransaction tx;

        public ErpBS() { DSO = new ErpBSDSO(this); Contabilidade = new CblBSContabilidade(this); }

        public bool CacheActiva { get; set; }
        public ErpBSContexto Contexto { get; } = new ErpBSContexto();
        public ErpBSDSO DSO { get; }
        public CblBSContabilidade Contabilidade { get; }
        public CblBSContabilidade ContabilidadeNaoOrganizada => Contabilidade;

        public void AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma tipo, string empresa, string utilizador, string password,
            StdBETipos.EmunTipoLigacao ligacao, object objLog, string instancia, bool abreExtensibilidade)
        {
            var inst = new Instancia(tipo, instancia);
            inst.ValidaEmpresa(empresa, utilizador, password, false);
            cs = inst.Cs("PRI" + empresa);
            Contexto.CodEmp = empresa;
            Contexto.EmpresaAberta = true;
        }

        public void FechaEmpresaTrabalho()
        {
            if (tx != null) DesfazTransaccao();
            cs = null;
            Contexto.CodEmp = null;
            Contexto.EmpresaAberta = false;
        }

        public StdBELista Consulta(string sql) => new StdBELista(Run(sql, Sql.Fill));

        /// <summary>Runs sql on the open company, inside the transaction while one is open.</summary>
        internal T Run<T>(string sql, Func<SqlCommand, T> f, params object[] valores) =>
            cs == null ? throw new InvalidOperationException("Nenhuma empresa aberta.") : Sql.Run(cs, tx, sql, f, valores);

        public void IniciaTransaccao()
        {
            if (tx != null) throw new InvalidOperationException("Já existe uma transacção aberta.");
            var cn = new SqlConnection(cs ?? throw new InvalidOperationException("Nenhuma empresa aberta."));
            cn.Open();
            tx = cn.BeginTransaction();
        }

        public void TerminaTransaccao() => Fecha(t => t.Commit());

        public void DesfazTransaccao() => Fecha(t => t.Rollback());

        private void Fecha(Action<SqlTransaction> fim)
        {
            var t = tx ?? throw new InvalidOperationException("Não existe nenhuma transacção aberta.");
            var cn = t.Connection;
            tx = null;
            try { fim(t); } finally { cn.Dispose(); }
        }
    }

    public class ErpBSContexto
    {
        public string CodEmp { get; internal set; }
        public bool EmpresaAberta { get; internal set; }
        /// <summary>
        /// The fiscal months, currencies and room id are fixed here rather than read from the
        /// opened company, so every company gets January to December and the euro as its base
        /// currency.
        /// </summary>
        public int IFMesInicio => 1;
        public int IFMesFim => 12;
        public string MoedaBase => "EUR";
        public string MoedaAlternativa => "";
        public string MoedaEuro => "EUR";
        public string IDAndarSala => "";
    }

    public class ErpBSDSO
    {
        private readonly ErpBS motor;
        internal ErpBSDSO(ErpBS motor) { this.motor = motor; }
        public int ExecuteSQL(string sql) => motor.Run(sql, c => c.ExecuteNonQuery());
    }
}
