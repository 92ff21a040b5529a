/*
 * Declares the COM-visible contract for the bridge's login, server-date, SQL and generic data
 * calls. KNmAjcau implements it next to IAppServer and forwards each member to the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmAjcauBD
{
    [ComVisible(true)]
    [Guid("24BFF5F5-B0A9-4E8A-90BD-067BF8D7ED90")]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called before any other member.
        /// </summary>
        void Set_Appserver(string server, string port);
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
