using Microsoft.Win32;
using System;
using System.IO;

namespace DRAROTRO.Connectors.Base.Helpers
{
    public static class RegistryHelper
    {
        public static T GetValue<T>(string registryKeyPath, string value, T defaultValue = default(T))
        {
            // If the key path does not exist, Registry.GetValue returns null, so defaultValue
            // is returned then too.
            return (T)(Registry.GetValue(registryKeyPath, value, defaultValue) ?? defaultValue);
        }

        /// <summary>
        /// Returns null when the suite's root key is absent. The key is opened read-only.
        /// </summary>
        public static RegistryKey DrarotroBaseKey()
        {
            // Move to LocalMachine for 64-bit or 32-bit system
            RegistryKey localMachineKey = Registry.LocalMachine;
            string keyPath = string.Empty;

            // Check if the operating system is 64-bit or 32-bit
            if (Environment.Is64BitOperatingSystem)
            {
                // For 64-bit systems, check the WOW6432Node registry
                keyPath = @"SOFTWARE\Wow6432Node\DRAROTRO\";
            }
            else
            {
                // For 32-bit systems
                keyPath = @"SOFTWARE\DRAROTRO\";
            }
            return localMachineKey.OpenSubKey(keyPath);
        }

        public static RegistryKey DrarotroKey(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional)
        {
            // Move to LocalMachine for 64-bit or 32-bit system
            RegistryKey localMachineKey = Registry.LocalMachine;
            string LinhaProdutos = string.Empty;
            string keyPath = string.Empty;

            LinhaProdutos = GetProduct(linha);

            // Check if the operating system is 64-bit or 32-bit
            if (Environment.Is64BitOperatingSystem)
            {
                // For 64-bit systems, check the WOW6432Node registry
                keyPath = @"SOFTWARE\Wow6432Node\DRAROTRO\{0}{1}\";
            }
            else
            {
                // For 32-bit systems
                keyPath = @"SOFTWARE\DRAROTRO\{0}{1}\";
            }

            // For example, lpProfissional with ErpVersion "100" gives
            // SOFTWARE\Wow6432Node\DRAROTRO\SGP100\ on a 64-bit OS. Returns null if that product
            // is not installed.
            return localMachineKey.OpenSubKey(string.Format(keyPath, LinhaProdutos, ErpVersion));
        }

        public static RegistryKey DrarotroInstanceKey(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional, string instancia = "DEFAULT")
        {
            // The product key must exist, or OpenSubKey is called on null.
            using (RegistryKey produto = DrarotroKey(ErpVersion, linha))
                return produto.OpenSubKey(string.Format(@"{0}\", instancia));
        }

        public static string DaPercurso(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional, string instancia = "DEFAULT")
        {
            // The instance, its ADM subkey and the PERCURSOCONFIG value must all exist, or this
            // line throws.
            using (RegistryKey instanceKey = DrarotroInstanceKey(ErpVersion, linha,instancia))
            using (RegistryKey admKey = instanceKey.OpenSubKey(string.Format(@"ADM\", instancia)))
                return admKey.GetValue("PERCURSOCONFIG").ToString();
        }

        public static string DaPercursoCommonFiles(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional, string instancia = "DEFAULT")
        {
            RegistryKey drarotroRegistryKey = DrarotroBaseKey();
            string LinhaProdutos = GetLinhaProduct(linha);
            string percursoCommonFiles = string.Empty;

            // Which path is built depends only on whether this subkey exists; without the suite's
            // root key there is none either.
            RegistryKey drarotroWindowsService = drarotroRegistryKey?.OpenSubKey("WindowsService100");

            //windows Instalation
            if (drarotroWindowsService == null)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    // For example, ErpVersion "100" gives C:\Program Files (x86)\Common
                    // Files\DRAROTRO\SG100.
                    percursoCommonFiles = $@"C:\Program Files (x86)\Common Files\DRAROTRO\SG{ErpVersion}";
                }
                else
                {
                    percursoCommonFiles = $@"C:\Program Files\Common Files\DRAROTRO\SG{ErpVersion}";
                }
            }
            else
            {
                percursoCommonFiles = drarotroWindowsService.GetValue("PRODUCTCOMMONFILES").ToString();

                // PRODUCTCOMMONFILES points inside the service's own folder. Removing that folder
                // name leaves the shared DRAROTRO root, and SG{version} is then appended to it.
                percursoCommonFiles = percursoCommonFiles.Replace("WindowsService100", string.Empty);
                percursoCommonFiles = Path.Combine(percursoCommonFiles, $"SG{ErpVersion}");
            }


            drarotroWindowsService?.Dispose();
            drarotroRegistryKey?.Dispose();
            drarotroWindowsService = null;
            return percursoCommonFiles;
        }


        /// <summary>
        /// Gives the registry prefix used in DrarotroKey. An unlisted value returns an empty
        /// string, so the key path becomes only the version.
        /// </summary>
        public static string GetProduct(Enums.LinhaProdutos linha)
        {
            string LinhaProdutos = string.Empty;

            switch (linha)
            {
                case Enums.LinhaProdutos.lpEvolution:
                    LinhaProdutos = @"SGV";
                    break;
                case Enums.LinhaProdutos.lpEmpresarial:
                    LinhaProdutos = @"SGE";
                    break;
                case Enums.LinhaProdutos.lpProfissional:
                    LinhaProdutos = @"SGP";
                    break;
                case Enums.LinhaProdutos.lpStarter:
                    LinhaProdutos = @"SGS";
                    break;
                case Enums.LinhaProdutos.lpEasy:
                    LinhaProdutos = @"SGEZ";
                    break;
                case Enums.LinhaProdutos.lpExpress:
                    LinhaProdutos = @"SGEX";
                    break;
            }

            return LinhaProdutos;
        }

        /// <summary>
        /// The first line found to have a product key wins, so the order of these probes decides
        /// the result when several are installed. If none is found, lpEmpresarial is returned.
        /// </summary>
        public static Enums.LinhaProdutos GetLinhaProduct(string ErpVersion)
        {
            if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpStarter) != null)
            {
                return Enums.LinhaProdutos.lpStarter;
            }
            else if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpEasy) != null)
            {
                return Enums.LinhaProdutos.lpEasy;
            }
            else if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpExpress) != null)
            {
                return Enums.LinhaProdutos.lpExpress;
            }
            else if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpEmpresarial) != null)
            {
                return Enums.LinhaProdutos.lpEmpresarial;
            }
            else if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpProfissional) != null)
            {
                return Enums.LinhaProdutos.lpProfissional;
            }
            else if (DrarotroInstances(ErpVersion, Enums.LinhaProdutos.lpEvolution) != null)
            {
                return Enums.LinhaProdutos.lpEvolution;
            }

            return Enums.LinhaProdutos.lpEmpresarial;

        }

        /// <summary>
        /// These codes differ from GetProduct for EV, LE, LP and LS. Easy and Express use the same
        /// codes in both methods.
        /// </summary>
        public static string GetLinhaProduct(Enums.LinhaProdutos linha)
        {
            string LinhaProdutos = string.Empty;

            switch (linha)
            {
                case Enums.LinhaProdutos.lpEvolution:
                    LinhaProdutos = @"EV";
                    break;
                case Enums.LinhaProdutos.lpEmpresarial:
                    LinhaProdutos = @"LE";
                    break;
                case Enums.LinhaProdutos.lpProfissional:
                    LinhaProdutos = @"LP";
                    break;
                case Enums.LinhaProdutos.lpStarter:
                    LinhaProdutos = @"LS";
                    break;
                case Enums.LinhaProdutos.lpEasy:
                    LinhaProdutos = @"SGEZ";
                    break;
                case Enums.LinhaProdutos.lpExpress:
                    LinhaProdutos = @"SGEX";
                    break;
            }

            return LinhaProdutos;
        }

        /// <summary>
        /// Returns null when the product key is missing or reading fails. Returns an empty array
        /// when the key exists but has no instances.
        /// </summary>
        public static string[] DrarotroInstances(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional)
        {
            try
            {
                using (RegistryKey produto = DrarotroKey(ErpVersion, linha))
                {
                    if (produto == null) return null;

                    return produto.GetSubKeyNames();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// This only checks the product key. Instances are not checked.
        /// </summary>
        public static bool ExistDrarotroProdut(string ErpVersion, Enums.LinhaProdutos linha = Enums.LinhaProdutos.lpProfissional)
        {
            using (RegistryKey key = DrarotroKey(ErpVersion, linha))
                return key != null;
        }
    }
}
