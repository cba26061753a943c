/*
 * Implements IErpBS as the company-level entry point into the ERP engine held by EngineContext. It
 * offers module facades, a company context built on first use, SQL query and command helpers, and
 * transaction calls that forward to Context.Motor. Queries run either directly over ADO.NET with
 * Context.ConnectionString or through the engine. Consulta, ConsultaMotor and ConsultaMotorRS call
 * Context.ValidaLicenca before querying.
 */
using System.Data;
using System.Data.SqlClient;
using StdPlatBS100;
using ErpBS100;
using StdBE100;
using AdmEngine100;
using ICblBS100;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Base.Dto;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Interfaces;
using CblBE100;
using DRAROTRO.Connectors.Erp10.ERP.Contabilidade;
using DRAROTRO.Connectors.Base.Interfaces.Modules;


namespace DRAROTRO.Connectors.Erp10
{
    public class clsErpBS : DisposableObject, IErpBS
    {

        private EngineContext context;
        private BeContextoEmpresa _Contexto;

        private IclsComercial comercial;
        private IclsContabilidade contabilidade;
        private IclsCNO contabilidadeNaoOrganizada;

        #region "[ Constructor ]"
        internal EngineContext Context
        {
            get { return context; }
        }

        internal clsErpBS(ref EngineContext ctx)
        {
            context = ctx;
            // The accounting facade shares the same context reference passed in here.
            contabilidade = new clsContabilidade(ref ctx);
        }

        #endregion

        #region "[ IErpBS ]"

        /// <summary>
        /// Built once from Context.Motor on first read, then cached. If building throws, a new
        /// empty BeContextoEmpresa is returned and nothing is cached, so the next read tries again.
        /// </summary>
        public BeContextoEmpresa Contexto
        {
            get
            {
                try
                {
                    if (_Contexto == null)
                    {
                        _Contexto = new BeContextoEmpresa(Context.Motor);
                    }
                    return _Contexto;
                }
                catch
                {
                    return new BeContextoEmpresa();
                }
            }
        }

        public IclsComercial Comercial
        {
            get { return comercial; }
        }

        public Base.Interfaces.Modules.IclsContabilidade Contabilidade
        {
            get { return contabilidade; }
        }

        public IclsCNO CNO
        {
            get { return contabilidadeNaoOrganizada; }
        }

        public DataTable Consulta(string sql)
        {
            Context.ValidaLicenca(false);
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection cn = new SqlConnection(context.ConnectionString))
                {
                    // The adapter opens and closes the connection itself and fills a table named
                    // "Data".
                    SqlDataAdapter da = new SqlDataAdapter(sql, cn);
                    da.Fill(ds, "Data");
                }
                return ds.Tables[0];
            }
        }

        public DataSet ConsultaMotor(string sql)
        {
            Context.ValidaLicenca(true);
            // With no engine it returns null without querying. Otherwise it returns the DataSet
            // behind the engine's result.
            return (Context.Motor != null) ? Context.Motor.Consulta(sql).DataSet : null;
        }

        public object ConsultaMotorRS(string sql)
        {
            Context.ValidaLicenca(false);
            return (Context.Motor != null) ? Context.Motor.Consulta(sql) : null;
        }
        public bool ExecuteNonQueryMotor(string sql)
        {
            // Returns true whenever ExecuteSQL does not throw.
            Context.Motor.DSO.ExecuteSQL(sql);
            return true;
        }

        public bool ExecuteNonQuery(string sql)
        {
            // Unlike ExecuteNonQueryMotor, this uses ADO.NET on Context.ConnectionString and
            // returns DataHelper's result.
            return DataHelper.ExecuteNonQuery(context.ConnectionString, sql);
        }

        public void IniciaTransaccao()
        {
            Context.Motor.IniciaTransaccao();
        }
        
        public void TerminaTransaccao()
        {
            Context.Motor.TerminaTransaccao();
        }

        public void DesfazTransaccao()
        {
            Context.Motor.DesfazTransaccao();
        }

        /// <summary>
        /// Drops the module references before the base class cleanup.
        /// </summary>
        protected override void DisposeUnmanagedResources()
        {
            comercial = null;
            contabilidade = null;
            contabilidadeNaoOrganizada = null;
            base.DisposeUnmanagedResources();
        }

        #endregion
    }
}
