/*
 * Process-wide settings for SQL access and the conversion run, read by the wizard and used to
 * build connection strings. When an ERP engine is loaded, its connection strings take precedence.
 * Otherwise a string is composed from the SQL fields here, using Windows or SQL authentication.
 */
using System.Collections.Generic;
using DRAROTRO.Connectors.Base.Helpers;

namespace ConverteIVACaixa2026.Models
{
    public static class AppSession
    {
        // ── SQL Configuration ──────────────────────────────────────────────
        public static string SqlInstance { get; set; } = string.Empty;
        /// <summary>
        /// Default database name for the administrative connection when no engine supplies one.
        /// </summary>
        public static string AdminDatabase { get; set; } = "PRISRVCOM";
        public static string SqlUser { get; set; } = "Administrador";
        public static string SqlPassword { get; set; } = "";
        public static bool WindowsAuth { get; set; } = false;

        // Config elementos
        public static int Localizacao { get; set; } = 1;
        public static int Ano { get; set; } = 2025;
        public static string PrefixoNovo { get; set; } = "2489";
        public static string PrefixoAntigo { get; set; } = "243";
        public static string IVAPrefixoAntigo { get; set; } = "1";
        public static string IVAPrefixoNovo { get; set; } = "9";

        // Empresas selecionadas para processamento
        public static List<Empresa> EmpresasSelecionadas { get; set; } = new List<Empresa>();

        // ── Connection string builders ────────────────────────────────────

        public static string GetAdminConnectionString()
        {
            // The engine's own string wins; a null or empty result falls through to the manual
            // build below.
            if (Helpers.GlobalContext.Engine?.Motor != null)
            {
                dynamic connectionString = ((dynamic)Helpers.GlobalContext.Engine.Motor).DaConnectionStringPRIEMPRE();
                if (!string.IsNullOrEmpty(connectionString))
                    return connectionString;
            }

            // With WindowsAuth set, SqlUser and SqlPassword are left out of the string.
            if (WindowsAuth)
                return $"Server={SqlInstance};Database={AdminDatabase};Integrated Security=true;";

            return $"Server={SqlInstance};Database={AdminDatabase};User Id={SqlUser};Password={SqlPassword};";
        }

        /// <summary>
        /// Same precedence as the admin builder, but targets the given company database; for
        /// example db 'X' with Windows auth gives Server=...;Database=X;Integrated Security=true;.
        /// </summary>
        public static string GetEmpresaConnectionString(string db)
        {
            if (Helpers.GlobalContext.Engine?.Motor != null)
            {
                dynamic connectionString = ((dynamic)Helpers.GlobalContext.Engine.Motor).DaConnectionStringBD(db);
                if (!string.IsNullOrEmpty(connectionString))
                    return connectionString;
            }

            if (WindowsAuth)
                return $"Server={SqlInstance};Database={db};Integrated Security=true;";

            return $"Server={SqlInstance};Database={db};User Id={SqlUser};Password={SqlPassword};";
        }
    }
}
