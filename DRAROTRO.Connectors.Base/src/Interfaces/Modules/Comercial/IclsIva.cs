namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    /// <summary>Contrato:IIva</summary>
    public interface IclsIva
    {
        /// <summary>Verifica a existência do IVA descrito em Iva.</summary>
        bool? Existe(string Iva);
        /// <summary>Retorna a Descrição do IVA, presente na Tabela IVA.</summary>
        string DaDescricao(string Iva);
        /// <summary>Grava um IVA na tabela IVA.</summary>
        void Actualiza(object clsIva, string strAvisos = "");
        /// <summary>Verifica se pode copiar os dados de um IVA para o objeto Client-Side numa Edição, de acordo com as características do objeto passado como parâmetro.</summary>
        bool? ValidaActualizacao(object clsIva, string StrErro);
        /// <summary>Copia os dados de um IVA para o objeto Client-Side.</summary>
        object Edita(string Iva);
        /// <summary>Elimina um IVA da tabela IVA.</summary>
        void Remove(string Iva);
        /// <summary>Verifica se se pode eliminar um IVA da tabela IVA.</summary>
        bool? ValidaRemocao(string Iva, string StrErro);
        /// <summary>Edita um Atributo a um IVA na tabela IVA.</summary>
        void ActualizaValorAtributo(string Iva, string Atributo, object Valor);
        /// <summary>Edita os Atributos de um IVA. Os Atributos são enviados num array, assim como os respectivos valores.</summary>
        void ActualizaValorAtributos(string Iva, object Atributos);
        /// <summary>Retorna o nome do campo Utilizador da tabela IVA.</summary>
        object DaDefCamposUtil();
        /// <summary>Retorna um Atributo de um IVA </summary>
        object DaValorAtributo(string Iva, string Atributo);
        /// <summary>Retorna diversos atributos de um IVA </summary>
        object DaValorAtributos(string Iva, object[] Atributos);
        /// <summary>Verifica se existe um IVA através de uma determinada taxa de IVA.</summary>
        string DaIva(float Taxa);
        /// <summary>Retorna um Atributo de um IVA </summary>
        object DaValorAtributoLock(string Iva, string Atributo);
        /// <summary>Retorna diversos atributos de um IVA. Os atributos são enviados num array e a resposta é enviada do mesmo modo.</summary>
        object DaValorAtributosLock(string Iva, object[] Atributos);
        /// <summary>
        /// Creates an empty VAT entity to fill in and pass to Actualiza.
        /// </summary>
        object NovoBEIva();
    }
}
