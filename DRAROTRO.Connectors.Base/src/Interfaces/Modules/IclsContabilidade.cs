/*
 * Accounting module contract: ReconstrucaoAcumulados takes a year number, plus two VAT contracts
 * resolved through the Contabilidade namespace alias.
 */
using Module = DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules
{
    public interface IclsContabilidade
    {
        void ReconstrucaoAcumulados(int Exercicio);
        Module.IclsPlanoIVA PlanoIVA { get; }
        Module.IclsPlanoIvaModelos PlanoIvaModelos { get; }
    }
}
