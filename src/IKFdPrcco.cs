/*
 * Declares the COM-visible contract that KFdPrcco implements. Parameters are typed Object so COM
 * clients can pass variants, and integer results are marshaled as 32-bit values. Set_Appserver has
 * to come first, because it builds the channel every other call uses.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace KFdPrccoBD
{
    [ComVisible(true)]
    [Guid("3AD42B22-CD84-43F6-AB1E-0961E3D01469")]
    public interface IKFdPrcco 
    {
        void Set_Appserver(string host, string port); 

        /// <summary>
        /// The implementation keeps this login input and sends it again whenever it rebuilds the
        /// session after a lost connection.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError);

        [return: MarshalAs(UnmanagedType.I4)]
        int Generic(Object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);

        [return: MarshalAs(UnmanagedType.I4)]
        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        [return: MarshalAs(UnmanagedType.I4)]
        int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError);

    }

}
