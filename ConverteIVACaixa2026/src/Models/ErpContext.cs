using System.Xml.Serialization;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Interfaces;

namespace ConverteIVACaixa2026.Models
{
    /// <summary>
    /// Persistent context for the logged-in ERP user session.
    /// Serializable to XML for persistence. Lazily resolves the IErpEngine from the configured version.
    /// </summary>
    public class ErpContext
    {
        private IErpEngine _Motor;
        private string _Instance;

        /// <summary>
        /// A new context starts inactive and logged out until a login sets these flags.
        /// </summary>
        public ErpContext()
        {
            IsActive = false;
            IsLoginActive = false;
        }

        /// <summary>
        /// Excluded from XML so only Version is saved; the engine is rebuilt on first access after
        /// loading.
        /// </summary>
        [XmlIgnore]
        public IErpEngine Motor
        {
            get
            {
                // Stays null while Version is empty, and is retried on each access until a
                // connector is returned.
                if (_Motor == null && !string.IsNullOrEmpty(Version))
                {
                    _Motor = ConnectorsHelper.GetConnector(Version);
                }
                return _Motor;
            }
            set => _Motor = value;
        }

        public bool IsActive { get; set; }

        public string Instance
        {
            // An empty instance name is replaced by "DEFAULT" and stored on first read.
            get => string.IsNullOrEmpty(_Instance) ? _Instance = "DEFAULT" : _Instance;
            set => _Instance = value;
        }

        public string Version { get; set; }
        public int LinhaProduto { get; set; }
        public string Company { get; set; }
        public string UserLogin { get; set; }
        /// <summary>
        /// Excluded from XML serialisation, so the password is never written to disk.
        /// </summary>
        [XmlIgnore]
        public string UserPassword { get; set; }
        public string DefaultWorkingPath { get; set; }
        public bool IntegratedSecurity { get; set; }
        public bool IsLoginActive { get; set; }
        public bool IsIxrirenAccountLogin { get; set; }
    }
}
