/*
 * One company's ERP session: its context, the Comercial, Contabilidade and CNO module contracts,
 * raw SQL query and command calls, and three transaction calls.
 */
using System.Data;

using DRAROTRO.Connectors.Base.Dto;
using DRAROTRO.Connectors.Base.Interfaces.Modules;

namespace DRAROTRO.Connectors.Base.Interfaces
{
    public interface IErpBS
    {
        BeContextoEmpresa Contexto { get; }

        // Módulos.
        IclsComercial Comercial { get; }
        IclsContabilidade Contabilidade { get; }
        IclsCNO CNO { get; }
                
        /// <summary>
        /// The three query calls differ only in what they return: a DataTable, a DataSet, or an
        /// untyped object.
        /// </summary>
        DataTable Consulta(string sql);
        DataSet ConsultaMotor(string sql);
        object ConsultaMotorRS(string sql);

        /// <summary>
        /// Both command calls report their outcome as a bool and not as a count of affected rows.
        /// </summary>
        bool ExecuteNonQueryMotor(string sql);
        bool ExecuteNonQuery(string sql);

        void IniciaTransaccao();
        void TerminaTransaccao();
        void DesfazTransaccao();
    }
}
