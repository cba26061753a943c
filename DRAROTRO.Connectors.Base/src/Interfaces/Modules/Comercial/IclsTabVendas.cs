using System;
using Microsoft.Win32;
using DRAROTRO.Connectors.Base;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>
    /// Contract for sales document types, keyed by the document type code. It also covers the date
    /// periods kept per document type.
    /// </summary>
    public interface IclsTabVendas
    {
        // Devolve o documento passado.
        object Edita(string Documento);

        // Verifica se um documento existe ou não
        System.Nullable<bool> Existe(string Documento);

        // Devolve o número de documentos
        System.Nullable<short> DaNumDocVendas();

        // Devolve uma lista de documentos associados a vendas.
        object LstDocVendas();

        // Devolve uma lista de documentos associados a encomendas
        object LstDocEncomendas();

        //Devolve tdo os registos da TabVendas
        object LstTodosDocVendas();

        // Actualiza os dados de um documento em concreto.
        void Actualiza(object clsDocumentoVenda, string strAvisos = "");

        // Valida a actualização de um documento.
        System.Nullable<bool> ValidaActualizacao(object clsDocumentoVenda, string StrErro);

        // Apaga o documento passado.
        void Remove(string Documento);

        // Valida a remoção do documento passado.
        System.Nullable<bool> ValidaRemocao(string Documento, string StrErro);

        // Devolve a natureza do documento passado na PD (Primeiro Documento) ou ND (NotaDebito).
        string DaNaturezaDoc(string TipoDocumento);

        // Verifica a existência de um registo associado a este documento num período com as datas identicas
        System.Nullable<bool> ExistePeriodo(string strDocumento, System.DateTime datDataInicial, System.DateTime datDataFinal);

        // Remove o registo passado.
        void RemovePeriodo(string strDocumento, System.DateTime datDataInicial, System.DateTime datDataFinal);

        // Actualiza os dados do registo relativo a este documento.
        void ActualizaPeriodo(string strDocumento, System.DateTime datDataInicial, System.DateTime datDataFinal);

        // Valida a actualização de dos dados do registo relativo a este documento.
        System.Nullable<bool> ValidaActualizacaoPeriodo(System.DateTime datDataInicio, System.DateTime datDataFim, string StrErro);

        // Devolve uma lista de período de bloqueio para o doucmento passado.
        object LstPeriodos(string strDocumento);

        // Remove os registos relativos a este documento.
        void RemoveTodosPeriodos(string strDocumento);

        // Verifica se o período relativo à data é válido.
        System.Nullable<bool> PeriodoBloqueado(string strDocumento, System.DateTime datData);

        // Actualiza o atributo passado.
        void ActualizaValorAtributo(string Documento, string Atributo, object Valor);

        // Actualiza os atributos passados.
        void ActualizaValorAtributos(string Documento, object Atributos);

        // Obtem a definição dos campos de utilizador.
        object DaDefCamposUtil();

        // Devolve o valor do atributo passado.
        object DaValorAtributo(string Documento, string Atributo);

        // Devolve os valores dos atributos passados.
        object DaValorAtributos(string Documento, object[] Atributos);
        // Sugerir a condição de pagamento para o tipo de documento.
        string SugereCondPag(string TipoDoc);

        // Verifica se existem documentos certificados para o tipo de documento passado.
        // Útil para impossibilitar a remoção de tipos de documentos em que são usados.
        System.Nullable<bool> ExistemDocumentosCertificados(string TipoDoc);

        // Devolve o valor do atributo indicado.
        object DaValorAtributoLock(string Documento, string Atributo);

        // Devolve os valores dos atributos indicado.
        object DaValorAtributosLock(string Documento, object[] Atributos);

        // Cria um novo objecto BETabVenda.
        object NovoBETabVenda();
    }
}
