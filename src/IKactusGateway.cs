/*
 * Declares the COM-visible contract for the server calls a COM client makes outside the AS_
 * data-provider methods: Set_Appserver, ProgramLogin, Generic, EjecutarSQL and the rest. KNmRpept
 * implements it.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRpeptBD
{
    /// <summary>
    /// COM clients bind to this interface through the fixed GUID, so it and the member order must
    /// stay stable.
    /// </summary>
    [ComVisible(true),Guid("52A1B78A-1BA7-4860-B4E9-B65E9FEA1E5D")]
    public interface IKactusGateway
    {
        void Set_Appserver(string pStServidor, string pStPuerto);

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
