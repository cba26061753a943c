using System;
using System.Reflection;
using DRAROTRO.Connectors.Base.Interfaces;

namespace DRAROTRO.Connectors.Base.Helpers
{
    public static class ConnectorsHelper
    {
        /// <summary>
        /// Loads the connector assembly of the given ERP version by name and creates its Engine;
        /// an unknown version gives null.
        /// </summary>
        public static IErpEngine GetConnector(string version)
        {
            string assemblyName;
            switch (version)
            {
                case "100":
                    assemblyName = "DRAROTRO.Connectors.Erp10";
                    break;
                default:
                    return null;
            }
            Assembly assembly = Assembly.Load(assemblyName);
            return (IErpEngine)Activator.CreateInstance(assembly.GetType(assemblyName + ".Engine", true));
        }
    }
}
