using System;
using Microsoft.Win32;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>
    /// Contract for sales documents. A document is identified either by branch, type, series and
    /// number, or by a single ID string, and most operations exist in both forms. Numbers are int
    /// and results are nullable, so callers must handle null. Text parameters for errors and
    /// warnings are passed by value, so any text set on them does not reach the caller.
    /// </summary>
    public interface IclsVendas
    {
        // Verifica se pode anular um documento
        System.Nullable<bool> ValidaAnulacaoDocumentoID(string ID, string Erros = "");

        // Verifica se um documento esta anulado
        System.Nullable<bool> DocumentoAnulado(string Filial, string TipoDoc, string strSerie, int NumDoc);

        // Verifica se um documento esta anulado
        System.Nullable<bool> DocumentoAnuladoID(string ID);

        // Devolve o valor do atributo indicado.
        object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int NumDoc, string Atributo);

        // Devolve o valor do atributo indicado.
        object DaValorAtributosIDLock(string ID, object[] Atributos);

        // Devolve o valor do atributo indicado.
        object DaValorAtributosIDLinhaLock(string sID, object[] Atributos);

        // Devolve o valor do atributo indicado.
        object DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int NumDoc, object[] Atributos);

        // Verifica se um documento trata transacoes Eletronicas
        System.Nullable<bool> DocumentoTrataTransacaoEletronicaEX(short TipoDocumento, string TipoDoc, string TipoEntidade, string Entidade, string IdDocB2B);

        // Verifica se um documento trata transacoes Eletronicas
        System.Nullable<bool> DocumentoTrataTransacaoEletronica(short TipoDocumento, string TipoDoc, string TipoEntidade, string Entidade);

        // Obter uma lista em XML de documentos de venda para exportar para SAFT
        object ListaDocsExportacaoSAFT(object ATEstadoDocs, System.DateTime DataInicial = default, System.DateTime DataFinal = default, string TiposLancamento = "", string SQLCamposSelect = "", bool ComunicacaoWSAT = false);

        // Actualiza o estado de envio para a AT
        void ActualizaEstadoEnvioAT(string IdCabecDoc, object ATTrataTrans);

        //Actualiza o codigo de exportação SAFT do documento
        void ActualizaATDocCodeID(string IdCabecDoc, string Valor);

        // Preenche no BE DocumentoVenda os dados relativos ao imposto de selo calculados
        // pelo PriEngine na adição de uma linha para compor o resumo do imposto de selo
        object PreencheImpostoSelo(object BEDocumentoVenda, int NumLinha = 0, object BESelo = null);

        // Preenche no BE DocumentoVenda os dados relativos ao resumo do imposto de selo
        object PreencheResumoIS(object BEDocumentoVenda, double TotalIS = 0d);

        // Cria uma autofacturação a partir dos dados contidos num SAFT
        System.Nullable<bool> ImportaAutofacturacaoSAFT(string xmlSAFT, string tmpCabec = "", string tmpDetail = "", string Erros = "");

        // Actualiza (cria ou altera) um lote de documentos de venda
        void ActualizaLote(object Documentos, string Avisos = "");

        // Imprime um documento
        System.Nullable<bool> ImprimeDocumento(string TipoDoc, string Serie, int NumDoc, string Filial, short Numvias = 0, string NomeReport = "", bool SegundaVia = false, string DestinoPDF = "", short EntidadeFacturacao = 1);

        // Valida se os campos mínimos da documento de venda estão preenchidos
        System.Nullable<bool> ValidaCamposSAFT(object Documento, ref string Erro);

        // Calcula a data de vencimento de um documento
        System.Nullable<System.DateTime> CalculaDataVencimento(System.DateTime DataDoc, string CondPag, short Dias = 0, string TipoEntidade = null, string Entidade = null);

        // Edita um docuemnto de venda 
        object Edita(string Filial, string TipoDoc, string strSerie, int NumDoc);

        // Edita um docuemnto de venda utilizando o ID correspondente (chave)
        object EditaID(string ID);

        // Actualiza um docuemnto de venda 
        void Actualiza(object clsDocumentoVenda, string strAvisos = "", string IdDocLiqRet = "", string IdDocLiqRetGar = "");

        // Recalcular os impostos de um documento de venda
        void CalculaValoresTotais(object clsDocumentoVenda);

        // Verifica se existe uma referência externa num documento de venda
        System.Nullable<bool> ExisteReferencia(string Filial, string TipoDoc, string Serie, string Entidade, string Referencia);

        // Elimina um doc de venda
        void Remove(string Filial, string TipoDoc, string strSerie, int NumDoc);

        // Valida a remoção de um doc de venda
        System.Nullable<bool> ValidaRemocao(string Filial, string TipoDoc, string strSerie, int NumDoc, ref string StrErro);

        // Verifica se o documento existe ou não
        System.Nullable<bool> Existe(string Filial, string TipoDoc, string strSerie, int NumDoc);

        // Verifica se o documento existe ou não
        System.Nullable<bool> ExisteID(string ID);

        // Obter lista linhas Doc Vendas.
        object LstLinhasDocVendas(string QueryTipo = "", System.DateTime DataIni = default, System.DateTime DataFin = default, string Artigo = "", string Cliente = "", string NumSerie = "");

        // Obter lista linhas Doc Vendas com números de série.
        object LstLinhasDocVendasNumerosSerie(string QueryTipo = "", System.DateTime DataIni = default, System.DateTime DataFin = default, string Artigo = "", string Cliente = "");

        // Edita documento identico ao documento original
        // Para ser utilizado no ConvDV para colocar a informaçao necessaria na linha do cabec em 
        // cantainer externo para depois poder ser convertido para modo ERP no Convdv
        object PreencheDadosRelacionadosEntidadeAvencas(string FilialOriginal, string TipoDocOriginal, string SerieOriginal, int NumDocOriginal, object clsDocVenda);

        // Preenche os dados relacionados d um BE DocumentoVenda (cliente na morada actual, campos de utilizador parametrizados, etc...)
        // Recebe temporariamente a morada do cliente no documento original para Preenchimento
        object PreencheDadosRelacionados(object clsDocVenda, short Preenche = -1);

        // Preenche a morada actual que esta no cabec do doc original
        object ObtemMoradaDocumentoOriginal(string Filial, string TipoDoc, string Serie, int NumDoc);

        // Sugere os dados referente a um artigo.
        object SugereArtigoLinhas(object clsDocVenda, string Artigo, double Quantidade = 1d, string Armazem = "", string Localizacao = "", double PrecoUnitario = -1d, double Desconto = -1d, string Lote = "", double QntVariavelA = 0d, double QntVariavelB = 0d, double QntVariavelC = 0d, bool AdicionaArtigoAssociado = true, bool PrecoIvaIncluido = false, double PrecoTaxaIva = 0d, string IdLinhaPai = "");

        // Adiciona a sugestão à coleção passada.
        object AdicionaLinha(object clsDocVenda, string Artigo, double Quantidade = 1d, string Armazem = "", string Localizacao = "", double PrecoUnitario = -1d, double Desconto = -1d, string Lote = "", double QntVariavelA = 0d, double QntVariavelB = 0d, double QntVariavelC = 0d, double DescEntidade = 0d, double Desc = 0d, short Arredondamento = 0, short ArredondaIva = 0, bool AdicionaArtigoAssociado = true, bool PrecoIvaIncluido = false, double PrecoTaxaIva = 0d);

        // Sugere o preco, desontos normais e de quantidade/escalao para um determinado artigo e quantidade
        void SugerePrecoDesconto(System.DateTime DataDoc, string Moeda, string Cliente, string Artigo, string Unidade, double Quantidade, double FactorConversao, double PrecoUnit, ref double PrecoSugerido, bool IvaIncluido, double TaxaIva, ref double DescontoSugerido, ref double DescontoSugerido1, ref double DescontoSugerido2, ref double DescontoSugerido3, bool SugereSemRegras = true, bool SugerePreco = true, bool SugereDesc = true, bool SoComEscaloes = false);

        // Sugere o preco, desontos normais e de quantidade/escalao para um determinado artigo e quantidade; em caso de usar contratos, pode usar o contrato passado
        void SugerePrecoDescontoEX(System.DateTime DataDoc, string Moeda, string Cliente, string Artigo, string Contrato, string Unidade, double Quantidade, double FactorConversao, double PrecoUnit, ref double PrecoSugerido, bool IvaIncluido, double TaxaIva, ref double DescontoSugerido, ref double DescontoSugerido1, ref double DescontoSugerido2, ref double DescontoSugerido3, bool SugereSemRegras = true, bool SugerePreco = true, bool SugereDesc = true, bool SoComEscaloes = false);

        // Obtem os dados do encargo financeiro para as retencoes na fonte aplicáveis no Doc para integrar posteriormente na conta corrente da entidade
        object CalculaRetencoes(object objVenda);

        // Adiciona uma linha de uma outra venda (encomenda)
        object AdicionaLinhaTransformada(object clsDocVenda, string TipoDocEnc, int NumDocEnc, int NumLinEnc, string FilialEnc = "", string strSerieEnc = "", double QuantSatisf = -1d);

        // Altera todas as linhas de um objecto da coleccao de vendas para transformacao
        object AdicionaConversaoDocumento(object clsDocVenda, string TipoDoc, int NumDoc, string Filial = "", string strSerie = "", short Inclui = -1);

        /// <summary>
        /// Returns last-price data filtered by the seller code passed in. The result is an untyped
        /// object that the caller must cast.
        /// </summary>
        object LstUltPrecoArtigoCliente(string Vendedor);

        // Valida se o documento nãoo gera stock
        System.Nullable<bool> ValidaGeraStock(string IDOriginal, string SinalDocumento);

        // Metodo para a apoio desenvolvimenot que permite inserir uma linha espacial no documento de venda com um tipo de linha
        void AdicionaLinhaEspecial(object ClsDoc, object TipoLinha, double PrecUnit = 0d, string Descricao = "");

        // Converter determinados documentos num determinado documento destino com EX
        void ConverteDocsEX(object DocsVenda, object TipoDocDestino, object strSerieDestino, bool AgruparObjectos, object strCamposAgrupamento, bool LinhaSeparadora, bool LinhaBranco, string DocumentosGerados, short AccaoRupturaStk, System.DateTime DataEmissao = default, bool IncluiComentarios = true, object colIdProjectos = null, object colDocumentosGerados = null, bool LotesAutomaticos = false);

        // Converter determinados documentos num determinado documento destino
        void ConverteDocs(object DocsVenda, object TipoDocDestino, object strSerieDestino, bool AgruparObjectos, object strCamposAgrupamento, bool LinhaSeparadora, bool LinhaBranco, string DocumentosGerados, short AccaoRupturaStk, System.DateTime DataEmissao = default, bool IncluiComentarios = true, object colIdProjectos = null, object colDocumentosGerados = null);

        // Obtém os campos adicionados pelo utilizador no cabeçalho
        object DaDefCamposUtil();

        // Obtém os campos adicionados pelo utilizador nas linhas
        object DaDefCamposUtilLinhas();

        // Procura documentos superiores (através do IDCabecOriginal)
        void ProcuraDocAnteriores(string IDCabec, object ClsDocumentos);

        // Procura documentos posteriores (através do IDCabec original do documento posterior)
        void ProcuraDocPosteriores(string IDCabec, object ClsDocumentos);

        // Procura documentos linhas superiores (através do IDLinhasOriginal)
        void ProcuraLinhasAnteriores(string IDLinha, object clsLinhas);

        // Procura linhas posteriores (através do IDLinhasOriginal da linha posterior)
        void ProcuraLinhasPosteriores(string IDLinha, object clsLinhas);

        // Procedimento para calcular o novo preco unitario de uma linha atraves dos dados que são passados no array
        System.Array CalculaPrecoLinha(string TipoLinha, bool SujeitoRetencao, double PercentagemRetencao, double DescontoEntidade, double DescontoFinanceiro, short RegimeIva, short Arredondamento, short ArredondamentoIva, double Desconto1, double Desconto2, double Desconto3, double TaxaIva, double PrecUnit, double Quantidade, string CodIva);

        // Actualiza uma atributo especifico
        void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int NumDoc, string Atributo, object Valor);

        // Actualiza os atributos deste registo na tabela de documentos
        void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int NumDoc, object Atributos);

        // Devolve o valor do atributo passado
        object DaValorAtributo(string Filial, string TipoDoc, string Serie, int NumDoc, string Atributo);

        // Devolve o valor do id passado .
        object DaValorAtributosID(string ID, object[] Atributos);

        // Devolve o valor do id dado da linha passada .
        object DaValorAtributosIDLinha(string sID, object[] Atributos);

        // Devolve os valores dos atributos passados
        object DaValorAtributos(string Filial, string TipoDoc, string Serie, int NumDoc, object[] Atributos);

        // Devolver a quantidade tratada para reserva, dada a linha de documento
        System.Nullable<double> DaQuantReservadaID(string IDLinha);

        // Devolver a quantidade tratada para reserva, dada a Serie, tipo de documento, numdoc  e numlinha
        System.Nullable<double> DaQuantReservada(string Filial, string TipoDoc, string strSerie, int NumDoc, int NumLinha);

        // Obtem a ID da linha
        string DaIDLinha(string Filial, string TipoDoc, string Serie, int NumDoc, int NumLinha);

        // Obtem a ID do documento
        string DaId(string Filial, string TipoDoc, string Serie, int NumDoc);

        // Devolver a quantidade transformada, dada a Serie, tipo de documento, numdoc  e numlinha
        System.Nullable<double> DaQuantTransformada(string Filial, string TipoDoc, string strSerie, int NumDoc, int NumLinha);

        // Devolver a quantidade transformada para reserva, dada a linha de documento
        System.Nullable<double> DaQuantTransformadaID(string IDLinha);

        // Actualiza a base de dados temporária com os dados do docVenda passado
        void ActualizaBDTemp(object clsDocumentoVenda, string Strtabelacab, string Strtabelalinha, string Strtabelanumserie, string StrTabelaDim, string strAvisos = "");

        // Apaga uma linha da tabela de documentosven
        void RemoveBDTemp(string Strtabelacab, string Strtabelalinha, string Strtabelanumserie, string Filial, string TipoDoc, string strSerie, int NumDoc, string StrTabelaDim);

        // Verifica se dois documentos são uma devolução (DevolucaoCliente=1)
        System.Nullable<bool> EDevolucao(string DocOrigem, string DocDestino);

        // Verifica se a data de documento e das linhas obedece a um calculo de todas as datas x dias menor
        System.Nullable<bool> ValidaDevolucao(System.DateTime DataOrigem, System.DateTime DataDestino, string Artigo);

        // Coloca o fecho do Item definindo o seu valor de fecho também para as aberturas
        void FechaItem(string ID);

        // Obter lista linhas Doc Vendas.
        object LstLinhasDocVendasNumerosSerieNaoTrans(string QueryTipo = "", string LinhaDocId = "", string Artigo = "", string Cliente = "");

        // Obter lista das comissões
        object LstComissoesVendedores(string strFilial, string strVendedorInicial, string strVendedorFinal, System.DateTime datDataInicial, System.DateTime datDataFinal, string strDocumentos, string strSeries, bool blnVendas = true, bool blnLiquidacoes = true, byte bytTipoCalculoLiquidacoes = 0, bool blnChefes = false, object objComissoesChefes = null, string strNomeTabelaComissoes = "", string strNomeTabelaComissoesChefe = "", bool blnMantemTabelas = false);

        // Obter resumo de vendas
        object LstResumoVendas(string strMoedaVisualizacao, string strFilial, string strDocumentos, string strSeries, string strOrigem, string strTipo, System.DateTime datDataInicial, System.DateTime datDataFinal, string strTipoEntidade, string strEntidade, string strVendedor, string strZona, string strSeccao, string strArtigo, string strFamilia, string strObraID, string strUtilizador, string strPosto);

        // Obter resumo de Encomendas
        object LstResumoEncomendas(string strMoedaVisualizacao, bool blnUnidadeBase, string strFilial, string strDocumentos, string strOrigem, string strTipoEntidade, string strEntidadeInicial, string strEntidadeFinal, string strArtigoInicial, string strArtigoFinal, string strObraID);

        // Obter lista linhas Doc Vendas.
        object LstCabecalhoDocVenda(string strFilial, string strSeries, string strTipoDocumento, string strEntidade);

        // Devolve uma lista de Créditos de um utilizador que possam ser pagos/recebidos
        object LstCreditosUtilizador(string TipoEntidade, string Entidade, string Moeda, string TipoConta, string sNatCV, string strCodigoFilial);

        // Edita as linhas existentes das dimensoes
        object EditaLinhasDimensao(string IdLinhaPai);

        // Verifica se existe uma determinada dimensao numa linha pai
        System.Nullable<bool> ExisteDimensao(string strArtigoFilho, string IdLinhaPai);

        // Verifica se existe a dimensao filha na coleccao passada
        System.Nullable<bool> ExisteDimEmColeccao(object clsLinhasVendas, string strArtigo, string IdLinhaPai = "");

        // Devolve o identificador da linha a transformar
        string DaIDLinhaATransformar(string IDLinha);

        // Actualiza um atributo especifico
        void ActualizaValorAtributoID(string ID, string Atributo, object Valor);

        // Actualiza os atributos deste registo na tabela de documentos
        void ActualizaValorAtributosID(string ID, object Atributos);

        // Devolve o documento de estorno de um documento origem, se este existir
        string DaDocDestinoEstorno(string IDCabec);

        // Valida a alcaração dos dados bem como dos docs de liquidacao e estorno
        System.Nullable<bool> ValidaActualizacao(object clsDocumentoVenda, object clsTabVenda, string SerieDocLiq, ref string StrErro, object clsSerie = null);

        // Devolve o preço total do documento (venda e liquidação)
        System.Nullable<double> DaTotalDocumento(string strIdCabec);

        // Devolve o preço total do documento (venda e liquidação)
        System.Nullable<double> DaTotalDocumentoEX(string strIdCabec, string strCodIva);

        // Cria um documento de venda de estorno (ou devolução) de um documento de venda.
        object EstornaDocumentoVenda(string IDDocumentoOrigem, string MotivoEstorno, string Observacoes, System.DateTime DataDocumentoEstorno, System.DateTime DataIntroducao, object DocumentoEstorno, bool GravaDocumentoEstorno = true, string Avisos = "");

        // Transformar documentos o objecto passado como parametro
        void TransformaDocumento(object Documentos, object DocumentoDestino, bool PreencheDadosRelacionados = false, string Avisos = "");

        // Transformar documentos o objecto passado como parametro CLSDOCUMENTOVENDA
        void TransformaDocumentoEX(System.Array Documentos, object DocumentoDestino, bool PreencheDadosRelacionados = false, string Avisos = "");

        // Transformar documentos o objecto passado como parametro CLSDOCUMENTOVENDA e efectua ou nao a gravacao do cabec destino
        void TransformaDocumentoEX2(System.Array Documentos, object DocumentoDestino, bool PreencheDadosRelacionados = false, string Avisos = "", bool GravaDocumento = true);

        // Obtém a lista de tipos de documentos em que se pode converter
        object LstTiposDocumentosParaTransformacao(string TipoDocumento);

        // Devolve se o documento esta certificado atraves do seu ID ou nao
        System.Nullable<bool> DocumentoCertificado(string ID);

        // Preenche o RegimeIva do BE passado.
        object PreencheRegimeIva(object DocumentoVenda);

        // Actualiza os dados de um rascunho.
        void ActualizaRascunho(object clsDocumentoVenda, string strAvisos = "");

        // Devolve o Rascunho associado ao ID.
        object EditaRascunhoID(string ID);

        // Verifica se existe um rascunho associado ao ID.
        System.Nullable<bool> ExisteRascunhoID(string ID);

        // Actualiza as tabelas temporarias de rascunho.
        void ActualizaTabelasRascunhos();

        // Devolve uma lista de documentos em rascunho.
        object LstDocumentosRascunho(string TipoDoc, string Serie, string Filial, string Utilizador = "");

        // Apaga o Rascunho com o ID passado
        void RemoveRascunhoID(string ID);

        // Devole o texto da ASSINATURA DIGITAL de um documento de venda, atraveś do seu ID
        string DevolveTextoAssinaturaDoc(string TipoDoc, string Serie, int NumDoc, string Filial);

        // Devole o texto da ASSINATURA DIGITAL de um documento de venda, atraveś do seu ID
        string DevolveTextoAssinaturaDocID(string ID);

        // Anula um documento de venda.
        void AnulaDocumento(string Filial, string TipoDoc, string strSerie, int NumDoc, string Motivo = "", string Observacoes = "", string Avisos = "");

        // Anula um documento de venda.
        void AnulaDocumentoID(string ID, string Motivo = "", string Observacoes = "", string Avisos = "");

        // Valida a anulacao de um documento de venda
        System.Nullable<bool> ValidaAnulacaoDocumento(string Filial, string TipoDoc, string strSerie, int NumDoc, string Erros = "");

        // Cria um novo BE DocumentoVenda
        object NovoBEDocumentoVenda();

        // Cria uma nova coleccao BE DocumentosVenda
        object NovoBEDocumentosVenda();

        // Cria uma nova coleccao BE DocumentosRastreab
        object NovoBEDocumentosRastreab();

        // Cria uma nova coleccao BE LinhasRastreabilidadeVenda 
        object NovoBELinhasRastreabilidade();

        // Cria uma nova coleccao BE LinhasDocumentoVenda
        object NovoBELinhasDocumentoVenda();

        // Cria um novo BE TabVenda
        object NovoBETabVenda();

        /// <summary>
        /// Creates a series object from the sales contract itself, alongside the other factory
        /// methods here.
        /// </summary>
        object NovoBESerie();
    }
}
