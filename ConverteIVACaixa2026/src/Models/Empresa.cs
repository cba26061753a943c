/*
 * Per-company data: code, name, database, version strings, category description, and two boolean
 * flags, Converter and Selecionada.
 */
namespace ConverteIVACaixa2026.Models
{
    public class Empresa
    {
        public bool Converter { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string BaseDados { get; set; }
        public string UltimaVersao { get; set; }
        public string Versao { get; set; }
        public bool Selecionada { get; set; }
        public string DescricaoCategoria { get; set; }
    }
}
