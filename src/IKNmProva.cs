/*
 * COM-visible contract that a COM client calls on the component, registered under a fixed
 * interface Guid. KNmProva implements it by forwarding each call to a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmProvaBD
{
    [Guid("E5EDE3DD-7FBC-420B-8E02-1595F6EF05CA")]
    [ComVisible(true)]
    public interface IKNmProva
    {
        /// <summary>
        /// Must run before the other calls, because the implementation builds its service channel
        /// here from these two values.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The implementation's reconnect step treats a return value of 1 as a failed login and
        /// raises the text in p_txtError.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int CalcularRango(object pDataIn, out object pDataOut, out string pStError);
        int CalcularDias(object pDataIn, out object pDataOut, out string pStError);
    }
}
