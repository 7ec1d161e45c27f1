/*
 * Declares the COM-visible gateway contract, under a fixed interface GUID, that KNmHpass
 * implements by forwarding each call to the WCF service. Set_Appserver has to run before
 * ProgramLogin, and both before the other methods, which pass COM variants as object.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmHpassBD
{
    [ComVisible(true)]
    [GuidAttribute("3F3B0346-7BB8-4545-9F31-6623F5D8FC79")]
    public interface IAppGateway
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        #region Metodos agregados para generacion de RMT
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }

}
