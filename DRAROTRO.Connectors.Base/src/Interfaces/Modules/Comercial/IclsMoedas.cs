using System;
using System.Runtime.InteropServices;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>
    /// Currencies in the MOEDAS table. DispIds must stay unique and unchanged for COM clients.
    /// </summary>
    public interface IclsMoedas
    {
        /// <summary>Grava uma moeda na tabela MOEDAS.</summary>
        [DispId(101)]
        void Actualiza(object objMoeda, string strAvisos = "");
        /// <summary>Elimina uma moeda da tabela MOEDAS.</summary>
        [DispId(102)]
        void Remove(string strMoeda);
        /// <summary>Edita um Atributo a uma moeda na tabela MOEDAS.</summary>
        [DispId(103)]
        void ActualizaValorAtributo(string strMoeda, string strAtributo, object vntValor);
        /// <summary>Edita os Atributos de uma Moeda, na tabela MOEDAS. Os atributos são enviados num array, assim como os respectivos valores.</summary>
        [DispId(104)]
        void ActualizaValorAtributos(string strMoeda, object objAtributos);
        /// <summary>Verifica a existência de uma moeda através de uma determinada descrição.</summary>
        [DispId(105)]
        bool? Existe(string strMoeda);
        /// <summary>Devolve a Descrição da Moeda.</summary>
        [DispId(106)]
        string DaDescricao(string strMoeda);
        /// <summary>Copia os dados de uma moeda para o objeto Client-Side de acordo com as características do objeto passado como parâmetro.</summary>
        [DispId(107)]
        object Edita(string strMoeda);
        /// <summary>Verifica se pode copiar os dados de uma moeda para o objeto Client-Side numa Edição, de acordo com as características do objeto passado como parâmetro.</summary>
        [DispId(108)]
        bool? ValidaActualizacao(object objMoeda, string strErros);
        /// <summary>Verifica se se pode eliminar uma moeda da tabela MOEDAS.</summary>
        [DispId(109)]
        bool? ValidaRemocao(string strMoeda, string strErro);
        /// <summary>Retorna o nome do campo Utilizador da SERIES.</summary>
        [DispId(110)]
        object DaDefCamposUtil();
        /// <summary>Retorna um Atributo de uma moeda na tabela MOEDAS.</summary>
        [DispId(111)]
        object DaValorAtributo(string strMoeda, string strAtributo);
        /// <summary>Retorna diversos Atributos de uma moeda na tabela MOEDAS.</summary>
        [DispId(112)]
        object DaValorAtributos(string strMoeda, object[] vntAtributos);
        /// <summary>Devolve o Câmbio de Compra de uma Moeda.</summary>
        [DispId(113)]
        double? DaCambioCompra(string strMoeda, DateTime datData);
        /// <summary>Devolve o Câmbio de Venda da Moeda.</summary>
        [DispId(114)]
        double? DaCambioVenda(string strMoeda, DateTime datData);
        /// <summary>Retorna um ou mais Atributos de uma moeda na tabela MOEDAS, com bloqueio de alterações desde o begin trans de leitura do registo até ao end trans. Se trabalhar fora do contexto de begin e end trans não funcionará. O valor de retorno é o campo atributo indicado no parâmetro de entrada.</summary>
        [DispId(115)]
        object DaValorAtributoLock(string strMoeda, string strAtributo);
        /// <summary>Retorna um ou mais Atributos de uma moeda na tabela MOEDAS, com bloqueio de alterações desde o begin trans de leitura do registo até ao end trans. Se trabalhar fora do contexto de begin e end trans não funcionará. O valor de retorno é o campo atributo indicado no parâmetro de entrada.</summary>
        [DispId(116)]
        object DaValorAtributosLock(string strMoeda, object[] vntAtributos);
        /// <summary>Indica se o campo Atualiza cambio a data doc fica activo ou não, caso a entidade exista, tenha um facturação no cliente associado.</summary>
        [DispId(117)]
        bool? CambioADataDoc(string strTipoEntidade, string strEntidade);
        /// <summary>
        /// Creates an empty currency entity to fill in; it has no DispId, so COM assigns its
        /// dispatch id.
        /// </summary>
        object NovoBEMoeda();
    }
}
