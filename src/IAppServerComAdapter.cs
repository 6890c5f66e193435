using System;
using System.Runtime.InteropServices;

using Midas;

namespace AppServerClient
{
    /// <summary>
    /// Dual-interface surface for the IKProd calls. The adapter's dual class interface also exposes
    /// the IAppServer methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("CE533D1A-B1BA-4868-AFC6-5760F05CEE9D")]
    public interface IAppServerComAdapter
    {
        void Set_Appserver(String host, String port);
        /// <summary>
        /// Returns the service's status code. 1 means failure to InicializaServer, and it is also
        /// returned when the connection fails.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }
}
