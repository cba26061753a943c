using ConverteIVACaixa2026.Models;
using System.Collections.Generic;

namespace ConverteIVACaixa2026.Services
{
    /// <summary>
    /// Result of executing the full conversion pipeline across all chosen companies.
    /// Returned by <see cref="PlanoConversionService.ExecuteAll"/>.
    /// </summary>
    public class ExecutionResult
    {
        /// <summary>
        /// The message list is created here and has no setter, so callers can always add to it
        /// without a null check.
        /// </summary>
        public ExecutionResult()
        {
            Mensagens = new List<ValidationMessage>();
        }

        /// <summary>Number of companies that finished without an exception.</summary>
        public int EmpresasOk { get; set; }

        /// <summary>Number of companies whose conversion threw an exception.</summary>
        public int EmpresasErr { get; set; }

        /// <summary>
        /// Number of companies that were still pending when the run was cancelled.
        /// 0 when the run completed naturally.
        /// </summary>
        public int EmpresasRestantes { get; set; }

        /// <summary>True when the run was aborted through the cancellation token.</summary>
        public bool Cancelado { get; set; }

        /// <summary>Full session log accumulated in the service.</summary>
        public List<ValidationMessage> Mensagens { get; }

        /// <summary>Path of the auto-saved log file, or null if writing failed.</summary>
        public string AutoLogPath { get; set; }

        /// <summary>Error message if the auto-save failed; null on success.</summary>
        public string AutoLogError { get; set; }
    }
}
