namespace DRAROTRO.Connectors.Base.Helpers
{
    public static class Enums
    {
        /// <summary>
        /// Product lines of the suite. Empresarial, Profissional and Evolution carry the platform
        /// numbers that the engine's platform type uses (0, 1 and 3).
        /// </summary>
        public enum LinhaProdutos
        {
            lpEmpresarial = 0,
            lpProfissional = 1,
            lpEvolution = 3,
            lpStarter = 4,
            lpEasy = 5,
            lpExpress = 6
        }
    }
}
