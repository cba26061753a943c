/*
 * Sets the current thread's culture and UI culture, either to a fixed Portuguese culture or to the
 * culture ID read from the ERP user context. When the ERP value is unavailable, it falls back to
 * the thread's existing culture.
 */
using System.Globalization;

namespace ConverteIVACaixa2026.Helpers
{
    internal static class CultureHelper
    {
        public static void ApplyDefault()
        {
            SetCulture(new CultureInfo("pt-PT"));
        }

        public static void ApplyFromErp()
        {
            try
            {
                var motor = GlobalContext.Engine?.Motor;
                if (motor != null)
                {
                    dynamic p = motor.Plataforma;
                    if (p != null)
                    {
                        // The dynamic chain throws if any link is missing, and the catch then
                        // drops through to the fallback below.
                        int cultura = (int)p.Contexto.Utilizador.Cultura;
                        if (cultura > 0)
                        {
                            SetCulture(new CultureInfo(cultura));
                            return;
                        }
                    }
                }
            }
            catch { }
            SetCulture(CultureInfo.CurrentCulture);
        }

        public static void SetCulture(CultureInfo culture)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        public static CultureInfo Current => System.Threading.Thread.CurrentThread.CurrentUICulture;
    }
}
