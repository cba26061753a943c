/*
 * One row of a chart-of-accounts mapping per company, pairing an existing account and description
 * with the new code and description; Criar defaults to true.
 */
namespace ConverteIVACaixa2026.Models
{
    // ── Estrutura para plano de contas ───────────────────────────────────────
    public class PlanoContasItem
    {
        public bool Criar { get; set; } = true;
        public bool IsRoot { get; set; }
        public string EmpresaCodigo { get; set; }
        public string EmpresaNome { get; set; }
        public string Conta { get; set; }
        public string Descricao { get; set; }
        public string TipoConta { get; set; }
        public string NovaContaCodigo { get; set; }
        public string NovaDescricao { get; set; }
    }
}
