using System;
using Microsoft.Win32;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    /// <summary>
    /// Contract for the chart of accounts. Accounts are keyed by year and account code. Year is a
    /// short for account-level methods and an int for activity-line methods.
    /// </summary>
    public interface IclsPlanoContas
    {
        // Identifica o Tipo da Conta 
        System.Nullable<short> IdentificaTipoConta(string Conta, short WCards, string LimI, string LimS, short UltP);

        // Obter os campos de utilizador
        object DaDefCamposUtil();

        // Assinatura da função Existe
        System.Nullable<bool> Existe(short Ano, string Conta);

        // Devolve a Descrição da Conta
        string DaDescricao(short Ano, string Conta);

        // Devolve o valor do atributo passado 
        object DaValorAtributo(short Ano, string Conta, string Atributo);

        // Devolve o valor do atributo passado 
        object DaValorAtributos(short Ano, string Conta, object[] Atributos);

        // Apaga uma conta 
        void Remove(short Ano, string Conta);

        // Edita uma conta em concreto
        object Edita(short Ano, string Conta);

        // Actualiza um registo na tabela
        void Actualiza(object objBEConta, ref string Avisos);

        // Actualiza os atributos deste registo na tabela correspondente
        void ActualizaValorAtributos(short Ano, string Conta, object Atributos);

        // Devolve uma lista de contas
        object LstContas();

        // Actualiza um atributo especifico
        void ActualizaValorAtributo(short Ano, string Conta, string Atributo, object Valor);

        // Valida a actualização que podera ser feita acima
        System.Nullable<bool> ValidaActualizacao(object BEConta, ref string StrErro);

        // Valida a actualização que podera ser feita acima (versão que retorna avisos)
        System.Nullable<bool> ValidaActualizacao(object BEConta, ref string StrErro, ref string Avisos);

        // Valida a remoção da conta em concreto
        System.Nullable<bool> ValidaRemocao(short Ano, string Conta, string StrErro);

        // Verifica se alguma conta está associada ao centro de custo passado.
        //  Retorna verdadeiro caso a remoção não seja possível, pois existem contas associadas a este centro de custo.
        //Realiza esta validação para não permitir inconcestências entre este Centro de Custo e o plano de contas.
        System.Nullable<bool> ValidaContaCCusto(short Ano, string CentroCusto);

        // Verifica se alguma conta está associada à funçao passada. Retorna verdadeiro caso a remoção não seja possível, pois existem contas associadas a este centro de custo. Realiza esta validação para não permitir inconcestências entre este Centro de Custo e o plano de contas.
        System.Nullable<bool> ValidaContaRepFuncao(short Ano, string Funcao);

        // Verifica se existe alguma conta de chave que está associada ao centro de custo passado.
        // Retorna verdadeiro caso a remoção não seja possível, pois existem contas de chave associadas a este centro de custo.
        // Realiza esta validação para não permitir inconcestências entre este Centro de Custo e o plano de contas.
        System.Nullable<bool> ValidaChaveCCusto(short Ano, string CentroCusto);

        // Verifica se existe alguma conta de chave que está associada à função passada.
        // Retorna verdadeiro caso a remoção não seja possível, pois existem contas de chave associadas a este centro de custo.
        // Realiza esta validação para não permitir inconcestências entre este Centro de Custo e o plano de contas.
        System.Nullable<bool> ValidaChaveRepFuncao(short Ano, string Funcao);

        // Verifica se alguma conta está associada à classe de selo passada.
        // Retorna verdadeiro caso a remoção não seja possível, pois existem contas associadas a esta classe de selo.
        // Realiza esta validação para não permitir inconcestências entre esta classe de selo e o plano de contas.
        System.Nullable<bool> ValidaClasseSelo(short Ano, string ClasseSelo);

        // Verifica se existe mais alguma conta associada ao grupo anterior.
        // No caso de não existir, retorna verdadeiro caso a remoção da conta não seja possível. Realiza esta validação para não permitir inconcestências entre os grupos e o plano de contas.
        System.Nullable<bool> ValidaContaMovimento(short Ano, string Conta);

        // Se à excepção da última conta, todas as restantes forem diferentes de "0", o campo Conta deve ser marcado como Parte_de_Conta.
        // Se a última conta for diferente de "0" e todas as outras com excepçãoda última forem "0" então a conta deve ser marcada como Conta.
        // Caso La última conta seja diferente de "0" suba a conta de "1" caso contrário subo até atingir uma conta diferente de "0"
        // Esta parte do codigo também garante que não há contas intermédias com zero, o que tornaria isto tudo obsceno.
        System.Nullable<bool> ValidaParteConta(short Ano, string Conta);

        // Verifica qual o tipo de conta passada: Conta, Parte de Conta, Parte Ausente, Conta Inexistente, Conta Inválida
        string VerificaTipoConta(short Ano, string Conta);

        // Cria a conta Razao baseando-se nas características da conta Grupo
        void CriaContaRazao(short Ano, string Conta);

        // Identico a funcao CriaContaRazao mas com porem o pormetro grupo preenchido, efectua a criacao de uma conta razao deste grupo em concreto.
        void CriaContaRazaoEX(short Ano, string Conta, string Grupo);

        // Verifica se a Conta Anterior ao PosTo é uma Conta ou uma Parte de Conta
        // Verdadeiro se for Conta, Falso se for uma parte de Conta
        System.Nullable<bool> ContaAnterior(short Ano, string Conta);

        // Devolve a última conta da estrutura do plano de contas, para a conta em troca "Conta não Existe".
        object UltimaConta(short Ano, string Conta);

        // Verifica se a conta passada está ou não preenchida em alguma tabela
        // Retorna o estado que está a variável do objecto Register
        System.Nullable<short> RegistoEmUso(short Ano, string Tabela, string Campo, string ValorCampo, string SQLStr);

        // Verifica se a Conta Passada Apresenta Movimentos ou não
        // Devovle 'true' caso tenha Movimentos 'false' caso não apresente movimentos.
        System.Nullable<bool> ContaTemMovimentos(short Ano, string Conta);

        // Devolve as propriedades da Conta Corrente do Activo Fixo
        object ContaApuramentos(short Ano, string Conta, object TipoConta);

        // Cria as contas Automáticas numa fase inicial do arranque da base de dados
        System.Nullable<bool> CriaContasAutomaticas(System.Array ArrContasAutomaticas, string Avisos = null);

        // Verifica se a conta passada esta ligada a alguma linha na tabela fluxo_caixa_CBL
        System.Nullable<bool> TemFluxoCaixaAssociado(short Ano, string Conta);

        // Devolve a conta inferior na estrutura CBL do plano de contas.
        // Passando como parámetro o Ano Civl e a Conta em troca
        // Retorna Conta Inferior: C_Medio ou C_Acaba
        string DaContaInferior(short Ano, string Conta);

        // Devolve a Conta do CBL Ligada à Conta na Tabela de Contas
        string DaContaLigacaoCBL(short Ano, string Conta, object TipoConta);

        // Devolve a Conta na CBL Geral Sóciedade para a Conta no Plano de Contas
        // Passando o Ano, a Conta e a Natureza:
        // Existe se Encontrou a Conta noCBL para a CBL
        // Error se houve um erro de leitura
        // NãoExiste se não Encontrou a Conta no CBL para a CBL
        string DaContaConsolidacao(short Ano, string Conta, string Natureza);

        // Verifica se a conta existe no sistema de contas drarotro do plano de contas ou apuramentos
        System.Nullable<bool> ExisteContaLancamento(short Ano, string Conta, string TipoConta);

        // Devolve os Valores dos Atributos passados atravez de um Array Variant
        // Retorna True caso a leitura tenha sido efectuado com sucesso
        // Caso a conta nao exista actualiza os campos de atributos para coluna inexistente
        // Devolve Falso caso a leitura não tenha sido efectuada Ou Ocorreu um erro de Leitura
        // Além de actualizar os valores na variável Atributos, na Coluna correspondente; retorna ou verdadeiro ou falso.
        object DaValorAtributosArray(short Ano, string Conta, System.Array Atributos);

        // Verifica se uma determinada conta esta inactiva ou nao
        System.Nullable<bool> ContaInactiva(short Ano, string Conta);

        // Verifica se a actividade esta ja associada a alguma conta no plano de contas, se estiver, recebe a respectiva conta onde esta associada
        System.Nullable<bool> ActividadeJaAssociada(short Ano, string Actividade, string Conta);

        // Devolve a actividade associada a conta passada no objecto de entrada caso ela exista no plano de contas
        string ActividadeAssociadaConta(short Ano, string Conta);

        // Devolve a conta associada a actividade passada no objecto de entrada, caso ela esteja associada a uma conta no plano de contas
        string ContaAssociadaActividade(short Ano, string Actividade);

        // Verifica se um determinada actividade esta em uso em algum projecto e/ou conta no plano de contas caso esteja devolve "true"
        System.Nullable<bool> ActividadeEmUso(short Ano, string Actividade);

        // Devolve campos utilizador das linhas
        object DaDefCamposUtilLinhas();

        // Devolve o valor do atributo passado
        object DaValorAtributoLinha(int Ano, string Conta, int Linha, string Atributo);

        // Devolve o valor dos atributos da linha de actividade associada ao número da linha passado de uma determinada conta passada
        object DaValorAtributosLinha(int Ano, string Conta, int Linha, System.Array Atributos);

        // Actualiza um atributo num registo na tabela correspondente as linhas das contas
        void ActualizaValorAtributoLinha(int Ano, string Conta, int Linha, string Atributo, object Valor);

        // Actualiza os atributos deste registo na tabela correspondente as linhas das contas
        void ActualizaValorAtributosLinha(int Ano, string Conta, int Linha, object Atributos);

        // Devolve uma lista com os Tipos e Descrições da Actividade
        object LstTiposActividades();

        // Devolve o valor unitário da actividade para um determinado projecto.
        System.Nullable<decimal> DaValorUnitarioActividade(short Ano, string Conta, string Projecto, string Origem, short PeriodoInicial, short PeriodoFinal);

        // Valida se a operacao passada com as categorias que tem associadas pode ou nao realizar a operacao passada
        System.Nullable<bool> ValidaOperacaoCategoria(short Ano, string Conta, string MsgErro, int Linha = -1);

        /// <summary>
        /// Same signature as the journal contract's subquery builder. Every part defaults to empty.
        /// </summary>
        string GeraSqlWhereCategoriaSubQuery(string TabelaPrincipal = "", string CampoPrincipal = "", string TabelaFiltro = "", string CampoFiltro = "", string Utilizador = "");

        // Devolve o valor do atributo passado em regime de bloqueio de registo
        object DaValorAtributoLock(short Ano, string Conta, string Atributo);

        // Devolve o valor do atributo passado em regime de bloqueio de registo
        object DaValorAtributosLock(short Ano, string Conta, object[] Atributos);

        // Devolve o valor do atributo passado em regime de bloqueio de registo
        object DaValorAtributoLinhaLock(int Ano, string Conta, int Linha, string Atributo);

        // Devolve o valor dos atributos da linha de actividade associada ao número da linha passado de uma determinada conta passada em regime de bloqueio de Registo
        object DaValorAtributosLinhaLock(int Ano, string Conta, int Linha, System.Array Atributos);

        // Indica se uma conta tem recapitulativos associados
        System.Nullable<bool> ContaTemRecapitulativos(string Conta, string Tipo, short intAno, string ContaCBL = "");

        /// <summary>
        /// Creates an empty account object, as passed to Actualiza and ValidaActualizacao.
        /// </summary>
        object NovoBEConta();
    }
}
