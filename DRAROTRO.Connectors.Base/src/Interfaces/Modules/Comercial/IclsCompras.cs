using DRAROTRO.Connectors.Base.Interfaces.Modules.CNO;

using System;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{   /// <summary>Contrato:ICompras</summary>
    /// <summary>
    /// Purchase documents. A document is identified either by the four keys (branch, type, series,
    /// number) or by its ID; most operations have a variant for each.
    /// </summary>
    public interface IclsCompras
    {   /// <summary>Calcula a data de vencimento de um documento utilizando a data e a condição de pagamento.</summary>
        /// <summary>
        /// The document date is untyped so a null or empty date can be passed; a null result means
        /// no due date could be computed.
        /// </summary>
        DateTime? CalculaDataVenc(object DataDoc, string CondPag, string TipoEntidade = null, string Entidade = null);
        /// <summary>Verifica a existência do artigo e valida a entidade com a ficha de fornecedores.</summary>
        bool? ExisteArtigo(string Artigo);
        /// <summary>Carrega os dados do documento de compras descrito pelos 4 parâmetros, para os objectos do cliente.</summary>
        object Edita(string Filial, string TipoDoc, string strSerie, int NumDoc);
        /// <summary>Carrega os dados do documento de compras descrito pelo ID, para os objectos .NET do cliente.</summary>
        object EditaID(string ID);
        /// <summary>Grava um documento de compras.</summary>
        void Actualiza(object clsDocCompra, string strAvisos = "", string IdDocLiqRet = "", string IdDocLiqRetGar = "");
        /// <summary>Verifica se pode ser gravado o documento de compras.</summary>
        bool? ValidaActualizacao(object clsDocCompra, object clsTabCompra, string StrErro);
        /// <summary>Verifica se o documento pode gerar stock (por via de uma funcionalidade de transformação ou de estorno).</summary>
        bool? ValidaGeraStock(string IDOriginal, string SinalDocumento);
        /// <summary>Elimina um documento de compras.</summary>
        void Remove(string Filial, string TipoDoc, string strSerie, int NumDoc);
        /// <summary>Verifica se o documento de compras pode ser eliminado.</summary>
        bool? ValidaRemocao(string Filial, string TipoDoc, string strSerie, int NumDoc, string StrErro);
        /// <summary>Calcula os valores totais do documento de compras atendendo aos valores das linhas que respeitem a ficha de entidades e o documento em si.</summary>
        void CalculaValoresTotais(object clsDocCompra);
        /// <summary>Verifica se o documento definido por: filial, tipo de documento, serie e número, existe.</summary>
        bool? Existe(string Filial, string TipoDoc, string strSerie, int NumDoc);
        /// <summary>Verifica se o documento definido por: ID do documento, existe.</summary>
        bool? ExisteID(string ID);
        /// <summary>Devolve o número atribuído ao último documento de uma determinada filial, série, tipo de documento, tipo de Entidade e respectiva referência externa passada como parâmetro.</summary>
        int? DaNumInterno(string Filial, string TipoDoc, string strSerie, string sTipoEntidade, string sEntidade, string NumDocExt);
        /// <summary>Verifica se o número externo definido por: filial, tipo de documento, número, entidade e número externo, existe.</summary>
        bool? ExisteNumExterno(string Filial, string TipoDoc, string strSerie, int NumDoc, string sTipoEntidade, string sEntidade, string NumDocExt);
        /// <summary>Carrega os dados relacionados para o documento de compra.</summary>
        object PreencheDadosRelacionados(object clsDocCompra, short Preenche = -1);
        /// <summary>Métodos de Cálculo das Despesas de Prestação</summary>
        void PreencheObjPrestacao(object objPrestacoes, double ValorTotal, string CondPag, DateTime DataInicio, string TipoEntidade = null, string Entidade = null);
        /// <summary>Adiciona a complementar objecto do documento, mais uma linha, com a informação necessária.</summary>
        object AdicionaLinha(object clsDocCompra, string Artigo, double Quantidade = 1, string Armazem = "", string Localizacao = "", double PrecoUnitario = -1, double Desconto = -1, string Lote = "", double QntVariavelA = 1, double QntVariavelB = 1, double QntVariavelC = 1, double DescEntidade = 0, double Desc = 0, short Arredondamento = 0, short ArredondaIva = 0, bool AdicionaArtigoAssociado = true, bool PrecoIvaIncluido = false, double PrecoTaxaIva = 0);
        /// <summary>Verifica o preço e o desconto a aplicar a determinado artigo em determinado documento de compra.</summary>
        void SugerePrecoDesconto(DateTime DataDoc, string Moeda, double Cambio, double CambioMBase, double CambioMAlt, short CasasDecimais, string Fornecedor, string Artigo, string Unidade, double Quantidade, double FactorConversao, double PrecoUnit, double PrecoSugerido, bool IvaIncluido, double TaxaIva, double DescontoSugerido, double DescontoSugerido1, double DescontoSugerido2, double DescontoSugerido3, bool SugereSemRegras = true, bool SugerePreco = true, bool SugereDesc = true, string DescricaoFornecedor = "");
        /// <summary>Verifica o preço e o desconto a aplicar a determinado artigo em determinado documento de compra na execução de contratos,.</summary>
        void SugerePrecoDescontoEX(DateTime DataDoc, string Moeda, double Cambio, double CambioMBase, double CambioMAlt, short CasasDecimais, string Fornecedor, string Artigo, string Contrato, string Unidade, double Quantidade, double FactorConversao, double PrecoUnit, double PrecoSugerido, bool IvaIncluido, double TaxaIva, double DescontoSugerido, double DescontoSugerido1, double DescontoSugerido2, double DescontoSugerido3, bool SugereSemRegras = true, bool SugerePreco = true, bool SugereDesc = true, string DescricaoFornecedor = "");
        /// <summary>Método para adicionar a linhas um determinado artigo com as seguintes informações. Não mexe no Preço e no Desconto das LinhasCompras.</summary>
        object SugereArtigoLinhas(object clsDocCompra, string Artigo, double Quantidade = 1, string Armazem = "", string Localizacao = "", double PrecoUnitario = -1, double Desconto = -1, string Lote = "", double QntVariavelA = 1, double QntVariavelB = 1, double QntVariavelC = 1, bool AdicionaArtigoAssociado = true, bool PrecoIvaIncluido = false, double PrecoTaxaIva = 0, string IdLinhaPai = "");
        /// <summary>Calcula os totais das retenções de acordo com o regime de IVA e com a opção do artigo.</summary>
        object CalculaRetencoes(object objCompra);
        /// <summary>Método para obter a lista de objectos de formulário de todos os campos de utilizador do módulo.</summary>
        object DaCamposUtil();
        /// <summary>Retorna os nomes dos campos de utilizador para documentos de compras.</summary>
        object DaDefCamposUtil();
        /// <summary>Retorna os nomes dos campos de utilizador das linhas de documentos de compras.</summary>
        object DaDefCamposUtilLinhas();
        /// <summary>Adiciona uma das seguintes linhas no objecto clsDoc: CHR(4) - Linha NTD, CHR(5) - Linha TLRC</summary>
        void AdicionaLinhaEspecial(object ClsDoc, object TipoLinha, double PrecUnit = 0, string Descricao = "");
        /// <summary>Converte os Documentos de Compras indicados nos parâmetros para o tipo de documento indicado.</summary>
        void ConverteDocs(object DocsCompra, object ColNumsExternos, object TipoDocDestino, object strSerieDocDestino, object DataDocDestino, bool AgruparObjectos, object strCamposAgrupamento, bool LinhaSeparadora, bool LinhaBranco, string DocumentosGerados, object colIdProjectos = null, object colDocumentosGerados = null);
        /// <summary>Cria um objecto clsDoc que será utilizado posteriormente para converter os documentos definidos nos parâmetros.</summary>
        object AdicionaConversaoDocumento(object ClsDoc, string TipoDoc, int NumDoc, string Filial = "", string strSerie = "", short Inclui = -1);
        /// <summary>Carrega os dados das linhas dos documentos de compras com a informação de determinado artigo Pai, para os objectos .NET do cliente.</summary>
        object EditaLinhasDimensao(string IdLinhaPai);
        /// <summary>Verifica se o Artigo Filho existe nas linhas</summary>
        bool? ExisteDimensao(string strArtigoFilho, string IdLinhaPai);
        /// <summary>Verifica se existe já a Linha de Cativo e no caso de existir Verifica se o Artigo Filho existe nas linhas</summary>
        bool? ExisteDimEmColeccao(object clsLinhasCompras, string strArtigo, string IdLinhaPai = "");
        /// <summary>Verifica-se se existe alguma linha de documento de compras associada à linha passada como parâmetro, no contexto dos documentos anteriores.</summary>
        void ProcuraLinhasAnteriores(string IDLinha, object clsLinhas);
        /// <summary>Verifica-se se existe alguma linha de documento de vendas associada à linha passada como parâmetro, no contexto dos documentos posteriores.</summary>
        void ProcuraLinhasPosteriores(string IDLinha, object clsLinhas);
        /// <summary>Verifica-se se existe algum documento de compras associada ao documento passado como parâmetro, no contexto dos documentos anteriores.</summary>
        void ProcuraDocAnteriores(string IDCabec, object ClsDocumentos);
        /// <summary>Verifica-se se existe algum documento de compras associada ao documento passado como parâmetro, no contexto dos documentos posteriores.</summary>
        void ProcuraDocPosteriores(string IDCabec, object ClsDocumentos);
        /// <summary>Este método indica se o NumSerie (chave pk - artigo + taxa iva + numserie) está a ser utilizado.  Leva como parâmetros de entrada o ID da linha onde o NumSerie é atribuído e o número de Série a ser validado.
        /// Os parâmetros de saída são como segue:
        /// Considera esse NumSerie como disponível para utilização, ou seja, ainda não é usado.  Neste caso, pk (artigo + taxa de Iva + NumSerie) e NUl na coluna daDocRefPos.
        /// Outro documento pois o NumSerie foi solicitado.  De facto existe mas está eliminado e nele foi também eliminado o Num.Serie.  Neste caso, pk(artigo + taxa de Iva + Num.Serie) e dadocRefPosicionado<> NUL, mas ainda vem o campo anulado do doc. de compra preenchido a .T.
        /// Outro documento pois o NumSerie foi solicitado.  O Num.Serie existe e não está anulado o doc.compras. Neste caso, pk(artigo + taxa de Iva + Num.Serie) e dadocRefPosicionado<> NUL </summary>
        object NumSerieUsado(string strIdOrigem, string NumSerie);
        /// <summary>Calcula o Preço de uma Linha atendendo às suas características</summary>
        Array CalculaPrecoLinha(string TipoLinha, bool SujeitoRetencao, double PercentagemRetencao, double DescontoEntidade, double DescontoFinanceiro, short RegimeIva, short Arredondamento, short ArredondamentoIva, double Desconto1, double Desconto2, double Desconto3, double TaxaIva, double PrecUnit, double Quantidade, string CodIva, double CustoAdicionalManual, double CustoAdicionalRateio);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        void ActualizaValorAtributo(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo, object Valor);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        void ActualizaValorAtributoID(string sID, string Atributo, object Valor);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        void ActualizaValorAtributos(string TipoDoc, int NumDoc, string Serie, string Filial, object Atributos);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        void ActualizaValorAtributosID(string sID, object Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        object DaValorAtributo(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        object DaValorAtributoID(string sID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        object DaValorAtributos(string TipoDoc, int NumDoc, string Serie, string Filial, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        object DaValorAtributosID(string sID, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos numa linha.</summary>
        object DaValorAtributosIDLinha(string sID, object[] Atributos);
        /// <summary>Actualiza as colunas ItemFechado, para que os itens definidos possam ser verificados.</summary>
        void ActualizaItensFechados(object ObjIDsItensFechados);

        /// <summary>Calcular as diferenças de conferência por taxa de iva</summary>
        void CalculaDiferencasConferenciaPorTaxasIva(object objDocCompra, object colDifMerc, object colDifIva, object colDifIva2, object colDifDesconto, double TotalDifMerc = 0, double TotalDifIVA = 0, double TotalDifIva2 = 0, double TotalDifDesconto = 0);
        /// <summary>Calcular as diferenças de conferência </summary>
        void CalculaDiferencasConferencia(object objDocCompra, double ValorDifMerc, double ValorDifIVA, double ValorDifIVA2, double ValorDifDesconto);
        /// <summary>Actualiza já quer no método ActuializaItensFechados quer no CalculaDiferenças o VPT da linha, portanto não tens de fazer nada, depois de fazer essas chamadas podes actualizar o documento</summary>
        void ActualizaVPTTotal(object ClsDoc, int NumLinha);
        /// <summary>Adiciona uma linha com o vínculo a outra.</summary>
        object AdicionaLinhaTransformada(object objDocCompra, string TipoDocEnc, int NumDocEnc, int NumLinEnc, string FilialEnc = "", string strSerieEnc = "", double QuantSatisf = -1);
        /// <summary>Altera o estado do documento, para o estado que estiver parametrizado.</summary>
        void FecharEstadoDocumento(string TipoDoc, int NumDoc, string Serie, string Filial);
        /// <summary>Carrega a informação dos estados do documento indicado em clsDocCompra.</summary>
        object LstEstadoDocumentos(string TipoDoc = "", int NumDoc = 0, string Serie = "", string Filial = "");
        /// <summary>Devolve o ID da linha do documento indicado originalmente como alvo de transformação.</summary>
        string DaIDLinhaATransformar(string IDLinha);
        /// <summary>Devolve o ID/Chave do cabeçalho do documento de Estorno do documento indicado no parâmetro IDCabec.  Se não houver estorno do documento, retorna "".</summary>
        string DaDocDestinoEstorno(string IDCabec);
        /// <summary>Devolve o Total do Documento, a DocTotal era Nula ou Zero</summary>
        double? DaTotalDocumento(string strIdCabec);
        /// <summary>Devolve o Total do Documento, por Código de Iva</summary>
        double? DaTotalDocumentoEX(string strIdCabec, string strCodIva);
        /// <summary>Estorna o Documento de Compra indicado com o ID passado no parâmetro</summary>
        object EstornaDocumentoCompra(string IDDocumentoOrigem, string MotivoEstorno, string Observacoes, DateTime DataDocumentoEstorno, DateTime DataIntroducao, object DocumentoEstorno, bool GravaDocumentoEstorno = true, string Avisos = "");
        /// <summary>Converte um Documento de Compras num outro.</summary>
        void TransformaDocumento(object Documentos, object DocumentoDestino, bool PreencheDadosRelacionados = false, string Avisos = "");
        /// <summary>Apresenta uma lista de documentos para onde o documento pode ser transformado.</summary>
        object LstTiposDocumentosParaTransformacao(string TipoDocumento);
        /// <summary>Faz a Conversão de Documentos de Compra</summary>
        void TransformaDocumentoEX(Array Documentos, object DocumentoDestino, bool PreencheDadosRelacionados = false, string Avisos = "");

        /// <summary>Método para determinar se o regime de IVA do documento de compras.</summary>
        object PreencheRegimeIva(object DocumentoCompra);

        /// <summary>Anulação de um Documento de Compras</summary>
        void AnulaDocumento(string Filial, string TipoDoc, string strSerie, int NumDoc, string Motivo = "", string Observacoes = "", string Avisos = "");
        /// <summary>Anulação de um Documento de Compras</summary>
        void AnulaDocumentoID(string ID, string Motivo = "", string Observacoes = "", string Avisos = "");
        /// <summary>Validação para saber se um Documento pode ser anulado</summary>
        bool? ValidaAnulacaoDocumento(string Filial, string TipoDoc, string strSerie, int NumDoc, string Erros = "");
        /// <summary>Validação para saber se um Documento pode ser anulado, por ID.</summary>
        bool? ValidaAnulacaoDocumentoID(string ID, string Erros = "");
        /// <summary>Verifica se o documento de compras está ou não anulado.
        /// Se a Filial, TipoDoc, serie e NumDoc não existir o método retorna "NUL"
        /// </summary>
        bool? DocumentoAnulado(string Filial, string TipoDoc, string strSerie, int NumDoc);

        /// <summary>Verifica se o documento de compras está ou não anulado.
        /// Se a Filial, TipoDoc, serie e NumDoc não existir o método retorna "NUL"
        /// </summary>
        bool? DocumentoAnuladoID(string ID);
        /// <summary>Devolve informação dos atributos definidos com bloqueio de escrita begin trans.</summary>
        object DaValorAtributoLock(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo);
        /// <summary>Devolve informação dos atributos definidos com bloqueio de escrita begin trans.</summary>
        object DaValorAtributoIDLock(string sID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos com bloqueio de escrita begin trans.</summary>
        object DaValorAtributosLock(string TipoDoc, int NumDoc, string Serie, string Filial, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos com bloqueio de escrita begin trans.</summary>
        object DaValorAtributosIDLock(string sID, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos com bloqueio de escrita begin trans.</summary>
        object DaValorAtributosIDLinhaLock(string sID, object[] Atributos);

        /// <summary>
        /// Returns whether this document type and entity take part in electronic transactions; the
        /// EX variant also takes a B2B document id.
        /// </summary>
        bool? DocumentoTrataTransacaoEletronicaEX(short TipoDocumento, string TipoDoc, string TipoEntidade, string Entidade, string IdDocB2B);
        bool? DocumentoTrataTransacaoEletronica(short TipoDocumento, string TipoDoc, string TipoEntidade, string Entidade);

        /// <summary>
        /// Returns the signature text of a document; the ID variant looks it up by document ID.
        /// </summary>
        string DevolveTextoAssinaturaDoc(string TipoDoc, int NumDoc, string Serie, string Filial);
        string DevolveTextoAssinaturaDocID(string ID);
        /// <summary>
        /// Stores the code received from the tax authority on the document header.
        /// </summary>
        void ActualizaATDocCodeID(string IdCabecDoc, string Valor);
        /// <summary>
        /// Lists self-billing documents to export to SAF-T. A default DateTime means no date bound;
        /// setting ComunicacaoWSAT selects the list for web-service communication.
        /// </summary>
        object ListaDocsExportacaoSAFTAutoFacturacao(object ATEstadoDocs, DateTime DataInicial = default(DateTime), DateTime DataFinal = default(DateTime), string TiposLancamento = "", string SQLCamposSelect = "", bool ComunicacaoWSAT = false);
        /// <summary>
        /// Records the sending status for the tax authority on the document header.
        /// </summary>
        void ActualizaEstadoEnvioAT(string IdCabecDoc, object ATTrataTrans);

        /// <summary>Envia para o Preview ou para a Impressora o documento que o utilizador definir. Para enviar para o Preview, o nomereport deve ser ""</summary>
        bool? ImprimeDocumento(string TipoDoc, string Serie, int NumDoc, string Filial, short Numvias = 0, string NomeReport = "", bool SegundaVia = false, string DestinoPDF = "");
        /// <summary>
        /// Checks whether the document's SAF-T fields are valid; the error text is in a by-value
        /// parameter, so the caller does not receive it back.
        /// </summary>
        bool? ValidaCamposSAFT(object Documento, string Erro);

        /// <summary>
        /// Factories for the header, table, instalments, lines and traceability entities used when
        /// building a purchase document.
        /// </summary>
        object NovoBEDocumentoCompra();
        object NovoBETabCompra();
        object NovoBEPrestacoes();
        object NovoBELinhasDocumentoCompra();
        object NovoBELinhasRastreabilidade();

        /// <summary>
        /// Factory for the traceability document collection.
        /// </summary>
        object NovoBEDocumentosRastreab();
    }
}
