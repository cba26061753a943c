using System;
using ErpBS100;
using StdPlatBS100;
using StdBE100;
using ICblBS100;
using CblBE100;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade;

namespace DRAROTRO.Connectors.Erp10.ERP.Contabilidade 
{
    /// <summary>
    /// Thin wrapper that forwards each VAT plan call to the engine's accounting module for the
    /// given year and VAT code.
    /// </summary>
    internal class clsPlanoIVA: DisposableObject, IclsPlanoIVA
    {
        #region Constructor

        private EngineContext context;
        internal EngineContext Context
        {
            get { return context; }
        }

        public clsPlanoIVA(EngineContext ctx)
        {
            context = ctx;
        }
        #endregion

        public object DaDefCamposUtil()
        {
            return Context.Motor.Contabilidade.PlanoIVA.DaDefCamposUtil();
        }

        public bool? Existe(Int16 Ano, string Iva)
        {
            return Context.Motor.Contabilidade.PlanoIVA.Existe(Ano, Iva);
        }

        public void Remove(short Ano, string Iva)
        {
            Context.Motor.Contabilidade.PlanoIVA.Remove(Ano, Iva);
        }

        public object Edita(short Ano, string Iva)
        {
            return Context.Motor.Contabilidade.PlanoIVA.Edita(Ano, Iva);
        }

        /// <summary>
        /// The warnings argument is passed by reference to the engine, but any text it writes back
        /// stays local and does not reach the caller.
        /// </summary>
        public void Actualiza(object objBEIva, string Avisos = "")
        {
            Context.Motor.Contabilidade.PlanoIVA.Actualiza((dynamic)objBEIva, ref Avisos);
        }

        public string DaDescricao(short Ano, string Iva)
        {
            return Context.Motor.Contabilidade.PlanoIVA.DaDescricao(Ano, Iva);
        }
    }
}
