/*
 * Declares the operations a connector exposes over document types keyed by a Documento code. These
 * cover existence checks, attribute reads and writes, validation, removal, flow listings and
 * per-year numerator handling. Results are mostly object or nullable, so callers cast them and
 * check for null.
 */
namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
   public interface IclsTiposDocumento
    {
        object DaDefCamposUtil();
        bool? Existe(string Documento);
        bool? ExistemFluxos(string Documento);
        string DaDescricao(string Documento);
        object DaValorAtributo(string Documento, string Atributo);
        object DaValorAtributos(string Documento, object[] Atributos);
        void Remove(string Documento);
        /// <summary>
        /// Unlike most members here, editing also takes a year and an optional TipoLancamento that
        /// defaults to null, like the year-scoped numerator members below.
        /// </summary>
        object Edita(short Ano, string Documento, string TipoLancamento = null);
        void Actualiza(object objBEDocumentoCBL, string Avisos = "");
        void ActualizaValorAtributo(string Documento, string Atributo, object Valor);
        void ActualizaValorAtributos(string Documento, object Atributos);
        object LstTiposDocumento();
        bool? ValidaActualizacao(object BEDocumentoCBL, string StrErro);
        bool? ValidaRemocao(string Documento, string StrErro);
        bool? CodigoTemWildCards(string Codigo);
        object DocumentoApuramentos(string Documento);
        object DocumentoMovimentos(string Documento);
        void ActualizaNumerador(short Ano, string Chave, int Numerador, string TipoLancamento = null);
        bool? ExisteDoc(string Nome, string Modulo);
        /// <summary>
        /// Returns int?, so a caller must handle null separately from zero.
        /// </summary>
        int? GetNumDocActual(short Ano, string Doc, string TipoLancamento = null);
        string GetTabelaPorModulo(string Modulo);
        /// <summary>
        /// Returns void despite its Get prefix. Of its many optional parameters, only Documento and
        /// Modulo are required, and Ano defaults to 0 while TipoDocIMO defaults to -1.
        /// </summary>
        void GetInfoDoc(string Documento, string Modulo, string Descricao = null, string Diario = null, bool Recapitulativo = false, bool BalA = false, bool BalF = false, bool BalO = false, byte RecolhaTerc = 0, bool TrataRetencao = false, short TipoDocIMO = -1, bool BalAnaliticaMAlt = false, bool BalFinanceiraMAlt = false, bool BalOrcamentalMAlt = false, short Ano = 0);
        void ActualizaValorAtributoNumerador(short Ano, string Documento, string Atributo, object Valor, string TipoLancamento = null);
        object EditaFluxosDocumento(string Documento);
        int? TotalFluxosDocumento(string Documento);
        /// <summary>
        /// Linha defaults to -1, the same default as the matching member on IclsPlanoIVA.
        /// </summary>
        bool? ValidaOperacaoCategoria(string Documento, string MsgErro, int Linha = -1);
        string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "", string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "");
        object DaValorAtributoLock(string Documento, string Atributo);
        object DaValorAtributosLock(string Documento, object[] Atributos);
        object NovoBETipoDocumento();
    }
}
