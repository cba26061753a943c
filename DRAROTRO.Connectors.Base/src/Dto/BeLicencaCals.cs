/*
 * Pairs a licence string with two integer values, with no logic or checks.
 */
namespace DRAROTRO.Connectors.Base.Dto
{
    public class BeLicencaCals
    {
        public string Licenca { get; set; }
        public int Cals { get; set; }
        public int TipoCals { get; set; }
    }
}
