/*
 * Exposes the engine's accounting VAT plan through IclsPlanoIVA, forwarding each call to
 * Context.Motor.Contabilidade.PlanoIVA. Most operations key an entry by year (a short) and VAT
 * code. Entity arguments typed as object are cast to dynamic, so the engine overload is bound at
 * run time from the object's actual type. Validation and update methods that report text pass
 * their string parameter by ref to the engine.
 */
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
    internal class clsPlanoIVA: DisposableObject, IclsPlanoIVA
    {
        #region Constructor

        private EngineContext context;
        internal EngineContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Keeps the given context. Every call reads Context.Motor at call time, so it uses
        /// whatever engine the context holds then.
        /// </summary>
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
            // Int16 and short are the same type, so Ano passes to the engine unchanged.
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

        public void Actualiza(object objBEIva, string Avisos = "")
        {
            // An object that matches no engine overload fails with a RuntimeBinderException at
            // this call, not at compile time.
            Context.Motor.Contabilidade.PlanoIVA.Actualiza((dynamic)objBEIva, ref Avisos);
        }

        public string DaDescricao(short Ano, string Iva)
        {
            return Context.Motor.Contabilidade.PlanoIVA.DaDescricao(Ano, Iva);
        }

        public object DaValorAtributo(short Ano, string Iva, string Atributo) => Context.Motor.Contabilidade.PlanoIVA.DaValorAtributo(Ano, Iva, Atributo);
        /// <summary>
        /// Takes the attribute names as object[], while DaValorAtributosArray takes a plain Array.
        /// </summary>
        public object DaValorAtributos(short Ano, string Iva, object[] Atributos) => Context.Motor.Contabilidade.PlanoIVA.DaValorAtributos(Ano, Iva, Atributos);
        public void ActualizaValorAtributos(short Ano, string Iva, object Atributos) => Context.Motor.Contabilidade.PlanoIVA.ActualizaValorAtributos(Ano, Iva, Atributos);
        public object LstPlanoIva() => Context.Motor.Contabilidade.PlanoIVA.LstPlanoIva();
        public void ActualizaValorAtributo(short Ano, string Iva, string Atributo, object Valor) => Context.Motor.Contabilidade.PlanoIVA.ActualizaValorAtributo(Ano, Iva, Atributo, Valor);
        /// <summary>
        /// As in Actualiza, the dynamic cast picks the engine overload from the entity's runtime
        /// type.
        /// </summary>
        public bool? ValidaActualizacao(object BEIva, string StrErro) => Context.Motor.Contabilidade.PlanoIVA.ValidaActualizacao((dynamic)BEIva, ref StrErro);
        public bool? ValidaRemocao(short Ano, string Iva, string StrErro) => Context.Motor.Contabilidade.PlanoIVA.ValidaRemocao(Ano, Iva, ref StrErro);
        /// <summary>
        /// Creates the ledger account for the given year and VAT code through the engine.
        /// </summary>
        public void CriaContaRazao(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.CriaContaRazao(Ano, Iva);
        public bool? ValidaParteConta(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.ValidaParteConta(Ano, Iva);
        public string VerificaTipoConta(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.VerificaTipoConta(Ano, Iva);
        public bool? ContaTemMovimentos(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.ContaTemMovimentos(Ano, Iva);
        /// <summary>
        /// Returns the engine's result typed as object, so callers must cast it themselves.
        /// </summary>
        public object UltimaConta(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.UltimaConta(Ano, Iva);
        public bool? ContaAnterior(short Ano, string Iva) => Context.Motor.Contabilidade.PlanoIVA.ContaAnterior(Ano, Iva);
        public bool? ExisteClasseIVALancamento(short Ano, string Iva, string TipoConta) => Context.Motor.Contabilidade.PlanoIVA.ExisteClasseIVALancamento(Ano, Iva, TipoConta);
        public object DaValorAtributosArray(short Ano, string Iva, Array Atributos) => Context.Motor.Contabilidade.PlanoIVA.DaValorAtributosArray(Ano, Iva, Atributos);
        /// <summary>
        /// Linha defaults to -1 and reaches the engine as given.
        /// </summary>
        public bool? ValidaOperacaoCategoria(short Ano, string Iva, string MsgErro, int Linha = -1) => Context.Motor.Contabilidade.PlanoIVA.ValidaOperacaoCategoria(Ano, Iva, ref MsgErro, Linha);
        /// <summary>
        /// Empty-string defaults are forwarded as they are, so an argument the caller omits arrives
        /// as "".
        /// </summary>
        public string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "", string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "") => Context.Motor.Contabilidade.PlanoIVA.GeraSqlWhereCategoriaSubQuery(TabelaPrincipal, CampoPrincipal, TabelaFiltro, CampoFiltro, Utilizador);
        /// <summary>
        /// The Lock variants take the same arguments as DaValorAtributo and DaValorAtributos.
        /// </summary>
        public object DaValorAtributoLock(short Ano, string Iva, string Atributo) => Context.Motor.Contabilidade.PlanoIVA.DaValorAtributoLock(Ano, Iva, Atributo);
        public object DaValorAtributosLock(short Ano, string Iva, object[] Atributos) => Context.Motor.Contabilidade.PlanoIVA.DaValorAtributosLock(Ano, Iva, Atributos);
        /// <summary>
        /// Gets a new VAT entity from the engine, whereas clsPlanoIvaModelos builds its entity
        /// directly with new.
        /// </summary>
        public object NovoBEIVA() => Context.Motor.Contabilidade.PlanoIVA.NovoBEIVA();
    }
}
