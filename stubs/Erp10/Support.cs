// Stands in for UpgradeHelpers.SupportHelper (COM object creation) and Drarotro.Extensibility.Engine (the extensions service).
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UpgradeHelpers.SupportHelper
{
    public static class Support
    {
        /// <summary>There is no COM here: creates the loaded class whose ProgId (or full name) is progId.</summary>
        public static object CreateObject(string progId, string server = "")
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] tipos;
                try { tipos = a.GetTypes(); } catch { continue; }
                var t = tipos.FirstOrDefault(x => x.FullName == progId || ((ProgIdAttribute)Attribute.GetCustomAttribute(x, typeof(ProgIdAttribute)))?.Value == progId);
                if (t != null) return Activator.CreateInstance(t);
            }
            throw new COMException($"Não foi possível criar o objecto '{progId}'.");
        }
    }
}

namespace Drarotro.Extensibility.Engine
{
    /// <summary>No extensions are installed with the stand-in, so the service never becomes operational.</summary>
    public class ExtensibilityService
    {
        public bool IsOperational { get; private set; }
        public void Initialize(object motor, object opcoes) => IsOperational = false;
        public void LoadExtensions() { }
    }
}
