/*
 * Declares the COM-visible interface, with a fixed GUID, for the server-access methods; array data
 * passes as plain object, and results come back as return values or out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KPePautoBD
{
  [ComVisible(true)]
  [Guid("4C204708-ADF2-4A39-945D-2E526DC4C08A")]
  public interface IKPePauto
  {
    void Set_Appserver(string valueA, string valueB);

    /// <summary>
    /// Returns an int result, with any error text in p_txtError.
    /// </summary>
    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

    int Generic(object pDataIN, out object pDataOUT);

    DateTime BuscarFechaServidor();

    void ActualizarSalidas(string pStCodProg);

    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

    int GenerarRMT(object pDataIN);

    void AsignaEmpresa(object pDataIN);

    int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
  }
}
