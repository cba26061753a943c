/*
 * Finds which of three product lines of version "100" are installed and, for a chosen product,
 * lists its instances. GetInstalledProducts asks RegistryHelper about each line and stores the
 * line's enum value as an int in Product.LinhaProduto. GetInstancesV10 casts that int back to the
 * enum to look up the instance names, then opens each instance's key to read the server and
 * database.
 */
using System.Collections.Generic;
using ConverteIVACaixa2026.Models;
using DRAROTRO.Connectors.Base.Helpers;

namespace ConverteIVACaixa2026.Helpers
{
    /// <summary>Installed DRAROTRO product lines (version 10) and their instances, read from the registry.</summary>
    public static class RuntimeHelper
    {
        private const string Versao = "100";

        /// <summary>
        /// Only these lines are looked up; other members of LinhaProdutos are never reported as
        /// installed.
        /// </summary>
        private static readonly (Enums.LinhaProdutos Linha, string Nome)[] Linhas =
        {
            (Enums.LinhaProdutos.lpEmpresarial, "Empresarial"),
            (Enums.LinhaProdutos.lpProfissional, "Profissional"),
            (Enums.LinhaProdutos.lpEvolution, "Evolution")
        };

        public static List<Product> GetInstalledProducts()
        {
            var produtos = new List<Product>();
            foreach (var l in Linhas)
                if (RegistryHelper.ExistDrarotroProdut(Versao, l.Linha))
                    produtos.Add(new Product
                    {
                        Linha = l.Nome,
                        Versao = Versao,
                        DescricaoVersao = "DRAROTRO " + l.Nome + " V10",
                        LinhaProduto = (int)l.Linha
                    });
            return produtos;
        }

        /// <summary>Each subkey of the product key is an instance, with values Servidor and BaseDados.</summary>
        public static List<DrarotroInstance> GetInstancesV10(Product product)
        {
            var instancias = new List<DrarotroInstance>();
            var linha = (Enums.LinhaProdutos)product.LinhaProduto;
            // A null list of names gives no instances, and a missing key gives an instance with
            // null Server and Database. Each key is disposed after its two values are read.
            foreach (var nome in RegistryHelper.DrarotroInstances(Versao, linha) ?? new string[0])
                using (var key = RegistryHelper.DrarotroInstanceKey(Versao, linha, nome))
                    instancias.Add(new DrarotroInstance
                    {
                        Name = nome,
                        Server = key?.GetValue("Servidor")?.ToString(),
                        Database = key?.GetValue("BaseDados")?.ToString()
                    });
            return instancias;
        }
    }
}
