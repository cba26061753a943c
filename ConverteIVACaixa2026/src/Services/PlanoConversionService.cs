/*
 * Sends each selected company through the repository one at a time. Every company gets the same
 * year, prefixes and new-plan lists from the wizard state. ValidateAll only gathers the messages.
 * ExecuteAll runs the conversion and turns each company's success or exception into a log entry.
 * It also reports progress, checks for cancellation between companies, and finally writes the log
 * to a file and records how that write went.
 */
using ConverteIVACaixa2026.Data;
using ConverteIVACaixa2026.Models;
using ConverteIVACaixa2026.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace ConverteIVACaixa2026.Services
{
    /// <summary>
    /// Routes the wizard's confirmed parameters (year, prefixes, plans) to <see cref="PlanoRepository"/>.
    /// </summary>
    public static class PlanoConversionService
    {
        #region Validate

        /// <summary>
        /// Returns the validation messages of every selected company, joined in selection order;
        /// the same new-plan lists are checked against each company.
        /// </summary>
        public static List<ValidationMessage> ValidateAll(WizardState state,
                                                          BindingList<PlanoContasItem> contasNovas,
                                                          BindingList<PlanoIvaItem> ivasNovas)
        {
            var messages = new List<ValidationMessage>();
            // A null state or selection gives an empty list, so by the list alone a caller cannot
            // tell this apart from a validation with no findings.
            if (state?.EmpresasSelecionadas == null) return messages;

            foreach (var empresa in state.EmpresasSelecionadas)
            {
                var empresaMensagens = PlanoRepository.ValidateOptimized(
                    empresa, state.Ano,
                    state.PrefixoNovo, state.PrefixoAntigo,
                    state.IVAPrefixoAntigo, state.IVAPrefixoNovo,
                    contasNovas, ivasNovas);
                foreach (var m in empresaMensagens) messages.Add(m);
            }

            return messages;
        }

        #endregion

        #region Execute (all companies, all bulk ops)

        /// <summary>
        /// onProgress receives the running count of finished companies, counting successes and
        /// failures alike; the result carries the counts, the full log and the outcome of the
        /// auto-log write.
        /// </summary>
        public static ExecutionResult ExecuteAll(WizardState state,
                                                 BindingList<PlanoContasItem> contasNovas,
                                                 BindingList<PlanoIvaItem> ivasNovas,
                                                 IEnumerable<ValidationMessage> initialMessages,
                                                 Action<int> onProgress,
                                                 CancellationToken cancellationToken)
        {
            var resultado = new ExecutionResult();

            // Seed the log with whatever validation reported (so the operator sees the full story).
            if (initialMessages != null)
                foreach (var m in initialMessages) resultado.Mensagens.Add(m);

            // With no state there is nothing to convert and no auto-log is written, so the result
            // holds only the seeded messages.
            if (state == null)
                return resultado;

            // A null selection counts as zero companies; the loop is skipped, but the auto-log
            // below is still written.
            int totalEmpresas = state.EmpresasSelecionadas?.Count ?? 0;
            int processedSoFar = 0;

            if (state.EmpresasSelecionadas != null)
            {
                foreach (var empresa in state.EmpresasSelecionadas)
                {
                    // Cancellation is checked only before a company starts, so a company already
                    // running finishes first. Example: with 5 selected and cancel requested after
                    // 2 are done, EmpresasRestantes is 5 - 2 = 3.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        resultado.Cancelado = true;
                        resultado.EmpresasRestantes = totalEmpresas - processedSoFar;
                        break;
                    }

                    // Each company has its own try block, so a failure is logged and counted while
                    // the remaining companies still run.
                    try
                    {
                        var (contas, ivas) = PlanoRepository.ExecuteConversaoOptimized(
                            empresa, state.Ano,
                            state.PrefixoNovo, state.PrefixoAntigo,
                            state.IVAPrefixoAntigo, state.IVAPrefixoNovo,
                            contasNovas, ivasNovas);

                        resultado.EmpresasOk++;
                        resultado.Mensagens.Add(new ValidationMessage
                        {
                            Tipo = MessageType.Info,
                            Empresa = empresa.Codigo,
                            Mensagem = "Conversão executada com sucesso.",
                            Detalhe = string.Format("Criadas {0} conta(s) e {1} classe(s) de IVA na empresa '{2}'.", contas, ivas, empresa.Nome)
                        });
                    }
                    catch (Exception ex)
                    {
                        resultado.EmpresasErr++;
                        resultado.Mensagens.Add(new ValidationMessage
                        {
                            Tipo = MessageType.Error,
                            Empresa = empresa.Codigo,
                            Mensagem = "Não foi possível executar a conversão.",
                            Detalhe = PlanoRepository.FriendlySqlErrorVerbose(ex)
                        });
                    }
                    // Counted after success or failure alike, so without cancellation the progress
                    // count ends at the total.
                    processedSoFar++;
                    if (onProgress != null) onProgress(processedSoFar);
                }
            }

            // Auto-save log.
            // If this step throws, the exception is captured in resultado.AutoLogError
            // and added to the log as a warning — never propagated.
            try
            {
                // The file writer gets the messages gathered so far; the entry naming the file
                // path is added only after the write returns.
                resultado.AutoLogPath = Helpers.LogFileWriter.WriteAutoLog(
                    resultado.Mensagens,
                    state.Ano, state.Localizacao,
                    state.PrefixoAntigo, state.PrefixoNovo,
                    state.IVAPrefixoAntigo, state.IVAPrefixoNovo,
                    totalEmpresas,
                    resultado.EmpresasOk,
                    resultado.EmpresasErr);

                resultado.Mensagens.Add(new ValidationMessage
                {
                    Tipo = MessageType.Info,
                    Empresa = string.Empty,
                    Mensagem = Strings.LogAutoSavedTo,
                    Detalhe = resultado.AutoLogPath
                });
            }
            catch (Exception ex)
            {
                // When the write fails, AutoLogPath stays null and the error text is kept here and
                // also as a warning in the log.
                resultado.AutoLogError = ex.Message;
                resultado.Mensagens.Add(new ValidationMessage
                {
                    Tipo = MessageType.Warning,
                    Empresa = string.Empty,
                    Mensagem = Strings.LogAutoSavedFalhou,
                    Detalhe = ex.Message
                });
            }

            return resultado;
        }

        #endregion
    }
}
