/*
 * Settings carried between wizard steps, seeded from AppSession.
 */
using System.Collections.Generic;
using System.Linq;

namespace ConverteIVACaixa2026.Models
{
    /// <summary>Shared state object flowing through all wizard steps.</summary>
    public class WizardState
    {
        public int Ano { get; set; }
        public int Localizacao { get; set; }
        public string PrefixoAntigo { get; set; }
        public string PrefixoNovo { get; set; }
        public string IVAPrefixoAntigo { get; set; }
        public string IVAPrefixoNovo { get; set; }
        public List<Empresa> EmpresasSelecionadas { get; set; } = new List<Empresa>();

        /// <summary>
        /// Copies the current session values. The company list is copied into a new list, so adding
        /// or removing entries here leaves AppSession's list unchanged, though the Empresa objects
        /// themselves are shared. A null session list becomes an empty one.
        /// </summary>
        public static WizardState FromAppSession() => new WizardState
        {
            Ano = AppSession.Ano,
            Localizacao = AppSession.Localizacao,
            PrefixoAntigo = AppSession.PrefixoAntigo,
            PrefixoNovo = AppSession.PrefixoNovo,
            IVAPrefixoAntigo = AppSession.IVAPrefixoAntigo,
            IVAPrefixoNovo = AppSession.IVAPrefixoNovo,
            EmpresasSelecionadas = AppSession.EmpresasSelecionadas?.ToList() ?? new List<Empresa>()
        };
    }
}
