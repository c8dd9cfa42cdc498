using System;

namespace KNmValvarexBD
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM clients bind to this interface by its fixed Guid and by the order of its members, so
    /// changing the Guid, reordering members or altering a signature breaks callers that are
    /// already built. Arguments are typed object for COM, while the matching service operations
    /// take object[], so each value must arrive as an array.
    /// </summary>
    [Guid("5E28A3AA-EFB7-4917-B6AF-A3408C2CF5AE")]
    [ComVisible(true)]
    public interface IKNmValvarex
    {
        /// <summary>
        /// Funcion para poner valores en Set_Appserver
        /// </summary>
        /// <param name="server">Servidor</param>
        /// <param name="path">Ruta del Servidor</param>
        void Set_Appserver(string server, string path);
        /// <summary>
        /// Funcion para cargar Login de programa que tiene su respectivo WCF.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        /// <summary>
        /// Funcion Generica para traer sentencia Select desde la base de datos
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);
        /// <summary>
        /// Buscar fecha del servidor Valvarex
        /// </summary>
        DateTime BuscarFechaServidor();
        /// <summary>
        /// Ingresa los valores de salida a cada tabla del programa respectivo.
        /// </summary>
        void ActualizarSalidas(string pStCodProg);
        /// <summary>
        /// Busca ruta del .exe de programa de Valvarex
        /// </summary>
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        /// <summary>
        /// Generar numero de RMT o Guia de Despacho para los productos a consumir.
        /// </summary>
        int GenerarRMT(object pDataIN);
        /// <summary>
        /// Asignar empresa al wcf
        /// </summary>
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// Funcion generica para ejecutar sentencias en la base de datos
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
