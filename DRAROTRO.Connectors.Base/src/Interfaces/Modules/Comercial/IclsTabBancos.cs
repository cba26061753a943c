/*
 * Declares the contract for the table of bank movement types, where each record is keyed by a
 * movement code string. Callers check existence, classify a code as a cheque, cash or credit-card
 * movement, and read or write single attributes. Actualiza and Remove are paired with
 * ValidaActualizacao and ValidaRemocao checks.
 */
using System;
using Microsoft.Win32;
using DRAROTRO.Connectors.Base;

namespace DRAROTRO.Connectors.Base.Interfaces.Modules.Comercial
{
    public interface IclsTabBancos
    {
        object Existe(string Movim);
        string StrTipoMovimentoCheque(string TipoMv = "");
        string StrTipoMovimentoNumerario(string TipoMv = "");
        string StrTipoMovimentoCartaoCredito(string TipoMv = "");
        object LstContasMovimento(string Conta);
        object LstDocumentosBancosCaixaPOS(bool ContaCaixa = false);
        /// <summary>
        /// The three Movimenta methods share one shape: a movement code and a type go in, and a
        /// nullable bool comes out, so callers must handle null as well as true and false.
        /// </summary>
        System.Nullable<bool> MovimentaCheque(string Movim, string TipoMv);
        System.Nullable<bool> MovimentaNumerario(string Movim, string TipoMv);
        System.Nullable<bool> MovimentaCCredito(string Movim, string TipoMv);
        object Edita(string Movim);
        /// <summary>
        /// The record is passed untyped as object, so nothing at compile time ties it to the object
        /// that NovoBETabDocBancos returns.
        /// </summary>
        void Actualiza(object clsMovim, string strAvisos = "");
        System.Nullable<bool> ValidaActualizacao(object clsMovim, string StrErro);
        void Remove(string Movim);
        System.Nullable<bool> ValidaRemocao(string Movim, string StrErro);
        string AlteraCodigoTabBancos(string CodigoAnt, string NovoCodigo);
        System.Nullable<bool> VerificaMovimento(string Movim, string TipoMv, bool MovCheque, short NumDias);
        object LstDocumentosBancosCondicao(string strCondicao);
        System.Nullable<bool> ExportaPS2(string strDocumento);
        void ActualizaValorAtributo(string Movimento, string Atributo, object Valor);
        void ActualizaValorAtributos(string Movimento, object Atributos);
        object DaDefCamposUtil();
        object DaValorAtributo(string Movimento, string Atributo);
        object DaValorAtributos(string Movimento, object[] Atributos);
        System.Nullable<bool> DaInfDocTesLancRapido(string Movimento, System.DateTime DtMov, System.DateTime DtValor, string docTesouraria, string SerieDocTes);
        object DaValorAtributoLock(string Movimento, string Atributo);
        object DaValorAtributosLock(string Movimento, object[] Atributos);
        object NovoBETabDocBancos();
    }
}
