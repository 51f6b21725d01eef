/*
 * COM-visible contract, fixed by its GUID, through which COM clients reach the service operations.
 * Arrays travel as object variants. Several calls return an int status with error text in an out
 * string, and all of them need Set_Appserver to have chosen the host and port first.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpReLiPBD
{ 
    [Guid("9A7D431C-91DF-43B9-95E4-3505F401C38B")]
    [ComVisible(true)]
    public interface IServiceBridge
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
