/*
 * Console example that drives the version "100" connector end to end. It opens a company from the
 * command-line arguments, runs a raw query for the 2026 accounts starting with 243, checks VAT
 * classes 13 and 99, lists the companies through the admin engine and closes the engine. It
 * returns 0 on success and 1 after printing the error message.
 */
using System;
using System.Data;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Erp10.AdmEngine;

namespace ConnectorExample
{
    /// <summary>
    /// Uses the v10 connector the way the program does: opens a company with user and password, reads accounts and a VAT
    /// class, lists the companies and closes. Arguments (optional): company user password line instance.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string Arg(int i, string def) => args.Length > i ? args[i] : def;
            var engine = ConnectorsHelper.GetConnector("100");
            try
            {
                // int.Parse on the fourth argument throws for non-numeric text, which the catch
                // reports with exit code 1.
                engine.Inicializa(Arg(0, "DEMO"), Arg(1, "admin"), Arg(2, "admin"), int.Parse(Arg(3, "0")), Arg(4, "DEFAULT"));
                Console.WriteLine($"Empresa aberta: {engine.ERP.Contexto.CodEmp} (aberta: {engine.EmpresaAberta})");

                foreach (DataRow r in engine.ERP.Consulta("SELECT Conta, Descricao FROM PlanoContas WHERE Ano = 2026 AND Conta LIKE '243%' ORDER BY Conta").Rows)
                    Console.WriteLine($"  Conta {r["Conta"],-8} {r["Descricao"]}");

                var iva = engine.ERP.Contabilidade.PlanoIVA;
                Console.WriteLine($"Classe de IVA 13 em 2026: existe = {iva.Existe(2026, "13")}, descrição = {iva.DaDescricao(2026, "13")}");
                Console.WriteLine($"Classe de IVA 99 em 2026: existe = {iva.Existe(2026, "99")}");

                Console.WriteLine("Empresas activas na localização 1:");
                // The cast requires the engine's Administrador to be a clsCriaMotorAdm; otherwise
                // it throws into the catch.
                foreach (var e in ((clsCriaMotorAdm)engine.Administrador).Empresas())
                    Console.WriteLine($"  {e.Codigo,-6} {e.Nome} [{e.DescricaoCategoria}] {e.BaseDados}");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Erro: " + ex.Message);
                return 1;
            }
            finally
            {
                // Runs on success and on failure, after the exit code is chosen.
                engine.Terminar();
            }
        }
    }
}
