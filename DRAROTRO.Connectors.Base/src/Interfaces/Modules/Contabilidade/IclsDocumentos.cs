/*
 * Declares the contract for accounting documents: create an empty document, load one by ID, and
 * save it.
 */
using System;
using Microsoft.Win32;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Contabilidade
{
    public interface IclsDocumentos
    {
        System.Nullable<bool> Actualiza(object ObjBeDocumento, string Avisos = "");

        object EditaID(string ID);

        object NovoBEDocumento();
    }
}
