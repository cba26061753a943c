/*
 * Declares how entries keyed by an Iva code and a Modelo are removed, saved and created.
 */
namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    public interface IclsPlanoIvaModelos
    {
        void Remove(string Iva, string Modelo);
        void Actualiza(object objBEPlanoIvaModelo, string Avisos = "");
        object NovoBEPlanoIvaModelo();
    }
}
