/*
 * Keeps one process-wide ERP context and, on first initialization, hooks the app domain's assembly
 * resolution so missing DLLs are searched for on disk. Initialize replaces the context and
 * registers the handler at most once. The handler reads the context's product line to order its
 * search, and Clear ends the engine session and drops the context. When nothing is found the
 * handler returns null, so the runtime's normal load failure happens.
 */
using System;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Interfaces;

namespace ConverteIVACaixa2026.Helpers
{
    /// <summary>
    /// Holds the current ERP context and resolves DRAROTRO assemblies at runtime.
    /// </summary>

    public static class GlobalContext
    {
        /// <summary>
        /// Guards against subscribing the resolver twice when Initialize is called again, which
        /// would run each lookup repeatedly.
        /// </summary>
        private static bool _assemblyResolverRegistered;

        public static ConverteIVACaixa2026.Models.ErpContext Engine { get; set; }

        public static void Initialize()
        {
            // Each call replaces any existing context with a fresh one; Clear is the path that
            // ends the old engine.
            Engine = new ConverteIVACaixa2026.Models.ErpContext();

            // Resolve DRAROTRO assemblies at runtime
            if (!_assemblyResolverRegistered)
            {
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                _assemblyResolverRegistered = true;
            }
        }

        /// <summary>
        /// Attempts to resolve a missing assembly from known DRAROTRO install paths.
        /// </summary>
        private static System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var assemblyName = new System.Reflection.AssemblyName(args.Name);
                var dllName = assemblyName.Name + ".dll";

                // Try local app directory first
                var localPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);
                if (System.IO.File.Exists(localPath))
                    return System.Reflection.Assembly.LoadFrom(localPath);

                // Try DRAROTRO install paths from env vars
                var linhaProduto = Engine?.LinhaProduto ?? -1;
                string percursoSGV = Environment.GetEnvironmentVariable("PERCURSOSGV100", EnvironmentVariableTarget.Machine);
                string percursoSGE = Environment.GetEnvironmentVariable("PERCURSOSGE100", EnvironmentVariableTarget.Machine);
                string percursoSGP = Environment.GetEnvironmentVariable("PERCURSOSGP100", EnvironmentVariableTarget.Machine);

                string[] candidatePaths;
                // Search order depends on product line, e.g. Profissional checks the SGP path first.
                if (linhaProduto == (int)Enums.LinhaProdutos.lpEmpresarial)
                    candidatePaths = new[] { percursoSGE, percursoSGV, percursoSGP };
                else if (linhaProduto == (int)Enums.LinhaProdutos.lpProfissional)
                    candidatePaths = new[] { percursoSGP, percursoSGE, percursoSGV };
                else if (linhaProduto == (int)Enums.LinhaProdutos.lpEvolution)
                    candidatePaths = new[] { percursoSGV, percursoSGE, percursoSGP };
                else
                    candidatePaths = new[] { percursoSGV, percursoSGE, percursoSGP };

                // For each non-empty root the DLL is tried directly and then under its Apl
                // subfolder, so the first match in search order wins.
                foreach (var basePath in candidatePaths)
                {
                    if (string.IsNullOrEmpty(basePath)) continue;
                    var candidate = System.IO.Path.Combine(basePath, dllName);
                    if (System.IO.File.Exists(candidate))
                        return System.Reflection.Assembly.LoadFrom(candidate);
                    candidate = System.IO.Path.Combine(basePath, "Apl", dllName);
                    if (System.IO.File.Exists(candidate))
                        return System.Reflection.Assembly.LoadFrom(candidate);
                }
            }
            catch (Exception) { }

            return null;
        }

        public static void Clear()
        {
            if (Engine != null && Engine.Motor != null)
            {
                try
                {
                    Engine.Motor.Terminar();
                }
                catch { }
            }
            Engine = null;
        }
    }
}
