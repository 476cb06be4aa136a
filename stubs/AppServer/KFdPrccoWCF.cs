// Stand-in for the application server's service: each answer is made from the call's own input
// and the session's user. Results typed object go back as strings, since Mono's WCF can't carry
// an object[] inside an object.
using System;
using System.Linq;
using System.ServiceModel;
using KFdPrccoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdPrccoWCF : IKFdPrccoWCF
    {
        private string usuario;

        /// <summary>
        /// The session's user, followed by the given parts, joined by '|'. Fails before a login.
        /// </summary>
        private string Eco(params object[] partes)
        {
            if (usuario == null)
            {
                throw new FaultException("No hay un usuario en la sesion: llame primero a ProgramLogin");
            }
            return usuario + "|" + string.Join("|", partes.Select(Texto));
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : string.Join(",", arreglo.Select(Texto));
        }

        private static string Dato(object[] datos, int indice)
        {
            return datos.Length > indice ? Convert.ToString(datos[indice]) : "";
        }

        private string Proveedor(string ProviderName, params object[] partes)
        {
            if (string.IsNullOrEmpty(ProviderName))
            {
                throw new FaultException("El nombre del proveedor esta vacio");
            }
            return Eco(new object[] { ProviderName }.Concat(partes).ToArray());
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Dato(pDataIN, 0);
            string password = Dato(pDataIN, 1);
            if (user == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Proveedor(ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                throw new FaultException("El texto del comando es nulo");
            }
            RecsOut = Count;
            return Proveedor(ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Proveedor(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Eco();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Proveedor(ProviderName, CommandText, Params);
            Console.WriteLine("AS_Execute " + OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Eco(pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Eco();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + Eco(pStCodProg));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Eco();
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Console.WriteLine("GenerarRMT " + Eco(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Console.WriteLine("AsignaEmpresa " + Eco(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = Dato(pDataIN, 0);
            if (sql.Trim() == "")
            {
                throw new FaultException("El texto SQL esta vacio");
            }
            pDataOUT = new object[] { Eco(pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
