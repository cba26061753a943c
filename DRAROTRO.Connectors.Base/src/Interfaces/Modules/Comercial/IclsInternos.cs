using System;
using System.Runtime.InteropServices;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>
    /// Internal documents. The DispId values fix COM dispatch identity, so keep them unique and
    /// unchanged when adding members; gaps in the sequence are allowed.
    /// </summary>
    public interface IclsInternos
    {

        /// <summary>Grava um documento interno na tabela de documentos internos.</summary>
        [DispId(102)]
        void Actualiza(object objBE, string strAvisos = "");
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(103)]
        void ActualizaValorAtributo(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo, object Valor);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(104)]
        void ActualizaValorAtributoID(string ID, string Atributo, object Valor);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(105)]
        void ActualizaValorAtributoIDLinha(string ID, string Atributo, object Valor);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(106)]
        void ActualizaValorAtributos(string TipoDoc, int NumDoc, string Serie, string Filial, object Atributos);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(107)]
        void ActualizaValorAtributosID(string ID, object Atributos);
        /// <summary>Actualiza informação dos atributos definidos.</summary>
        [DispId(108)]
        void ActualizaValorAtributosIDLinha(string ID, object Atributos);
        /// <summary>Calcula os valores totais do documento de venda atendendo aos valores das linhas que respeitem a ficha de entidades e o documento em si.</summary>
        [DispId(109)]
        void CalculaValoresTotais(object objDocInterno);
        /// <summary>Método para obter a lista de objectos de formulário de todos os campos de utilizador do módulo.</summary>
        [DispId(110)]
        object DaDefCamposUtil();
        /// <summary>Método para obter a lista de objectos de formulário de todos os campos de utilizador do módulo.</summary>
        [DispId(111)]
        object DaDefCamposUtilLinha();
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(112)]
        object DaValorAtributo(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(113)]
        object DaValorAtributoID(string ID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(114)]
        object DaValorAtributoIDLinha(string ID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(115)]
        object DaValorAtributos(string TipoDoc, int NumDoc, string Serie, string Filial, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(116)]
        object DaValorAtributosID(string ID, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(117)]
        object DaValorAtributosIDLinha(string ID, object[] Atributos);
        /// <summary>Carrega os dados de um determinado documento interno, para os objectos .NET do cliente.</summary>
        [DispId(118)]
        object Edita(string TipoDoc, int NumDoc, string Serie, string Filial);
        /// <summary>Carrega os dados de um determinado documento interno, para os objectos .NET do cliente.</summary>
        [DispId(119)]
        object EditaID(string ID);
        /// <summary>Verifica se o documento de vendas existe.</summary>
        [DispId(120)]
        bool? Existe(string TipoDoc, int NumDoc, string Serie, string Filial);
        /// <summary>Verifica se o documento de vendas existe.</summary>
        [DispId(121)]
        bool? ExisteID(string ID);
        /// <summary>Elimina um documento interno de vendas da tabela de documentos internos.</summary>
        [DispId(122)]
        void Remove(string TipoDoc, int NumDoc, string Serie, string Filial);
        /// <summary>Elimina um documento interno de vendas da tabela de documentos internos, tendo como parâmetros a chave única e a indicação se se deseja evitar atualizações de stock.</summary>
        [DispId(123)]
        void RemoveID(string ID);
        /// <summary>Verifica se pode ser gravado o documento interno.</summary>
        [DispId(124)]
        bool? ValidaActualizacao(object objBE, string ErroValidacao);
        /// <summary>Verifica se o documento interno pode ser eliminado.</summary>
        [DispId(125)]
        bool? ValidaRemocao(string TipoDoc, int NumDoc, string Serie, string Filial, string ErroValidacao);
        /// <summary>Verifica se o documento interno pode ser eliminado.</summary>
        [DispId(126)]
        bool? ValidaRemocaoID(string ID, string ErroValidacao);
        /// <summary>Adiciona a complementar objecto do documento interno, mais uma linha, com a informação necessária.</summary>
        [DispId(127)]
        object AdicionaLinha(object objDocInterno, string Artigo, string Armazem = "", string Localizacao = "", string Lote = "", double PrecoUnitario = 0, double Desconto = 0, double Quantidade = 1, double QntVariavelA = 1, double QntVariavelB = 1, double QntVariavelC = 1);
        /// <summary>Devolve o número atribuído ao último documento de uma determinada filial, série, tipo de documento, tipo de Entidade e respectiva referência externa passada como parâmetro.</summary>
        [DispId(128)]
        int? DaNumInterno(string TipoDoc, string NumDocExt, string Serie, string Filial, string TipoEntidade, string Entidade);
        /// <summary>Carrega os dados da tabela PRCVENDA e do artigo para o objecto .NET do cliente.</summary>
        [DispId(130)]
        object PreencheDadosRelacionados(object objBE, short Preenche = -1);
        /// <summary>Devolve o preço unitário a colocar directamente nas linhas dos documento que obedecem ao objecto Interno.</summary>
        [DispId(131)]
        double? SugerePrecoUnitario(string TipoDoc, string strUnidade, string Artigo, string Armazem = "", string Lote = "");
        /// <summary>Verifica-se se existe alguma linha de documento interno associada à linha passada como parâmetro, no contexto dos documentos anteriores.</summary>
        [DispId(132)]
        void ProcuraLinhasAnteriores(string strIDLinha, object objLinhas);
        /// <summary>Verifica-se se existe alguma linha de documento interno associada à linha passada como parâmetro, no contexto dos documentos posteriores.</summary>
        [DispId(133)]
        void ProcuraLinhasPosteriores(string strIDLinha, object objLinhas);
        /// <summary>Copia determinada linha de determinado documento para um outro qualquer.</summary>
        [DispId(145)]
        void CopiaLinha(string strModuloOrig, object objOrigem, string strModuloDest, object objDestino, int lngNumLinhaACopiar, double dblQuantidadeACopiar = -1, bool blnSugereDadosEntidade = false, bool blnCopiaPrecoUnitario = true, string strTipoEntidade = "", string strEntidade = "", string strTipoDoc = "", string strSerie = "");
        /// <summary>Copia determinada linha de determinado documento para um outro qualquer.</summary>
        [DispId(146)]
        void CopiaLinhaEX(string strModuloOrig, object objOrigem, string strModuloDest, object objDestino, int lngNumLinhaACopiar, double dblQuantidadeACopiar = 0, bool blnSugereDadosEntidade = false, bool blnCopiaPrecoUnitario = true, string strTipoEntidade = "", string strEntidade = "", string strTipoDoc = "", string strSerie = "", bool blnCopiaQuantidadeTotal = false);
        /// <summary>Copia determinadas linhas de um determinado documento para um outro qualquer.</summary>
        [DispId(147)]
        void CopiaLinhas(string strModuloOrig, object objOrigem, string strModuloDest, object objDestino, Array arrNumLinhasACopiar, Array arrQuantidadesACopiar, bool blnSugereDadosEntidade = false, bool blnCopiaPrecoUnitario = true, string strTipoEntidade = "", string strEntidade = "", string strTipoDoc = "", string strSerie = "");
        /// <summary>Indica a quantidade satisfeita ou a quantidade copiada de um documento no qual uma parte ou a totalidade das quantidade foram transformada ou copiada , podendo ter ou não sido faturadas.</summary>
        [DispId(148)]
        double? DaQuantidadeCopiada(string strModuloOrigemCopia, string strIdLinhaOrigemCopia, bool blnSoQtdSatisfeita, string strModuloDestino = "", string strTipoDocDestino = "");
        /// <summary>Devolve o Tipo de Doc Destino que estão parametrizados para um Documento</summary>
        [DispId(149)]
        string DaDocumentosDoTipo(short TipoDocumento);
        /// <summary>Carrega a informação dos dados da entidade para os dados de entidade a avençar.</summary>
        [DispId(150)]
        object PreencheDadosRelacionadosEntidadeAvencas(string FilialOriginal, string TipoDocOriginal, string SerieOriginal, int NumDocOriginal, object clsDocInterno);
        /// <summary>Verifica-se se existe alguma linha de requisição interna associada à linha passada como parâmetro, no contexto dos documentos anteriores.</summary>
        [DispId(151)]
        void ProcuraLinhasReqInterna(string strIDLinha, object objLinhas);
        /// <summary>Estorna o Documento Interno indicado com o ID passado no parâmetro</summary>
        [DispId(152)]
        object EstornaDocumentoInterno(string IDDocumentoOrigem, string MotivoEstorno, string Observacoes, DateTime DataDocumentoEstorno, DateTime DataIntroducao, object DocumentoEstorno, bool GravaDocumentoEstorno = true, string Avisos = "");
        /// <summary>Método para determinar se o regime de IVA do documento interno.</summary>
        [DispId(153)]
        object PreencheRegimeIva(object DocumentoInterno);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(154)]
        object DaValorAtributoLock(string TipoDoc, int NumDoc, string Serie, string Filial, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(155)]
        object DaValorAtributoIDLock(string ID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(156)]
        object DaValorAtributoIDLinhaLock(string ID, string Atributo);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(157)]
        object DaValorAtributosLock(string TipoDoc, int NumDoc, string Serie, string Filial, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(158)]
        object DaValorAtributosIDLock(string ID, object[] Atributos);
        /// <summary>Devolve informação dos atributos definidos.</summary>
        [DispId(159)]
        object DaValorAtributosIDLinhaLock(string ID, object[] Atributos);
        /// <summary>Lista dos documentos internos candidatos à transmissão do SAFT</summary>
        object ListaDocsComunicacaoTransporte(object ATEstadoDocsComunicacao, DateTime DataInicial = default(DateTime), DateTime DataFinal = default(DateTime), string SQLCamposSelect = "", bool ComunicacaoWSAT = false, string WhereVendas = "", string WhereCompras = "");
        /// <summary>Lista dos documentos internos candidatos à transmissão do SAFT</summary>
        object ListaDocsComunicacaoTransporteEX(object ATEstadoDocsComunicacao, DateTime DataInicial = default(DateTime), DateTime DataFinal = default(DateTime), string SQLCamposSelect = "", bool ComunicacaoWSAT = false, string WhereVendas = "", string WhereCompras = "", string Certificado = "");
        /// <summary>
        /// Sends a document to the tax authority using the document ID and module. Erros is passed
        /// by value, so error details are not returned through it.
        /// </summary>
        bool? ATComunicaDocumentoId(string IDDocumento, string Modulo, string Erros);
        /// <summary>
        /// Same send using the four document keys instead of the ID.
        /// </summary>
        bool? ATComunicaDocumento(string Filial, string TipoDoc, string Serie, int NumDoc, string Modulo, string Erros);
        /// <summary>Envia para o Preview ou para a Impressora o documento que o utilizador definir. Para enviar para o Preview, o nomereport deve ser ""</summary>
        bool? ImprimeDocumento(string TipoDoc, string Serie, int NumDoc, string Filial, short Numvias = 0, string NomeReport = "", bool SegundaVia = false, string DestinoPDF = "");

        /// <summary>
        /// Factories for the internal document and its traceability lines.
        /// </summary>
        object NovoBEDocumentoInterno();
        object NovoBELinhasRastreabilidade();
    }
}
