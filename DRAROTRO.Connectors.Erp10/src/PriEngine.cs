using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAROTRO.Connectors.Base;
using ErpBS100;
using StdBE100;
using StdPlatBS100;

using System.Threading;
using Drarotro.Extensibility.Engine;

namespace DRAROTRO.Connectors.Erp10
{
    ///<summary>Classe que armazena a instancia e plataforma utilizadas para toda a aplicacao
    ///padrao para as softhouses, MVVM ATENCAO THREAD MANAGER</summary>
    internal sealed class PriEngine : DisposableObject
    {

        #region Propriedades
        ///<summary>Propriedade que armazena a instancia do motor de plataforma da aplicacao (access-plat aspx)</summary>
        public static StdPlatBS100.StdPlatBS Platform
        {
            get;
            private set;
        }

        ///<summary>Propriedade que armazena a instancia do motor de gestao da aplicacao (engine)</summary>
        public static ErpBS100.ErpBS Engine
        {
            get;
            private set;
        }

        ///<summary>Inditica se Engine esta inicializado</summary>
        public static bool EngineStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Single instance returned by every CreateContext call; the state that matters lives in
        /// the static properties.
        /// </summary>
        private static readonly PriEngine engineInstance = new PriEngine();

        #endregion

        #region Construtor
        //impedir a construcao da classe
        private PriEngine() { }

        #endregion

        #region Factory

        /// <summary>aplicacao deve criar o contexto antes de acessar a engine : Engine e Platform</summary>
        /// <param name="Company">empresa de trbalho</param>
        /// <param name="User">utilizador a ligar - drarotro</param>
        /// <param name="Password">password do utilizador encriptada</param>
        /// <param name="Instancia">instancia de trabalho por omissao DEFAULT</param>
        ///<returns> lanca Exception</returns>
        /// <returns>retoran instancia do motor</returns>
        public static PriEngine CreateContext(string Company, string User, string Password, string Instancia = "DEFAULT", StdBE100.StdBETipos.EnumTipoPlataforma objTipoPlataforma = StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial)
        {

            // Must run before AbrePlataforma so the runtime reads the product line's configuration
            // folder.
            EnsureRuntimeConfigFolder(objTipoPlataforma);

            // The DEFAULT instance needs no warm-up; any other instance gets a throwaway DEFAULT
            // open first.
            if (!string.Equals(Instancia, "DEFAULT", StringComparison.OrdinalIgnoreCase))
            {
                WarmUpLicenseFlags(objTipoPlataforma);
            }

            //Dados necessarios para identificacao de utilizadores
            StdPlatBS100.StdBSConfApl objConfStdBSPlataforma = new StdBSConfApl();
            StdPlatBS100.StdPlatBS objPlatBS = new StdPlatBS100.StdPlatBS();
            ErpBS100.ErpBS objErpBS = new ErpBS100.ErpBS();

            objConfStdBSPlataforma.Build = "10.00.00"; //informar o build minio , usar numeros e nao usar letras
            objConfStdBSPlataforma.AbvtApl = "ERP";
            objConfStdBSPlataforma.NomeAplicacao = "DRAROTRO.Connectors.Erp10"; //nome Sem acentos e sem espaços  // aplica escudo de licenciamento , nao esquecer applic do escudo
            objConfStdBSPlataforma.Instancia = Instancia;
            objConfStdBSPlataforma.Utilizador = User;
            objConfStdBSPlataforma.PwdUtilizador = Password;
            objConfStdBSPlataforma.VersaoPrincipal = "10.00";
            objConfStdBSPlataforma.LicVersaoMinima = "10.00";
            // Instance switch in the form "\I" plus the instance, e.g. "\IDEFAULT".
            objConfStdBSPlataforma.CommandLine = string.Format("\\I{0}", Instancia);

            StdBETransaccao objTransaccao = new StdBETransaccao();

            try
            {
                //inicializa a plataforma e abre a empresa de trabalho
                if (string.IsNullOrEmpty(Company))
                {
                    objPlatBS.AbrePlataforma(objTipoPlataforma, objConfStdBSPlataforma);
                }
                else
                {
                    objPlatBS.AbrePlataformaEmpresa(Company, objTransaccao, objConfStdBSPlataforma, objTipoPlataforma);
                }
            }
            catch (NullReferenceException ex)
            {
                throw new Exception("Nao foi possivel abrir a plataforma para a instancia '" + Instancia + "' " +
                    string.Format("na linha de produto '{0}'. Verifique se a instancia existe ", objTipoPlataforma) +
                    "e se esta corretamente configurada no runtime/configuracao do produto.", ex);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs even on failure: it aligns the UI culture with the current culture after
                // the platform open.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }


            // When the platform did not initialize, Platform, Engine and EngineStatus keep their
            // previous values, and the returned instance says nothing about success.
            if (objPlatBS.Inicializada)
            {
                if (!string.IsNullOrEmpty(Company))
                {
                    // The company is opened in the ERP engine as well as on the platform;
                    // extensions load only after that, since they need an open company.
                    try
                    {
                        objErpBS.AbreEmpresaTrabalho(objTipoPlataforma, Company, User, Password, default(StdBETipos.EmunTipoLigacao), null, Instancia, true);
                        // A missing Extensibility assembly fails when TryInitializeExtensibility is
                        // compiled, before its own try, so it is caught here.
                        try { TryInitializeExtensibility(objErpBS); }
                        catch (FileNotFoundException) { }
                    }
                    catch
                    {
                        // The platform is neither kept nor stored, so it is closed again.
                        objPlatBS.FechaPlataformaEx();
                        throw;
                    }
                }

                //inicializa a engine a Platform (access)
                PriEngine.Platform = objPlatBS;

                //Inicializa o engine
                PriEngine.Engine = objErpBS;
                // Caching is turned off on the shared engine.
                PriEngine.Engine.CacheActiva = false;

                PriEngine.EngineStatus = true;
            }

            return engineInstance;
        }

        /// <summary>Try to initialize and load the Extensibility service (SupportBox etc.).</summary>
        /// <remarks>
        /// If Drarotro.Extensibility.Engine or its dependencies (e.g. Drarotro.Hwid.BLL) are missing at runtime,
        /// does nothing. Connection and company still work.
        /// </remarks>
        private static void TryInitializeExtensibility(ErpBS100.ErpBS motor)
        {
            try
            {
                // Only load failures (including a missing dependency) are ignored; other
                // exceptions from Initialize or LoadExtensions propagate and abort CreateContext.
                var extensibility = new ExtensibilityService();
                extensibility.Initialize(motor, null);
                if (extensibility.IsOperational)
                {
                    extensibility.LoadExtensions();
                }
            }
            catch (TypeLoadException) { }
            catch (MissingMethodException) { }
            catch (FileLoadException) { }
            catch (FileNotFoundException) { }
        }

        /// <summary>aplicacao deve criar o contexto antes de acessar a engine : Engine e Platform</summary>
        /// <param name="Company"></param>
        /// <param name="User"></param>
        /// <param name="ssoData"></param>
        /// <param name="Instancia"></param>
        /// <returns></returns>
        public static PriEngine CreateContextWithSSO(string Company, string User, StdBESSOLoginData ssoData, string Instancia = "DEFAULT", StdBE100.StdBETipos.EnumTipoPlataforma objTipoPlataforma = StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial)
        {

            EnsureRuntimeConfigFolder(objTipoPlataforma);

            //Dados necessarios para identificacao de utilizadores
            StdPlatBS100.StdBSConfApl objConfStdBSPlataforma = new StdBSConfApl();
            StdPlatBS100.StdPlatBS objPlatBS = new StdPlatBS100.StdPlatBS();
            ErpBS100.ErpBS objErpBS = new ErpBS100.ErpBS();

            objConfStdBSPlataforma.Build = "10.00.00"; //informar o build minio , usar numeros e nao usar letras
            objConfStdBSPlataforma.AbvtApl = "ERP";
            objConfStdBSPlataforma.NomeAplicacao = "DRAROTRO.Connectors.Erp10"; //nome Sem acentos e sem espaços  // aplica escudo de licenciamento , nao esquecer applic do escudo
            objConfStdBSPlataforma.Instancia = Instancia;
            objConfStdBSPlataforma.Utilizador = User;
            // Single sign-on: the password stays empty and identity comes from ssoData.
            objConfStdBSPlataforma.PwdUtilizador = string.Empty;
            objConfStdBSPlataforma.SSOLoginData = ssoData;
            objConfStdBSPlataforma.VersaoPrincipal = "10.00";
            objConfStdBSPlataforma.LicVersaoMinima = "10.00";
            objConfStdBSPlataforma.CommandLine = string.Format("\\I{0}", Instancia);

            StdBETransaccao objTransaccao = new StdBETransaccao();

            try
            {
                //inicializa a plataforma e abre a empresa de trabalho
                if (string.IsNullOrEmpty(Company))
                {
                    objPlatBS.AbrePlataforma(objTipoPlataforma, objConfStdBSPlataforma);
                }
                else
                {
                    objPlatBS.AbrePlataformaEmpresa(Company, objTransaccao, objConfStdBSPlataforma, objTipoPlataforma);
                }
            }
            catch (NullReferenceException ex)
            {
                throw new Exception("Nao foi possivel abrir a plataforma para a instancia '" + Instancia + "' " +
                    string.Format("na linha de produto '{0}'. Verifique se a instancia existe ", objTipoPlataforma) +
                    "e se esta corretamente configurada no runtime/configuracao do produto.", ex);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }


            // Unlike CreateContext, this never opens the company in ErpBS and never loads
            // extensions, so Engine may not have an open company.
            if (objPlatBS.Inicializada)
            {

                //inicializa a engine a Platform (access)
                PriEngine.Platform = objPlatBS;

                //Inicializa o engine
                PriEngine.Engine = objErpBS;
                PriEngine.Engine.CacheActiva = false;

                PriEngine.EngineStatus = true;
            }

            return engineInstance;
        }

        /// <summary>Opens the platform once for a non-DEFAULT instancia to populate Drarotro license
        /// feature flags (e.g. BI) in the static AssemblyVars cache. The platform uses DEFAULT in these
        /// flows, so the first call here warms the cache before the real instancia is opened.
        /// Any failure is silently ignored (best-effort).</summary>
        private static void WarmUpLicenseFlags(StdBE100.StdBETipos.EnumTipoPlataforma objTipoPlataforma)
        {
            try
            {
                StdPlatBS100.StdBSConfApl conf = new StdBSConfApl
                {
                    Build = "10.00.00",
                    AbvtApl = "ERP",
                    NomeAplicacao = "DRAROTRO.Connectors.Erp10",
                    Instancia = "DEFAULT",
                    Utilizador = string.Empty,
                    PwdUtilizador = string.Empty,
                    VersaoPrincipal = "10.00",
                    LicVersaoMinima = "10.00",
                    CommandLine = "\\IDEFAULT"
                };

                StdPlatBS100.StdPlatBS warmUp = new StdPlatBS100.StdPlatBS();
                warmUp.AbrePlataforma(objTipoPlataforma, conf);

                // A close failure is ignored, as is any failure of the open.
                try { warmUp.FechaPlataformaEx(); }
                catch { }
            }
            catch
            {
            }
        }

        /// <summary>Sets Drarotro.Platform.Runtime.RuntimeConfiguration.ConfigurationFolder to the
        /// path provided by the Percursos environment variable for the selected product line.
        /// Must be called BEFORE AbrePlataforma so the runtime configuration is coherent.</summary>
        private static void EnsureRuntimeConfigFolder(StdBE100.StdBETipos.EnumTipoPlataforma platformType)
        {
            string envVarName;
            switch (platformType)
            {
                case StdBETipos.EnumTipoPlataforma.tpEmpresarial:
                    envVarName = "PERCURSOSGE100";
                    break;
                case StdBETipos.EnumTipoPlataforma.tpProfissional:
                    envVarName = "PERCURSOSGP100";
                    break;
                case StdBETipos.EnumTipoPlataforma.tpVendas:
                    envVarName = "PERCURSOSGV100";
                    break;
                case StdBETipos.EnumTipoPlataforma.tpCRP:
                    // CRP and unknown product lines have no configuration-folder variable.
                    return;
                default:
                    return;
            }

            // Read only from the machine-level environment, so process or user variables do not
            // apply.
            string configFolder = Environment.GetEnvironmentVariable(envVarName, EnvironmentVariableTarget.Machine);
            if (string.IsNullOrEmpty(configFolder))
                return;

            try
            {
                // Looked up only among already loaded assemblies; if the runtime assembly is not
                // loaded yet, nothing is set.
                Assembly runtimeAssembly = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(a => a.GetName().Name == "Drarotro.Platform.Runtime");
                if (runtimeAssembly == null)
                    return;

                Type configType = runtimeAssembly.GetType("Drarotro.Platform.Runtime.RuntimeConfiguration");
                if (configType == null)
                    return;

                System.Reflection.PropertyInfo prop = configType.GetProperty("ConfigurationFolder",
                    BindingFlags.Public | BindingFlags.Static);
                prop?.SetValue(null, configFolder);

                System.Reflection.MethodInfo reload = configType.GetMethod("ReloadConfig",
                    BindingFlags.Public | BindingFlags.Static);
                // Reloads after the folder changes so the new path takes effect.
                reload?.Invoke(null, null);
            }
            catch
            {
            }
        }

        #endregion
    }
}
