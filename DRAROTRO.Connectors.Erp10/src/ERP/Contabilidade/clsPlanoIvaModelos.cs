/*
 * Forwards removal and update of VAT plan model entries to the ERP engine held in the shared
 * context. It creates empty model entities directly with new CblBEPlanoIvaModelo.
 */
using ErpBS100;
using StdPlatBS100;
using StdBE100;
using CblBE100;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade;

namespace DRAROTRO.Connectors.Erp10.ERP.Contabilidade
{
    internal class clsPlanoIvaModelos : DisposableObject, IclsPlanoIvaModelos
    {
        #region Constructor

        private EngineContext context;
        internal EngineContext Context
        {
            get { return context; }
        }

        public clsPlanoIvaModelos(EngineContext ctx)
        {
            context = ctx;
        }
        #endregion

        /// <summary>
        /// Remove goes through Motor.ContabilidadeNaoOrganizada, while Actualiza goes through
        /// Motor.Contabilidade.
        /// </summary>
        public void Remove(string Iva, string Modelo)
        {
            Context.Motor.ContabilidadeNaoOrganizada.PlanoIvaModelos.Remove(Iva, Modelo);
        }

        public void Actualiza(object objBEPlanoIvaModelo, string Avisos = "")
        {
            Context.Motor.Contabilidade.PlanoIvaModelos.Actualiza((dynamic)objBEPlanoIvaModelo, Avisos);
        }


        public object NovoBEPlanoIvaModelo()
        {
            return new CblBEPlanoIvaModelo();
        }
    }
}
