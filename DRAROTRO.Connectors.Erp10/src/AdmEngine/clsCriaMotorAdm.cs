/*
 * Wraps the administration engine and the company database held in a shared EngineContext to
 * manage users and companies. It checks whether users and administrators exist, validates logins,
 * edits and saves users, lists active companies, and reads the installation language and version.
 * Engine-backed calls go through Context.MotorAdm or Context.Plataforma. Raw SQL runs through
 * DataHelper on Context.ConnectionStringPRIEMPRE. Saving a user first updates it through the
 * engine, then runs a delete template and an insert template for that user's application rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using StdPlatBS100;
using StdBE100;
using AdmEngine100;
using AdmBE100;
using DRAROTRO.Connectors.Base;
using DRAROTRO.Connectors.Base.Helpers;
using DRAROTRO.Connectors.Base.Dto;

namespace DRAROTRO.Connectors.Erp10.AdmEngine
{
    public class clsCriaMotorAdm: DisposableObject
    {
        private EngineContext _Context;

        internal EngineContext Context
        {
            get { return _Context; }
        }

        /// <summary>
        /// Stores the caller's context. The parameter is read only, so passing it by ref never
        /// reassigns the caller's variable.
        /// </summary>
        internal clsCriaMotorAdm(ref EngineContext ctx)
        {
            _Context = ctx;
        }
        
        
        
        public clsUtilizador NovoBEUtilizador()
        {
            return new clsUtilizador();
        }

        public AdmBEUtilizadorApl NovoBEUtilizadorAPL()
        {
            return new AdmBEUtilizadorApl();
        }

        public bool ExistemUtilizadores()
        {
            // Any entry in the list returned for the argument true gives true, and an empty list
            // gives false.
            return Context.MotorAdm.ListaUtilizadores(true).Count > 0;
        }

        public bool UtilizadorAdministrador(string Utilizador)
        {
            // Both codes are upper-cased before comparing, so "admin" matches "ADMIN". A null
            // Utilizador throws on the first administrator, and an empty list returns false.
            foreach (dynamic util in Context.MotorAdm.ListaAdministradores())
                if (((string)util.Codigo).ToUpper().Equals(Utilizador.ToUpper()))
                    return true;

            return false;
        }

        public bool ValidaLoginUtilizador(string Utilizador, string Password)
        {
            // A right login and the "user exists" outcome count as valid; every other login result
            // gives false.
            var login = Context.MotorAdm.Utilizadores.Login(Utilizador, Password, false);
            return (login == clsUtilizadores.EnumLogin.loginOk || login == clsUtilizadores.EnumLogin.EnumLogin_UtilizadorExiste);
        }

        public object EditaUtilizador(string Utilizador)
        {
            return Context.MotorAdm.Utilizadores.Edita(Utilizador);
        }

        public bool ActualizaUtilizador(clsUtilizador Utilizador)
        {
            Context.MotorAdm.Utilizadores.Actualiza(Utilizador);
            // Codigo is read through dynamic, so its lookup and its conversion to the string
            // parameter happen at run time.
            dynamic CodUtil = ((dynamic)Utilizador).Codigo;
            // The application rows are rewritten only after the engine update returns. If
            // Actualiza throws, they are left untouched.
            GravaAplicacoesUtil(CodUtil);
            // The result is true whenever no exception escapes, because the SQL results are not
            // checked.
            return true;
        }

        private bool GravaAplicacoesUtil(string Utilizador)
        {
            // Doubles single quotes, so a code A'B becomes A''B inside the SQL literals. A null
            // code stays null, and string.Format inserts it as an empty string.
            string utilizadorSeguro = Utilizador?.Replace("'", "''");

            // The delete template runs before the insert template, and both receive the escaped
            // code as their only format argument.
            string sql = string.Format(Properties.Resources.SQL_DeleteUtilizadoresApl, utilizadorSeguro);
            ExecuteADM(sql);

            string sqlInsert = string.Format(Properties.Resources.SQL_InsertUtilizadoresApl, utilizadorSeguro);
            ExecuteADM(sqlInsert);

            return true;
        }

        public IList<BeEmpresa> Empresas(int localizacao = 1)
        {
            // Converts the first table of the ListaEmpresas result into BeEmpresa objects through
            // DataHelper.
            return DataHelper.ConvertToList<BeEmpresa>(ListaEmpresas(localizacao).Tables[0]);
        }

        public DataSet ListaEmpresas(int localizacao = 1)
        {
            StringBuilder strSQL = new StringBuilder();
            
                // Selecionada is always 0 as BIT, and BaseDados is 'PRI' plus the company code, so
                // code DEMO gives PRIDEMO.
                strSQL.AppendLine(" SELECT      E.Codigo, Nome = E.IDNome, Selecionada = CAST(0 as BIT), E.Categoria, DescricaoCategoria = C.Descricao, 'PRI' + E.Codigo AS BaseDados ");
            strSQL.AppendLine(" FROM        Empresas           E      WITH(NOLOCK)");
            strSQL.AppendLine(" LEFT JOIN   CategoriasEmpresas C      WITH(NOLOCK)    ON C.Categoria = E.Categoria ");
            // Keeps only active companies whose iflocalizacaosede equals localizacao, which
            // defaults to 1.
            strSQL.AppendLine($" WHERE  E.Inactiva = 0 AND E.iflocalizacaosede = {localizacao}");
            return DataHelper.GetSqlDataSet(Context.ConnectionStringPRIEMPRE, strSQL.ToString());
        }

        public int DaCulturaDefeito()
        {
            // Returns the installation language enum as its integer value.
            return (int)Context.MotorAdm.ParametrosInstalacao.Idioma;
        }

        public int DaCulturaUtilizadorAtual()
        {
            return (int)Context.Plataforma.Contexto.Utilizador.CulturaPorDefeito;
        }

        /// <summary>
        /// Goes through the platform administrator, unlike Consulta and ExecuteADM, which use
        /// DataHelper directly.
        /// </summary>
        public object ConsultaADM(string strSQL)
        {
            return Context.Plataforma.Administrador.Consulta(strSQL);
        }

        public bool ExecuteADM(string strSQL)
        {
            return DataHelper.ExecuteNonQuery(_Context.ConnectionStringPRIEMPRE, strSQL);
        }

        public DataSet Consulta(string sql)
        {
            return DataHelper.GetSqlDataSet(_Context.ConnectionStringPRIEMPRE, sql);
        }

        public string DaVersao()
        {
            dynamic rs = ((dynamic)Context.MotorAdm.BaseDadosInfo).VerExercs;
            // The as cast gives null when VerExercs is not a string.
            return rs as string;
        }
    }
}
