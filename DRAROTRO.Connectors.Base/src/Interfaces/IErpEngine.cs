using DRAROTRO.Connectors.Base.Dto;

namespace DRAROTRO.Connectors.Base.Interfaces
{
    /// <summary>
    /// Answer to the prompt raised when a saved session is found during InicializaIxrirenAccount.
    /// </summary>
    public enum IxrirenLoginAction
    {
        UseSaved,
        ChangeAccount,
        Cancel
    }
    /// <summary>
    /// Engine lifecycle: initialise the platform, open a company, then use ERP; call Terminar when
    /// done.
    /// </summary>
    public interface IErpEngine
    {
        /// <summary>
        /// “Friendly name” da versão do motor.
        /// </summary>
        string Version { get; }
        /// <summary>
        /// Informação se tem alguma empresa aberta.
        /// </summary>
        bool EmpresaAberta { get; }
        /// <summary>
        /// Module entry point; the company-level modules are meant for use after a company has been
        /// opened, see EmpresaAberta.
        /// </summary>
        IErpBS ERP { get; }
        /// <summary>
        /// Untyped platform and administrator objects; callers cast them to the engine's own types.
        /// </summary>
        object Plataforma { get; }
        object Administrador { get; }

        /// <summary>
        /// Inicializa o Objecto plataforma, sem abrir qualquer empresa                             
        /// É possível realizar operações que não necessitam de uma empresa aberta como por exemplo no plano contabilistico, tabela de IVAs etc.
        /// </summary>
        /// <exception cref="OperationCanceledException"></exception>
        void Inicializa();


        /// <summary>
        /// Seleciona a Empresa a ser utilizada na sessão
        /// </summary>
        /// <param name="company"></param>
        void InicializaEmpresa(string company);
            
        /// <summary>
        /// Inicializa o Objecto plataforma, (BSO), (PSO) e (BSOLOG) numa determinada Empresa , para um determinado utilizador, para uma defenida Instancia da Platforma, a realizar pelo modulo ERP
        /// Com este metodo é possivel no contexto da diretoria :
        /// Id do Professional aberto
        /// Versão programa aberto
        /// Gesimpliweb
        /// </summary>
        /// <param name="Empresa"></param>
        /// <param name="Utilizador"></param>
        /// <param name="PalavraPasse"></param>
        /// <param name="Instancia"></param>
        /// <exception cref="OperationCanceledException"></exception>
        void Inicializa(string company, string userLogin, string userPassword, int LinhaProduto, string instancia= "DEFAULT");
            
        /// <summary>
        /// Inicializa o Objecto plataforma, (BSO), (PSO) e (BSOLOG) numa determinada Empresa , para um determinado utilizador, para uma defenida Instancia da Platforma
        /// Com este metodo é possivel no contexto da diretoria :
        /// Id do Professional aberto
        /// Versão programa aberto
        /// Gesimpliweb
        /// </summary>
        /// <param name="Empresa"></param>
        /// <param name="Utilizador"></param>
        /// <param name="PalavraPasse"></param>
        /// <param name="Instancia"></param>
        /// <param name="apl"></param>
        /// <exception cref="OperationCanceledException"></exception>
        void Inicializa(string Empresa, string Utilizador, string PalavraPasse, int LinhaProduto, string Instancia = "DEFAULT", string apl = "ERP");

        /// <summary>
        /// Logs in with an account instead of user and password. When a saved session exists, the
        /// callback receives a string and decides whether to reuse it, switch account or cancel;
        /// with a null callback no choice is offered.
        /// </summary>
        void InicializaIxrirenAccount(int linha, string instancia = "DEFAULT", System.Func<string, IxrirenLoginAction> onSavedSessionFound = null);
        /// <summary>
        /// Fecha a aplicação sempre que não for realizada acertadamente pelo ututilizarodor
        /// </summary>
        void Terminar();
        /// <summary>
        /// Cria uma instancia de objecto da Plataforma
        /// </summary>
        /// <param name="beName"></param>
        /// <returns></returns>
        object NovoBE(string beName);

        /// <summary>
        /// Checks the licence for a module from the given token.
        /// </summary>
        void ValidaLicencaModulo(string tokenLicenca);

        /// <summary>
        /// Returns whether the ERP version is up to date for the given code; the version text comes
        /// back through the ref parameter.
        /// </summary>
        bool VersaoERPAtualizada(string codigo, ref string strVersao);
    }
}
