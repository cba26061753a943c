/*
 * Describes one company entry as a plain data holder with a selection flag, category, database and
 * version fields, and no behaviour of its own.
 */
namespace DRAROTRO.Connectors.Base.Dto
{
    public class BeEmpresa
    {
        public bool Selecionada { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string Categoria { get; set; }
        public string DescricaoCategoria { get; set; }
        public string BaseDados { get; set; }
        public string UltimaVersao { get; set; }
        public string Versao { get; set; }

        public BeEmpresa()
        {
        }
    }
}
