using System;
using Microsoft.Win32;
using DRAROTRO.Connectors.Base;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>
    /// Contract for numbering series, keyed by module, document type and series code. Most methods
    /// take that same triple, so callers must always pass all three to reach one series. Results
    /// come back as object or nullable values, so callers must cast them and check for null.
    /// </summary>
    public interface IclsSeries
    {
        // Obter os campos de utilizador
        object DaDefCamposUtil(string strModulo);

        // Assinatura da função Existe
        System.Nullable<bool> Existe(string strModulo, string strDocumento, string strSerie);

        // Devolve os atributos passados em BE
        object DaValorAtributos(string strModulo, string strDocumento, string strSerie, object[] Atributos);

        // Devolve o valor do atributo passado 
        object DaValorAtributo(string strModulo, string strDocumento, string strSerie, string strAtributo);

        // Apaga uma serie 
        void Remove(string strModulo, string strDocumento, string strSerie);

        // Edita uma serie em concreto
        object Edita(string strModulo, string strDocumento, string strSerie);

        // Actualiza um atributo especifico
        void ActualizaValorAtributo(string strModulo, string strDocumento, string strSerie, string strAtributo, object varValor);

        // Actualiza os atributos deste registo na tabela correspondente
        void ActualizaValorAtributos(string strModulo, string strDocumento, string strSerie, object Atributos);

        //Limpa os documentos factos por defeito
        void LimpaSeriesPorDefeito(string strModulo, string strTipoDoc, System.DateTime datDataInicial, System.DateTime datDataFinal);

        // Actualiza um registo na tabela
        void Actualiza(string strModulo, object objSerie);

        // Valida a actualização que podera ser feita acima
        System.Nullable<bool> ValidaActualizacao(object objSerie, string strErroValidacao);

        // Valida a remoção de uma serie 
        System.Nullable<bool> ValidaRemocao(string strModulo, string strDocumento, string strSerie, string strErroValidacao);

        //Listagem de Series
        object ListaSeries(string strModulo, string strDocumento, bool blnVerInactivas);

        //Remove todas as series
        void RemoveSeries(string strModulo, string strDocumento);

        //Determinacao da serie por defeito
        string DaSerieDefeito(string strModulo, string strDocumento, object datDataDoc = null);

        /// <summary>
        /// Variant of DaSerieDefeito that also takes a series, a position and an optional prepared
        /// series list. The position is a short, matching the short returned by DaProximaOrdem and
        /// DaPosicaoChave. The date and the list are typed object, so null is the value used when
        /// they are not given.
        /// </summary>
        string DaSerieDefeitoLista(string strModulo, string strDocumento, string strSerie, short intPosicao, object datDataDoc = null, object objListaSeries = null);

        // Sugere um numero para uma determinada serie
        System.Nullable<int> ProximoNumero(string strModulo, string strDocumento, string strSerie, bool blnLockRegisto = false);

        // Indica se uma serie esta ou não inactiva
        System.Nullable<bool> SerieInactiva(string strModulo, string strDocumento, string strSerie);

        // Valida o limite maximo e minimo desta serie
        System.Nullable<bool> LimitesValidos(string strModulo, string strDocumento, string strSerie, int lngNumero);

        // Sugere uma data possivel para efectuar um documento 
        System.Nullable<System.DateTime> SugereDataDocumento(string strModulo, string strDocumento, string strSerie);

        /// <summary>
        /// Same lookup as SugereDataDocumento, but takes a reference date. The date is a
        /// non-nullable DateTime, so callers must always supply one.
        /// </summary>
        System.Nullable<System.DateTime> SugereDataDocumento2(string strModulo, string strDocumento, string strSerie, System.DateTime dtData);

        // Actualiza o ultimo numero desta serie/documento
        void ActualizaNumerador(string strModulo, string strDocumento, string strSerie, int lngNumDoc, System.DateTime datDataDoc);

        // Obtem a configuracao das series - se tem assinaturas digitais e/ou ce - das series
        string DaConfig(string strModulo, string strDocumento, string strSerie);

        // Indica se uma determinada serie esta ou nao a ser referenciada por documentos, precos por cliente ou margens negociadas
        System.Nullable<bool> SerieReferenciada(string strModulo, string strDocumento, string strSerie);

        // Valida os parametros de acordo com o definido nas series ou nos parametros gestao comercial
        System.Nullable<bool> ValidacaoParametros(string strModulo, string strDocumento, string strSerie, int lngNumDoc, System.DateTime datData, object objSerie = null);

        // Valida as datas da serie nos limites definidos nos parametros gerais da serie 
        System.Nullable<bool> DatasValidas(object objSerie, System.DateTime datDataDocumento);

        // Obtem a série à posição indicada na ordem configurada (parâmetros gerais -> ordem de série nos documentos (ErpSistema.Parametros)
        // Se obtiver a última posição, coloca a nulo
        System.Nullable<short> DaProximaOrdem(string strModulo, string strDocumento);

        // Faz a validacao das series em memoria
        System.Nullable<bool> ValidarSeriesDefeito(string strModulo, string strDocumento, object objBeColl, string strErroValidacao);

        // Devolve o valor da chave para a série e documento passado no parâmetro BE
        string DaValorChave(string strModulo, object objBE);

        // Devolve a posição da série no array para pesquisa rápida
        System.Nullable<short> DaPosicaoChave(string strDocumento, string strSerie, object objBeColl);

        // Devolve o valor dos atributos da série passados em BE
        object DaValorAtributosLock(string strModulo, string strDocumento, string strSerie, object[] Atributos);

        // Devolve o valor de um atributo à série em concreto
        object DaValorAtributoLock(string strModulo, string strDocumento, string strSerie, string strAtributo);

        // Retorna a existencia ou inexistencia de um ficheiro de backup para repor series
        System.Nullable<bool> ExisteReposicaoBackUP(object ValoresDevolvidos = null);

        // Adiciona uma linha a tabela ErpSistema.LogSeriesReposicao com as series que foram inutilizadas por terem saltos na sua numeração
        void ActualizaLogSeriesReposicao(string Utilizador, System.DateTime DataReposicao, string IdEventoLog, string IdLog, object Series = null);

        // Indica se dada uma serie esta presente numa linha da tabela ErpSistema.LogSeriesReposicao
        System.Nullable<bool> SeriePresenteEmLogReposicao(string Modulo, string TipoDoc, string Serie);

        // Cria um novo objecto BESerie
        object NovoBESerie();

        // Cria um nova coleccao para o BE
        object NovoBESeries();
    }
}
