/*
 * A typed message for a company, with main text and detail.
 */
namespace ConverteIVACaixa2026.Models
{
    public class ValidationMessage
    {
        public MessageType Tipo { get; set; }
        public string Empresa { get; set; }
        public string Mensagem { get; set; }
        public string Detalhe { get; set; }
    }
}
