/*
 * Gives access to accounting features over a shared EngineContext: the VAT plan modules are
 * created on first use with the same context and disposed with this object, and
 * ReconstrucaoAcumulados rebuilds account totals for one fiscal year through the engine.
 */
using System;
using System.Data;
using ErpBS100;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Interfaces.Modules;
using DRAROTRO.Connectors.Erp10.ERP.Contabilidade;
using UpgradeHelpers.SupportHelper;

namespace DRAROTRO.Connectors.Erp10
{
    public class clsContabilidade : DisposableObject, IclsContabilidade
    {
        #region Variables

        private EngineContext context;
        private clsPlanoIVA _PlanoIVA;
        private clsPlanoIvaModelos _PlanoIVAModelos;

        #endregion Variables

        #region Propriedades

        internal EngineContext Context
        {
            get { return context; }
        }

        #endregion Propriedades

        #region Construtor

        internal clsContabilidade(ref EngineContext ctx)
        {
            // The context is only stored; ref lets the caller's variable be passed, but the
            // constructor never reassigns it.
            context = ctx;
        }

        #endregion Construtor

        #region Modulos

        /// <summary>Modulo de base de dados clsPlanoIVA / PlanoIvaClass</summary>
        public DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade.IclsPlanoIVA PlanoIVA
        {
            get
            {
                // Created on first read and reused afterwards; the check is not synchronized, and
                // after Dispose a new read creates a fresh instance.
                if (_PlanoIVA == null)
                {
                    _PlanoIVA = new clsPlanoIVA(this.Context);
                }
                return _PlanoIVA;
            }
        }

        /// <summary>Modulo de base de dados clsPlanoIvaModeloss / PlanoIvaModelosClass</summary>
        public DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade.IclsPlanoIvaModelos PlanoIvaModelos
        {
            get
            {
                if (_PlanoIVAModelos == null)
                {
                    _PlanoIVAModelos = new clsPlanoIvaModelos(this.Context);
                }
                return _PlanoIVAModelos;
            }
        }

        #endregion Modulos

        #region Dispose

        protected override void DisposeManagedResources()
        {
            if (_PlanoIVA != null)
            {
                _PlanoIVA.Dispose();
            }
            // Clearing the field keeps a repeated call from disposing the same module twice.
            _PlanoIVA = null;

            if (_PlanoIVAModelos != null)
            {
                _PlanoIVAModelos.Dispose();
            }
            _PlanoIVAModelos = null;

            base.DisposeManagedResources();
        }

        #endregion Dispose

        #region Reconstrucao Acumulados
        public void ReconstrucaoAcumulados(int Exercicio)
        {
            try
            {
                dynamic acumulados;

                // Only the exact string "100" selects the late-bound object created by name;
                // InicializaMotorADM defaults Version to an empty string, so by default the
                // engine's AcumuladosContas is used.
                if (context.Version == "100")
                {
                    acumulados = UpgradeHelpers.SupportHelper.Support.CreateObject("CblForms100.clsCblAcumulados", "");
                }
                else
                {
                    acumulados = context.Motor.Contabilidade.AcumuladosContas;
                }

                // Launch types are read with no filter on Exercicio, and one rebuild call runs per
                // distinct type; an empty table means nothing is rebuilt. Example: types "A" and
                // "B" give two calls for the given year.
                foreach (DataRow tipoLanc in DataHelper.GetSqlData(context.ConnectionString, "SELECT DISTINCT TipoLancamento FROM TiposLancamentoExercicio WITH (NOLOCK)").Rows)
                {
                    // acumulados is dynamic, so this call and its argument list are bound at run
                    // time against whichever object was chosen above.
                    acumulados.ReconstrucaoAcumulados(context.Motor.DSO, tipoLanc["TipoLancamento"].ToString(), Exercicio, true, false, false, false, false, false, false);
                }
            }
            catch (Exception)
            {
                // The caller must know that the totals were not rebuilt.
                throw;
            }
        }
        #endregion Reconstrucao Acumulados
    }
}
