/*
 * Copies the current company context out of a dynamic object's Contexto member into plain
 * properties, so callers can use fixed, typed values.
 */
namespace DRAROTRO.Connectors.Base.Dto
{
    public class BeContextoEmpresa
    {
        public string CodEmp { get; set; }
        public bool EmpresaAberta { get; set; }
        public int IFMesInicio { get; set; }
        public int IFMesFim { get; set; }
        public string MoedaBase { get; set; }
        public string MoedaAlternativa { get; set; }
        public string IDAndarSala { get; set; }


        public string MoedaEURO { get; set; }

        public BeContextoEmpresa() {

        }


        /// <summary>
        /// Bound at run time: a missing member or incompatible value on Contexto throws here, not
        /// at compile time.
        /// </summary>
        public BeContextoEmpresa(dynamic motor)
        {
            if (motor != null)
            {
                IFMesInicio = motor.Contexto.IFMesInicio;
                IFMesFim = motor.Contexto.IFMesFim;
                CodEmp = motor.Contexto.CodEmp;
                MoedaBase = motor.Contexto.MoedaBase;
                MoedaAlternativa = motor.Contexto.MoedaAlternativa;
                IDAndarSala = motor.Contexto.IDAndarSala;
                // The source member is spelled MoedaEuro.
                MoedaEURO = motor.Contexto.MoedaEuro;

                EmpresaAberta = motor.Contexto.EmpresaAberta;
            }
            else
            {
                // A null motor leaves every other property at its default.
                EmpresaAberta = false;
            }
        }
    }
}
