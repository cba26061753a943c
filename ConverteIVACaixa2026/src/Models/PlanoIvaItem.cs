/*
 * One row of a VAT rate mapping per company, holding the current code, rate, account and class
 * alongside the new code, description and account. Criar starts true, and every value is kept as a
 * string.
 */
namespace ConverteIVACaixa2026.Models
{
    // ── Estrutura para plano de taxas de IVA ─────────────────────────────────
    public class PlanoIvaItem
    {
        public bool Criar { get; set; } = true;
        public bool IsRoot { get; set; }
        public string EmpresaCodigo { get; set; }
        public string EmpresaNome { get; set; }
        public string IVA { get; set; }
        public string Descricao { get; set; }
        public string TaxaIva { get; set; }
        public string TipoConta { get; set; }
        public string ContaIva { get; set; }
        public string ClasseIva { get; set; }
        public string NovoIVA { get; set; }
        public string NovaDescricao { get; set; }
        public string NovaContaIva { get; set; }
    }
}
