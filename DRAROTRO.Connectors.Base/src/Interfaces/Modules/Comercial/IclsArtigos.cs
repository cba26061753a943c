using System;

using Module = DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>Contrato:IArtigoBase</summary>
    public interface IclsArtigos
    {
        /// <summary>Actualiza o preço de custo médio dos artigos.</summary>
        void ActualizaPCM(string EntradaSaida, string Artigo, double Quantidade, string strUnidade, double PrecUnit, double DescontoComercial, string Seccao, double DespesasAdicionais = 0);
        /// <summary>Actualiza o preço de custo nos artigos.</summary>
        void ActualizaPCUltimo(string Artigo, double PrecUnit, string strUnidade, double DescontoComercial, string Seccao, double DespesasAdicionais = 0);
        /// <summary>Grava na informação da data da última entrada com stocks na tabela de artigos.</summary>
        void ActualizaDataUltimaEntrada(string Artigo, DateTime Data);
        /// <summary>Grava na informação da data da última saída com stocks na tabela de artigos.</summary>
        void ActualizaDataUltimaSaida(string Artigo, DateTime Data);
        /// <summary>Actualiza a última entidade fornecedora em base de dados.</summary>
        void ActualizaUltFornecedor(string Artigo, string TipoDoc, string strSerie, int NumDoc, string Entidade);
        /// <summary>Retorna o nome do campo UTILIZADOR1 da tabela ARTIGO.</summary>
        object DaDefCamposUtil();
        /// <summary>Verifica a existência do artigo.</summary>
        bool? Existe(string Artigo);
        /// <summary>Actualiza um artigo na tabela de artigos.</summary>
        void Actualiza(object clsArtigo, string strAvisos = "");
        /// <summary>Verifica se pode ser actualizado um artigo na tabela de artigos.</summary>
        bool? ValidaActualizacao(object clsArtigo, ref string StrErro);
        /// <summary>Carrega a informação de um determinado artigo para o objecto do cliente.</summary>
        object Edita(string Artigo);
        /// <summary>Carrega a informação de um artigo para o objecto do cliente especifico para vendas.</summary>
        object EditaParaVendas(string Artigo_CodBarras, string Moeda);
        /// <summary>Elimina um artigo da tabela de artigos.</summary>
        void Remove(string Artigo);
        /// <summary>Verifica se pode ser removido um determinado artigo da tabela de artigos.</summary>
        bool? ValidaRemocao(string Artigo, ref string StrErro);
        /// <summary>Carrega os dados das tabelas relacionadas com o artigo para o objecto .NET.</summary>
        object PreencheDadosRelacionados(object clsArtigo);
        /// <summary>Devolve um atributo de um artigo existente na tabela de artigos.</summary>
        object DaValorAtributo(string Artigo, string Atributo);
        /// <summary>Devolve um ou mais atributos de um artigo existente na tabela de artigos.</summary>
        object DaValorAtributos(string strArtigo, string[] Atributos);
        /// <summary>Retorna a lista de artigos do tipo serviço.</summary>
        object LstArtigosServico();
        /// <summary>Actualiza um atributo de um artigo existente na tabela de artigos.</summary>
        void ActualizaValorAtributo(string Artigo, string Atributo, object Valor);
        /// <summary>Actualiza um ou mais atributos de um artigo existente na tabela de artigos.</summary>
        void ActualizaValorAtributos(string Artigo, object Atributos);
        /// <summary>Devolve uma lista de artigos.</summary>
        object LstArtigos();
        /// <summary>Cria um lote para o artigo indicado.</summary>
        void CriaLote(string Artigo, string Lote, string Descricao, DateTime DataFabrico, DateTime DataValidade, string Controlador, string Observacoes);
        /// <summary>Altera o codigo de um artigo para um novo codigo, alterando todas as referências a esse artigo e sugerindo as actualizações necessárias.</summary>
        string AlteraCodigoArtigo(string CodigoAnt, string NovoCodigo);
        /// <summary>Actualiza Preços e Ultimos Movimentos dos Artigos, em função dos seus Movimentos internos.</summary>
        void ActualizaRecalculoArt(string Artigo, double PCM, double PCU, double QTD, DateTime UltSaida, DateTime UltEntrada, double UltDespesaAdiCompra, double UltDescontoComCompra, int UltNumdocCompra, string UltDocCompra, string UltLote, string UltFornecedor, string UltNumSerie);
        /// <summary>Devolve o Artigo que tem um determinado Cod.Barras definido.</summary>
        string DaArtigoComCodBarras(string CodBarras);
        /// <summary>Devolve informação do stock de determinado artigo.</summary>
        object LstInfoStocks(string strArtigo, string strArmazem, string strLote, string strLocalizacao = "");
        /// <summary>Devolve o factor de conversão entre uma unidade e outra.</summary>
        double? DaFactorConversao(string sArtigo, string sUnidadeBase, string sUnidadeDestino);
        /// <summary>Devolve um valor convertido para uma determinada unidade.</summary>
        double? ConverteQtdParaUnidade(string strArtigo, string strUnidadeDestino, double dblQuantidade, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);
        /// <summary>Devolve um valor convertido para a unidade base do Artigo.</summary>
        double? ConverteQtdParaUnidadeBase(string strArtigo, string strUnidadeOrigem, double dblQuantidade, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);
        /// <summary>Devolve um valor convertido da unidade de origem para uma determinada unidade de destino.</summary>
        double? ConverteQtdUnidOrigemUnidDestino(string strArtigo, string strUnidadeOrigem, string strUnidadeDestino, double dblPreco, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);

        /// <summary>Devolve um valor convertido para uma determinada unidade.</summary>
        double? ConvertePrecoParaUnidade(string strArtigo, string strUnidadeDestino, double dblPreco, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);
        /// <summary>Devolve um valor convertido da unidade de origem para uma determinada unidade de destino.</summary>
        double? ConvertePrecoUnidOrigemUnidDestino(string strArtigo, string strUnidadeOrigem, string strUnidadeDestino, double dblPreco, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);
        /// <summary>Devolve um valor convertido para a unidade base do Artigo.</summary>
        double? ConvertePrecoParaUnidadeBase(string strArtigo, string strUnidadeOrigem, double dblPreco, bool bUsaBaseDados = true, short iArred = 0, double dFactor = 1);
        /// <summary>Devolve um valor convertido de um preço com IVA para sem IVA e vice-versa.</summary>
        double? ConvertePreco(double Preco, bool IvaIncOrig, double TaxaIvaOrig, bool IvaIncDest, double TaxaIvaDest, short CasasDecimais);

        /// <summary>Apaga um documento da tabela CabecComprasLast e das respectivas linhas.</summary>
        void ApagaUltimoDocCompra(string strTipoDoc, int lngNumDoc, string strSerie = "");
        /// <summary>Converte toda a informação de um artigo.</summary>
        object ConverteUnOrigUnDestValor(string strArtigo, string strUnidadeOrigem, string strUnidadeDestino, double dblValor, string strMoeda, object teTipoValor, object objMoeda = null);
        /// <summary>Converte toda a informação de um artigo.</summary>
        object ConverteUnOrigUnDestQuantidade(string strArtigo, string strUnidadeOrigem, string strUnidadeDestino, double dblQuantidade);
        /// <summary>Devolve o Factor de Conversão de Unidade entre a Base e o Destino .</summary>
        double? FactorConvUnBaseUnDest(string sArtigo, string sUnidadeDestino, string sUnidadeBase = null);
        /// <summary>Devolve o Factor de Conversão de Unidade entre a Origem e o Destino .</summary>
        double? FactorConvUnOrigUnDest(string sArtigo, string sUnidadeOrigem, string sUnidadeDestino);
        /// <summary>Devolve o Artigo que tem um determinado Cód.Barras definido.   
        /// </summary>
        string ExisteCodBarras(string CodBarras);
        /// <summary>Devolve um valor numérico conforme exista o artigo no modulo ou não requerido.
        /// 0- Não existe o artigo em nenhum dos módulos indicados
        /// 1- Existe o Artigo no QP
        /// 2- Existe o Artigo no Vendas ou Compras
        /// 3- Existe o Artigo no Vendas e Compras
        /// </summary>
        int? ExistemMovimentos(string sArtigo, string sModulos = "CVSN");
        /// <summary>Devolve um valor True ou False caso exista ou não lotes associados ao artigo em questão nas tabelas de Stocks ou Lotes</summary>
        bool? ExistemMovimentosLotes(string sArtigo);
        /// <summary>Procedimento para Actualizacao dos Artigos Filhos Aquando da Actualização de um Artigo Pai.</summary>
        void ActualizaArtigosFilhos(object objDimensoes, bool blnEmModoEdicao, object[] objParams);
        /// <summary>Carrega os dados duma determinada dimensão de um Artigo Filho</summary>
        object EditaDimensao(string strArtigo);
        /// <summary>Carrega os dados das dimensões dos Artigos Filhos de um determinado Artigo Pai, para os objectos .NET do cliente.</summary>
        object EditaDimensoes(string strArtigoPai);
        /// <summary>Retorna e Preenche um objecto Recordset com a Lista de Dimensões/Valores na tabela de Artigos Filhos</summary>
        object LstDimensao1(string Artigo);
        /// <summary>Retorna e Preenche um objecto Recordset com a Lista de Dimensões/Valores na tabela de Artigos Filhos</summary>
        object LstDimensao2(string Artigo);
        /// <summary>Retorna e Preenche um objecto Recordset com a Lista de Dimensões/Valores na tabela de Artigos Filhos</summary>
        object LstDimensao3(string Artigo);
        /// <summary>Carrega os dados das dimensões dos Artigos Filhos de um determinado Artigo Pai</summary>
        object LstDimensoes(string strArtigoPai);
        /// <summary>Retorna quais as dimensões dum determinado artigo que estão a ser utilizadas</summary>
        object LstDimensoesUtilizadas(string strArtigoPai);
        /// <summary>Procura o código do artigo filho pai do artigo identificado nos parâmetros.</summary>
        string DaArtigoFilho(string strArtigoPai, string strRubDim1, string strRubDim2 = "", string strRubDim3 = "");

        /// <summary>
        /// Lock variants read like DaValorAtributo but also hold a row lock, so call them inside
        /// IniciaTransaccao and TerminaTransaccao.
        /// </summary>
        object DaValorAtributoLock(string Artigo, string Atributo);
        object DaValorAtributosLock(string strArtigo, object[] Atributos);
        /// <summary>
        /// Read-only load of an item; Edita loads the item for editing.
        /// </summary>
        object Consulta(string Artigo);
        /// <summary>
        /// Read-only counterpart of EditaParaVendas; accepts either an item code or a barcode, with
        /// prices in the given currency.
        /// </summary>
        object ConsultaParaVendas(string Artigo_CodBarras, string Moeda);

        /// <summary>Verifica se existe documentos anulados com certificados associados a artigos (
        /// o artigo existe em linhas associadas ao documento anulado)</summary>
        bool? ExistemDocumentosCertificadosArtigo(string Artigo);
        /// <summary>
        /// Factories for empty entities that are filled in and passed to Actualiza, or to unit
        /// conversion in the case of the currency.
        /// </summary>
        object NovoBEArtigo();
        object NovoBEMoeda();
        object NovoBEArtigoDimensoes();
    }
}
