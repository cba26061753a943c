/*
 * Declares the operations a connector exposes over entries keyed by a short year and an Iva code,
 * covering lookups, attribute reads and writes, validation, removal and account queries. Entity
 * parameters and most results are typed object, so callers cast them to whatever the
 * implementation supplies. A bool? result may also be null, which callers must handle apart from
 * false.
 */
using System;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
   public   interface IclsPlanoIVA
    {
        object DaDefCamposUtil();
        bool? Existe(short Ano, string Iva);
        string DaDescricao(short Ano, string Iva);
        object DaValorAtributo(short Ano, string Iva, string Atributo);
        object DaValorAtributos(short Ano, string Iva, object[] Atributos);
        void Remove(short Ano, string Iva);
        object Edita(short Ano, string Iva);
        /// <summary>
        /// Avisos defaults to an empty string. A C# optional default is compiled into each caller,
        /// so changing it requires the callers to be rebuilt.
        /// </summary>
        void Actualiza(object objBEIva, string Avisos = "");
        void ActualizaValorAtributos(short Ano, string Iva, object Atributos);
        object LstPlanoIva();
        void ActualizaValorAtributo(short Ano, string Iva, string Atributo, object Valor);
        bool? ValidaActualizacao(object BEIva, string StrErro);
        bool? ValidaRemocao(short Ano, string Iva, string StrErro);
        void CriaContaRazao(short Ano, string Iva);
        bool? ValidaParteConta(short Ano, string Iva);
        string VerificaTipoConta(short Ano, string Iva);
        bool? ContaTemMovimentos(short Ano, string Iva);
        object UltimaConta(short Ano, string Iva);
        bool? ContaAnterior(short Ano, string Iva);
        bool? ExisteClasseIVALancamento(short Ano, string Iva, string TipoConta);
        /// <summary>
        /// Takes a System.Array rather than object[], and this is the only use of the System import
        /// in this file.
        /// </summary>
        object DaValorAtributosArray(short Ano, string Iva, Array Atributos);
        bool? ValidaOperacaoCategoria(short Ano, string Iva, string MsgErro, int Linha = -1);
        string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "", string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "");
        object DaValorAtributoLock(short Ano, string Iva, string Atributo);
        object DaValorAtributosLock(short Ano, string Iva, object[] Atributos);
        object NovoBEIVA();
    }
}
