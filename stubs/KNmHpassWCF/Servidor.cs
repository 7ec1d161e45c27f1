// Stand-in for the application server behind IKNmHpassWCF, which can't be had here. It keeps the
// providers' rows as text in memory and answers every call from its arguments and that state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmHpassBD.ServiceReference;

namespace KNmHpassWCF
{
    /// <summary>
    /// One host: its user and password, and what all its sessions share.
    /// </summary>
    public class Servidor : ServiceHost
    {
        public readonly string Usuario;
        public readonly string Clave;
        public readonly Dictionary<string, List<string>> Proveedores = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, int> ConsecutivosRMT = new Dictionary<string, int>();
        public readonly List<string> Salidas = new List<string>();

        private Servidor(int puerto, string usuario, string clave)
            : base(typeof(Sesion), new Uri("net.tcp://localhost:" + puerto + "/KNmHpassWCF"))
        {
            Usuario = usuario;
            Clave = clave;
            AddServiceEndpoint(typeof(IKNmHpassWCF), new NetTcpBinding(SecurityMode.None), "");
        }

        public static Servidor Abrir(int puerto, string usuario, string clave)
        {
            var servidor = new Servidor(puerto, usuario, clave);
            servidor.Open();
            return servidor;
        }
    }

    /// <summary>
    /// One client session: whether it logged in, and the company it works for. Mono sends a fault's
    /// own text only with IncludeExceptionDetailInFaults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Sesion : IKNmHpassWCF
    {
        private readonly Servidor servidor = (Servidor)OperationContext.Current.Host;
        private bool autenticado;
        private string empresa;

        private Servidor Autenticado()
        {
            if (!autenticado)
            {
                throw new FaultException("La sesion no ha iniciado: llame ProgramLogin");
            }
            return servidor;
        }

        private List<string> Filas(string ProviderName)
        {
            List<string> filas;
            lock (Autenticado())
            {
                if (ProviderName == null || !servidor.Proveedores.TryGetValue(ProviderName, out filas))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return filas.ToList();
            }
        }

        private static IEnumerable<string> Contienen(IEnumerable<string> filas, object[] textos)
        {
            return filas.Where(f => textos.All(t => f.Contains(Convert.ToString(t))));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            autenticado = pDataIN != null && pDataIN.Length >= 2
                && Equals(pDataIN[0], servidor.Usuario) && Equals(pDataIN[1], servidor.Clave);
            pDataOUT = autenticado ? new object[] { servidor.Usuario } : new object[0];
            pStError = autenticado ? "" : "Usuario o clave invalidos";
            return autenticado ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Autenticado())
            {
                List<string> filas;
                if (!servidor.Proveedores.TryGetValue(ProviderName, out filas))
                {
                    servidor.Proveedores[ProviderName] = filas = new List<string>();
                }
                filas.Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var filas = Contienen(Filas(ProviderName), Params).ToList();
            if (Count != -1)
            {
                filas = filas.Take(Count).ToList();
            }
            RecsOut = filas.Count;
            return string.Join("\n", filas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Contienen(Filas(ProviderName), Data).Count();
        }

        public object AS_GetProviderNames()
        {
            lock (Autenticado())
            {
                return string.Join(",", servidor.Proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Filas(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Filas(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Contienen(Filas(ProviderName), new object[] { CommandText }).Count();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Autenticado();
            pDataOUT = new object[] { string.Join(",", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Autenticado();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (Autenticado())
            {
                servidor.Salidas.Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Autenticado();
            pDataOUT = pArrPrograma.Select(p => (object)string.Format("{0}/{1}/{2}.exe {3}", pStTipUsua, pStCodUsua, p, pStParams)).ToArray();
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Autenticado();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            lock (Autenticado())
            {
                if (empresa == null)
                {
                    throw new FaultException("No se ha asignado la empresa: llame AsignaEmpresa");
                }
                int consecutivo;
                servidor.ConsecutivosRMT.TryGetValue(empresa, out consecutivo);
                return servidor.ConsecutivosRMT[empresa] = consecutivo + 1;
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Autenticado();
            string sentencia = string.Join(" ", pDataIN).Trim();
            pDataOUT = new object[] { sentencia };
            pStError = sentencia == "" ? "Sentencia SQL vacia" : "";
            return sentencia == "" ? 1 : 0;
        }
    }
}
