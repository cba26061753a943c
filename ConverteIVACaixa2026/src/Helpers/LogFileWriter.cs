/*
 * Writes one CSV log per run. WriteAutoLog picks a new path under the user's application data and
 * hands everything to WriteCsv. WriteCsv writes a block of the run's settings and totals, a blank
 * line, a header row and one row per message. Every field is quoted and separated by ';', and the
 * file is UTF-8 with a byte order mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ConverteIVACaixa2026.Models;

namespace ConverteIVACaixa2026.Helpers
{
    /// <summary>Writes a run's log as CSV (';' separated, every field quoted, UTF-8 with BOM for Excel).</summary>
    public static class LogFileWriter
    {
        /// <summary>
        /// Indexed by the MessageType value, so its order must follow the enum: Info 0, Warning 1,
        /// Error 2.
        /// </summary>
        private static readonly string[] Tipos = { "Informação", "Aviso", "Erro" };

        /// <summary>Writes the log to a new timestamped file in the user's application data and returns its path.</summary>
        public static string WriteAutoLog(IEnumerable<ValidationMessage> messages, int ano, int localizacao,
            string prefixoAntigo, string prefixoNovo, string ivaPrefixoAntigo, string ivaPrefixoNovo,
            int totalEmpresas, int ok, int erros)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ConverteIVACaixa2026", "Logs");
            Directory.CreateDirectory(dir);
            // The name holds the year and the current local time down to milliseconds, so runs
            // started at different moments get different files.
            string path = Path.Combine(dir, string.Format("ConverteIVACaixa_{0}_{1:yyyyMMdd_HHmmss_fff}.csv", ano, DateTime.Now));
            WriteCsv(messages, path, ano, localizacao, prefixoAntigo, prefixoNovo, ivaPrefixoAntigo, ivaPrefixoNovo, totalEmpresas, ok, erros);
            return path;
        }

        /// <summary>The run's values first, then a header and one line per message (type, company, message, detail).</summary>
        public static void WriteCsv(IEnumerable<ValidationMessage> messages, string path, int ano, int localizacao,
            string prefixoAntigo, string prefixoNovo, string ivaPrefixoAntigo, string ivaPrefixoNovo,
            int totalEmpresas, int ok, int erros)
        {
            var sb = new StringBuilder();
            // Quotes every field and doubles any quote inside it, so a ';' or a line break in a
            // message stays within one field. A null field becomes an empty quoted field, since
            // Convert.ToString of null gives an empty string.
            void Line(params object[] fields)
            {
                for (int i = 0; i < fields.Length; i++)
                    sb.Append(i > 0 ? ";" : "").Append('"').Append(Convert.ToString(fields[i])?.Replace("\"", "\"\"")).Append('"');
                sb.Append("\r\n");
            }
            Line("Data", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Line("Ano", ano);
            Line("Localização", localizacao);
            Line("Prefixo antigo", prefixoAntigo);
            Line("Prefixo novo", prefixoNovo);
            Line("Prefixo IVA antigo", ivaPrefixoAntigo);
            Line("Prefixo IVA novo", ivaPrefixoNovo);
            Line("Empresas", totalEmpresas);
            Line("OK", ok);
            Line("Com erro", erros);
            sb.Append("\r\n");
            Line("Tipo", "Empresa", "Mensagem", "Detalhe");
            foreach (var m in messages)
                Line(Tipos[(int)m.Tipo], m.Empresa, m.Mensagem, m.Detalhe);
            // Replaces any file already at path.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
        }
    }
}
