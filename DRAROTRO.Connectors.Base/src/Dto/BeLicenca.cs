/*
 * Carries one licence entry's code, submodule and profile text as plain strings, with no
 * validation.
 */
namespace DRAROTRO.Connectors.Base.Dto
{
    public class BeLicenca
    {
        public string Codigo { get; set; }
        public string SubModulo { get; set; }
        public string Descoficado { get; set; }
        public string Perfis { get; set; }
        public BeLicenca() {

        }

    }
}
