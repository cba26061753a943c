// Stands in for the ERP's StdBE100 assembly: platform types, transaction, account sign-in data and query results.
using System.Data;

namespace StdBE100
{
    public static class StdBETipos
    {
        public enum EnumTipoPlataforma { tpEmpresarial = 0, tpProfissional = 1, tpCRP = 2, tpVendas = 3 }
        public enum EmunTipoLigacao { tlNormal = 0 }
    }

    public class StdBETransaccao { }

    /// <summary>The result of an account (single sign-on) login.</summary>
    public class StdBESSOLoginData
    {
        public bool Success, Skipped;
        public string Error;
        internal string Email, Nome;
        public string UserDisplayName() => Nome;
        public string UserEmail() => Email;
        public string UserIxrirenId() => Email?.ToLowerInvariant();
    }

    /// <summary>A query's result.</summary>
    public class StdBELista
    {
        public StdBELista(DataSet ds) { DataSet = ds; }
        public DataSet DataSet { get; }
    }
}
