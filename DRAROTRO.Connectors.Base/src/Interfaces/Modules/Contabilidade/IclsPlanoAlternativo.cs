using Microsoft.Win32;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    /// <summary>
    /// Contract for alternative charts of accounts, holding a single reset operation per chart and
    /// year.
    /// </summary>
    public interface IclsPlanoAlternativo
    {
        // Repoe o plano de contas original do sistema para o plano particular
        void RepoePlanoSistema(string PlanoAlternativo, int Ano);
    }
}
