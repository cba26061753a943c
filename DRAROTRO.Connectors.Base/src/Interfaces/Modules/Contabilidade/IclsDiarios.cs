using System;
using Microsoft.Win32;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    /// <summary>
    /// Contract for accounting journals. Simple lookups use only the journal code. Editing and
    /// numbering also need the year, and may take a posting type that defaults to null.
    /// </summary>
    public interface IclsDiarios
    {
        // Devolve os dados dos campos de utilizador
        object DaDefCamposUtil();

        // Assinatura da função Existe
        System.Nullable<bool> Existe(string Diario);

        // Devolve a Descrição do Diário
        string DaDescricao(string Diario);

        // Devolve o valor do atributo passado 
        object DaValorAtributo(string Diario, string Atributo);

        // Devolve o valor do atributo passado 
        object DaValorAtributos(string Diario, object[] Atributos);

        // Apaga um diário 
        void Remove(string Diario);

        // Edita um diário em concreto
        object Edita(short Ano, string Diario, string TipoLancamento = null);

        // Actualiza um registo na tabela
        void Actualiza(object objBEDiario, string Avisos = "");

        // Actualiza os atributos deste registo na tabela correspondente
        void ActualizaValorAtributos(string StrChave, object Atributos);

        // Devolve uma lista de diários
        object LstDiarios();

        // Actualiza um atributo especifico
        void ActualizaValorAtributo(string Diario, string Atributo, object Valor);

        // Valida a actualização que podera ser feita acima
        System.Nullable<bool> ValidaActualizacao(object BEDiario, string StrErro);

        // Valida a remoção do diário em concreto
        System.Nullable<bool> ValidaRemocao(string Diario, string StrErro);

        /// <summary>
        /// The block check is per year and calendar month. MesCivil is passed as a short.
        /// </summary>
        System.Nullable<bool> DiarioBloqueado(short Ano, string Diario, short MesCivil, string TipoLancamento = null);

        /// <summary>
        /// Checks whether a journal number is reserved. It can also be matched against a module and
        /// document, and NumDoc defaults to 0.
        /// </summary>
        System.Nullable<bool> DiarioReservado(short Ano, string Diario, int NumDiario, string Modulo = null, string Doc = null, int NumDoc = 0, string TipoLancamento = null);

        /// <summary>
        /// Frees a reservation. It takes the same year, journal and number keys that
        /// DiarioReservado checks.
        /// </summary>
        void AnulaReserva(short Ano, string Diario, int NumDiario, string TipoLancamento = null);

        /// <summary>
        /// Sets the counter for one journal key per year and month. The counter is an int.
        /// </summary>
        void ActualizaNumerador(short Ano, string Chave, short Mes, int Numerador, string TipoLancamento = null);

        /// <summary>
        /// Returns the current journal number as a nullable int. NumDiario defaults to 0 and the
        /// description defaults to null.
        /// </summary>
        System.Nullable<int> GetNumDiarioActual(short Ano, string Diario, short Mes, int NumDiario = 0, string Descricao = null, string TipoLancamento = null);

        /// <summary>
        /// Reserves a number for a specific module and document. This is the reservation later
        /// checked by DiarioReservado and freed by AnulaReserva.
        /// </summary>
        System.Nullable<bool> ReservaNumerador(short Ano, string Diario, int NumDiario, short Mes, string Modulo, string Doc, int NumDoc, string TipoLancamento = null);

        void ActualizaValorAtributoNumerador(short Ano, string Diario, string Atributo, object Valor, string TipoLancamento = null);

        /// <summary>
        /// Linha defaults to -1. The message text is passed by value.
        /// </summary>
        System.Nullable<bool> ValidaOperacaoCategoria(string Diario, string MsgErro, int Linha = -1);

        /// <summary>
        /// Builds a WHERE subquery text from table and field names. Every part defaults to empty.
        /// </summary>
        string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "", string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "");

        object DaValorAtributoLock(string Diario, string Atributo);

        object DaValorAtributosLock(string Diario, object[] Atributos);

        object NovoBEDiario();
    }
}
