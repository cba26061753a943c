using System.Collections.Generic;

namespace ConverteIVACaixa2026.Models
{
    /// <summary>Wizard settings saved to XML (last session or a file of the user's choice).</summary>
    public class SessionConfig
    {
        public int Ano { get; set; }
        public int Localizacao { get; set; }
        public string PrefixoAntigo { get; set; }
        public string PrefixoNovo { get; set; }
        public string IVAPrefixoAntigo { get; set; }
        public string IVAPrefixoNovo { get; set; }
        public List<string> EmpresasCodigos { get; set; } = new List<string>();
    }
}
