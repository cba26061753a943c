/*
 * Groups the commercial module contracts as read-only properties, each typed through the Module
 * alias, which points at the Comercial namespace.
 */
using Module = DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules
{
    public interface IclsComercial
    {
        Module.IclsArtigos Artigos { get; }
        Module.IclsSeries Series { get; }
        Module.IclsTabBancos TabBancos { get; }
        Module.IclsMoedas Moedas { get; }
        Module.IclsTabVendas TabVendas { get; }
        Module.IclsVendas Vendas { get; }
        Module.IclsCompras Compras { get; }
        Module.IclsInternos Internos { get; }
        /// <summary>
        /// This is the commercial VAT contract, IclsIva, which is separate from the CNO
        /// IclsPlanoIVA contract.
        /// </summary>
        Module.IclsIva Iva { get; }
    }
}
