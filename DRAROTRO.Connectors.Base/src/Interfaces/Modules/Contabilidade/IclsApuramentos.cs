using System;
using Microsoft.Win32;
using DRAROTRO.Connectors.Base;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    /// <summary>
    /// Contract for closing entries. Most lookups take only the entry code, but Edita and
    /// ExisteConfiguracaoExercicio also need the year as a short.
    /// </summary>
    public interface IclsApuramentos
    {
        // Devolve os dados dos campos de utilizador
        object DaDefCamposUtil();

        // Assinatura da função Existe
        System.Nullable<bool> Existe(string Apuramento);

        // Verifica se existe a data de apuramento para efectuar um refrescamento
        System.Nullable<bool> ExisteConfiguracaoExercicio(string Apuramento, short Ano);

        // Devolve o valor do atributo passado 
        object DaValorAtributo(string Apuramento, string Atributo);

        // Devolve o valor do atributo passado 
        object DaValorAtributos(string Apuramento, object[] Atributos);

        // Apaga um apuramento 
        void Remove(string Apuramento);

        // Edita um apuramento em concreto
        object Edita(string Apuramento, short Ano);

        // Actualiza um registo na tabela
        void Actualiza(object objBEApuramento, string Avisos = "");

        // Actualiza um atributo especifico
        void ActualizaValorAtributo(string Apuramento, string Atributo, object Valor);

        // Actualiza os atributos deste registo na tabela correspondente
        void ActualizaValorAtributos(string StrChave, object Atributos);

        // Devolve uma lista de apuramentos
        object LstApuramentos(object TipoApuramento);

        // Valida a actualização que podera ser feita acima
        System.Nullable<bool> ValidaActualizacao(object BEApuramento, string StrErro);

        // Valida a remoção do apuramento em concreto
        System.Nullable<bool> ValidaRemocao(string Apuramento, string StrErro);

        /// <summary>
        /// Checks a journal and document pair for a given day. The date comes as separate short
        /// year, month and day values, not as a DateTime. TipoLancamento defaults to null.
        /// </summary>
        object DocumentoValido(string Diario, int NumDiario, string Documento, int NumDoc, short Ano, short Mes, short Dia, string Moeda, string TipoLancamento = null);

        /// <summary>
        /// Checks by year and month only, with no day, so it matches at month level.
        /// </summary>
        System.Nullable<bool> ExisteDocumentoApuramento(string Diario, string Documento, short Ano, short Mes, string Moeda, string TipoLancamento = null);

        /// <summary>
        /// Adds one generated line to the given document. Amounts are decimal, with Valor in the
        /// main currency and ValorAlt in the alternate one. Lote defaults to 0 and the optional
        /// codes default to null.
        /// </summary>
        void CriaDocumentoApuramento(object Documento, short Ano, short Mes, short Dia, string Diario, int NDiario, string Doc, int NDoc, string TipoConta, string Conta, string ContaOrigem, string Descricao, decimal Valor, decimal ValorAlt, string Natureza, object TipoOperacao, object TipoMoedaApuramento, string CIva = null, string CFluxo = null, string Recapitulativo = null, string TipoRecapitulativo = null, short Lote = 0, string TipoLancamento = null);

        /// <summary>
        /// Returns the balanced amount as a nullable decimal. The debit and credit totals are
        /// nullable and default to null when not supplied. The period is bounded by PeriodoInicial
        /// and PeriodoFinal.
        /// </summary>
        System.Nullable<decimal> SaldarContas(object cblDocumento, short Ano, string Diario, int NumeroDiario, string Documento, int NumeroDocumento, short Dia, string Conta, string Natureza, short PeriodoInicial, short PeriodoFinal, short Mes, string Descricao, bool Linha_A_Linha, string ContaDestino, object TipoOperacao, object TipoApuramento, System.Nullable<decimal> TotalDb = default, System.Nullable<decimal> TotalCr = default, string ContaTransferencia = null, string TipoLancamento = null);

        /// <summary>
        /// Runs a closing entry for a given date. The journal and document numbers default to -1,
        /// and the description and codes default to empty. The message text is passed by value.
        /// </summary>
        System.Nullable<bool> Apura(string Apuramento, short Dia, short Mes, short Ano, bool blnPorLinha, object TipoMoedaApuramento, string Mensagem, string Desc = "", string Diario = "", int NDiario = -1, string Doc = "", int NDoc = -1, bool blnIsOperLote = false, string TipoLancamento = null);

        /// <summary>
        /// Derives a processing date from a configuration type and a day count, counted from the
        /// closing-entry date.
        /// </summary>
        System.Nullable<System.DateTime> DaDataProcessamento(object TipoConfiguracao, short Dias, System.DateTime DataApuramento);

        /// <summary>
        /// Derives a due date in the same way, but counts from the document date and also depends
        /// on the closing-entry type.
        /// </summary>
        System.Nullable<System.DateTime> DaDataVencimento(object TipoApuramento, object TipoConfiguracao, short Dias, System.DateTime DataDocumento);

        /// <summary>
        /// Target-line values are read per closing entry and year, filtered by account.
        /// </summary>
        object DaValorLinhasDestino(string Apuramento, short Ano, object Conta);

        object ActualizaValorLinhasDestino(string Apuramento, short Ano, object Atributo, object Valor);

        object DaValorAtributoLock(string Apuramento, string Atributo);

        object DaValorAtributosLock(string Apuramento, object[] Atributos);

        /// <summary>
        /// NovoBEDocumento here builds the accounting document object used by
        /// CriaDocumentoApuramento and SaldarContas.
        /// </summary>
        object NovoBEApuramento();

        object NovoBEDocumento();
    }
}
