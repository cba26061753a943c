using System;

using Module = DRAROTRO.Connectors.Base.Interfaces.Modules.CNO;
namespace DRAROTRO.Connectors.Base.Interfaces.Modules
{
    /// <summary>Universo Financeiro</summary>
    public interface IclsCNO
    {
        /// <summary>Contrato:IIva</summary>
        Module.IclsPlanoIVA PlanoIva { get; }
        /// <summary>Contrato:IIvaModelos</summary>
        Module.IclsPlanoIvaModelos PlanoIvaModelos { get; }
    }
}
namespace DRAROTRO.Connectors.Base.Interfaces.Modules.CNO
{
    /// <summary>Contrato:IIva</summary>
    public interface IclsPlanoIVA
    {
        /// <summary>Retorna o nome do campo UTILIZADOR1 da tabela PLANOIVA</summary>
        object DaDefCamposUtil();
        /// <summary>Verifica a existência do IVA descrito em Iva.</summary>
        bool? Existe(string Iva);
        /// <summary>Retorna a Descrição do IVA, presente na Tabela PLANOIVA.</summary>
        string DaDescricao(string Iva);
        /// <summary>Retorna um Atributo de um IVA.</summary>
        object DaValorAtributo(string Iva, string Atributo);
        /// <summary>Retorna diversos atributos de um IVA. Os atributos são enviados num array e a resposta é enviada do mesmo modo.</summary>
        object DaValorAtributos(string Iva, object[] Atributos);
        /// <summary>Elimina um IVA da tabela PLANOIVA.</summary>
        void Remove(string Iva);
        /// <summary>Copia os dados de um IVA para o objeto Client-Side.</summary>
        object Edita(string Iva);
        /// <summary>Grava um IVA na tabela PLANOIVA.</summary>
        void Actualiza(object objBEIva, string Avisos = "");
        /// <summary>Edita os Atributos de um IVA. Os Atributos são enviados num array, assim como os respectivos valores.</summary>
        void ActualizaValorAtributos(string Iva, object Atributos);
        /// <summary>Retorna um objeto Recordset com a Lista de IVAs na tabela PLANOIVA, de acordo com a parametrização efectuada.</summary>
        object LstPlanoIva();
        /// <summary>Retorna o valor de um atributo a um IVA.</summary>
        void ActualizaValorAtributo(string Iva, string Atributo, object Valor);
        /// <summary>Verifica se se pode gravar a informação do objeto objBEIVA na tabela PLANOIVA.</summary>
        bool? ValidaActualizacao(object BEIva, string StrErro);
        /// <summary>Verifica se pode eliminar a informação de um IVA da tabela PLANOIVA.</summary>
        bool? ValidaRemocao(string Iva, string StrErro);
        /// <summary>Cria a conta razão associada a um IVA.</summary>
        void CriaContaRazao(string Iva);
        /// <summary>Verifica se a parte da conta que destina ao IVA está correta.</summary>
        bool? ValidaParteConta(string Iva);
        /// <summary>Permite verificar o Tipo da Conta das Classes de IVA, identificando Cliente, Fornecedor ou Despesa.</summary>
        string VerificaTipoConta(string Iva);
        /// <summary>Indica se a conta associada a uma classe de IVA, tem movimentos.</summary>
        bool? ContaTemMovimentos(string Iva);
        /// <summary>Indica a última conta utilizada para a criação de uma nova conta.</summary>
        object UltimaConta(string Iva);
        /// <summary>Permite efetuar a alteração da conta para a anterior</summary>
        bool? ContaAnterior(string Iva);
        /// <summary>Indica se a configuração da empresa apenas permite o lançamento contabilístico nas classes de IVA definidas para esse efeito.</summary>
        bool? ExisteClasseIVALancamento(string Iva, string TipoConta);
        /// <summary>Retorna um Atributo de um IVA via Array</summary>
        object DaValorAtributosArray(string Iva, Array Atributos);

        /// <summary>Este método verifica se a informação de um determinado registo é válida para os acesso de gestão por categorias.</summary>
        bool? ValidaOperacaoCategoria(string Iva, string MsgErro, int Linha = -1);

        /// <summary>Método para ser utilizado na criação e alteração de listagens ou em qualquer query em que existam limitações às facturas impressas</summary>
        string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "",
                                                    string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "");

        /// <summary>Retorna um Atributo de um IVA </summary>
        object DaValorAtributoLock(string Iva, string Atributo);

        /// <summary>Retorna diversos atributos de um IVA. Os atributos são enviados num array e a resposta é enviada do mesmo modo.</summary>
        object DaValorAtributosLock(string Iva, object[] Atributos);
        /// <summary>
        /// Creates an empty VAT business entity to fill in and pass to Actualiza.
        /// </summary>
        object NovoBEIVA();
    }
    /// <summary>
    /// Links VAT codes to models; each row is keyed by the pair of a VAT code and a model.
    /// </summary>
    public interface IclsPlanoIvaModelos
    {
        /// <summary>Elimina um modelo de um IVA da tabela PLANOIVAMODELOS.</summary>
        void Remove(string Iva, string Modelo);

        /// <summary>Grava um modelo de um IVA na tabela PLANOIVAMODELOS.</summary>
        void Actualiza(object objBEPlanoIvaModelo, string Avisos = "");
        /// <summary>
        /// Creates an empty VAT-model entity to fill in and pass to Actualiza.
        /// </summary>
        object NovoBEPlanoIvaModelo();
    }
}
