/*
 * Checks KNmHpass end to end against the in-process host: every call goes over net.tcp to a
 * Sesion, and the test compares what comes back, including ref and out arguments, with what the
 * stub computes from its in-memory rows. Because the host lives in the same process, tests also
 * read or seed its Proveedores and Salidas directly. Helpers Entrar (login plus seed rows),
 * Registros (read all rows of Colores) and Reabrir (restart the host on the same port) are shared
 * by most tests. Failures on the host side are expected to reach the caller as a COMException
 * whose Message carries the text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using KNmHpassWCF;
using Xunit;

namespace KNmHpassBD.Tests
{
    /// <summary>
    /// Each test opens the application server's stand-in on a free loopback port in this process,
    /// and joins KNmHpass to it as the COM client does: Set_Appserver, then ProgramLogin.
    /// </summary>
    public class KNmHpassTests : IDisposable
    {
        /// <summary>
        /// Exact text the timeout tests expect after the host has gone away; it is compared after a
        /// type name, with or without two spaces between them depending on the call.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int puerto;
        private Servidor servidor;
        private readonly KNmHpass cliente = new KNmHpass();
        /// <summary>
        /// Passed by ref to every provider call and never set by the tests; the stub never assigns
        /// it either.
        /// </summary>
        private object ownerData;

        public KNmHpassTests()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped right away so
            // the host can bind that same port, which Reabrir reuses later.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            servidor = Servidor.Abrir(puerto, "ana", "secreto");
            cliente.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // xUnit makes a new instance per test and disposes it afterwards, so each test's host
            // is torn down here.
            servidor.Abort();
        }

        private int Login(string clave, out object datos, out string error)
        {
            return cliente.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        private void Entrar(params string[] filasColores)
        {
            object datos;
            string error;
            Assert.Equal(0, Login("secreto", out datos, out error));
            int errores;
            foreach (string fila in filasColores)
            {
                cliente.AS_ApplyUpdates("Colores", fila, 0, out errores, ref ownerData);
            }
        }

        /// <summary>
        /// A new Servidor has empty Proveedores and no sessions, so the client's old channel and
        /// login are gone; the password may differ to make a repeated login fail.
        /// </summary>
        private void Reabrir(string clave)
        {
            servidor.Abort();
            servidor = Servidor.Abrir(puerto, "ana", clave);
        }

        private object Registros(object parametros, out int registros)
        {
            object resultado = cliente.AS_GetRecords("Colores", -1, out registros, 0, null, ref parametros, ref ownerData);
            // Whatever is passed in (DBNull, a string or an array), the test expects Params back
            // as an empty string.
            Assert.Equal("", parametros);
            return resultado;
        }

        [Fact]
        public void Set_Appserver_LlegaAlServidor()
        {
            // Without ProgramLogin the stub faults; seeing its exact text proves Set_Appserver
            // pointed the channel at this host.
            var e = Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
            Assert.Equal("La sesion no ha iniciado: llame ProgramLogin", e.Message);
        }

        [Fact]
        public void ProgramLogin_DevuelveResultadoYDatosDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("secreto", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_RechazoDevuelve1_FallaDeTransporteDevuelve0()
        {
            object datos;
            string error;
            Assert.Equal(1, Login("otra", out datos, out error));
            Assert.Equal("Usuario o clave invalidos", error);

            servidor.Abort();
            // With the host aborted, the test expects 0 rather than 1, datos as the number 0, and
            // some error text.
            Assert.Equal(0, Login("secreto", out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void LeerDatosDelProveedor()
        {
            Entrar("uno rojo", "dos azul", "tres rojo");
            int registros;
            Assert.Equal("Colores", cliente.AS_GetProviderNames());
            Assert.Equal(3, cliente.AS_GetParams("Colores", ref ownerData));
            Assert.Equal("uno rojo\ndos azul\ntres rojo", Registros(DBNull.Value, out registros));
            Assert.Equal(3, registros);
            Assert.Equal("dos azul", cliente.AS_RowRequest("Colores", 1, 0, ref ownerData));
            // Only the second of the three rows contains "azul", so the count is 1.
            Assert.Equal(1, cliente.AS_DataRequest("Colores", new object[] { "azul" }));
        }

        [Fact]
        public void Params_EscalarYArregloLleganComoArreglo_DataYGenericNulosComoVacio()
        {
            Entrar("uno rojo", "dos azul", "tres rojo");
            int registros;
            // A scalar Params is matched like a one-item array: rows containing "rojo" are the
            // first and third, so 2 records.
            Assert.Equal("uno rojo\ntres rojo", Registros("rojo", out registros));
            Assert.Equal(2, registros);
            // Every item must be contained: only "tres rojo" holds both "rojo" and "tres".
            Assert.Equal("tres rojo", Registros(new object[] { "rojo", "tres" }, out registros));
            // DBNull arrives as a one-element array whose item prints as empty; every row contains
            // "", so all 3 match.
            Assert.Equal(3, cliente.AS_DataRequest("Colores", DBNull.Value));
            object salida;
            // The same one-element array: Generic returns its length 1 and joins it to "".
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void AS_ApplyUpdates_ResultadoNuloVuelveComoDBNull_TiempoAgotadoNoSeReenvia()
        {
            Entrar();
            int errores, registros;
            // The stub returns null; the client is expected to hand it back as DBNull.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Colores", "cuatro verde", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("cuatro verde", Registros(DBNull.Value, out registros));

            // After the restart the old session is gone, and the test expects a timeout text, not
            // a retry of the write.
            Reabrir("secreto");
            var e = Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("Colores", "cinco negro", 0, out errores, ref ownerData));
            Assert.Equal("System.TimeoutException" + Inactividad, e.Message);
        }

        [Fact]
        public void AS_Execute_DevuelveParams()
        {
            Entrar("uno rojo", "dos azul", "tres rojo");
            object parametros = null;
            cliente.AS_Execute("Colores", "rojo", ref parametros, ref ownerData);
            // The stub counts rows containing CommandText and writes that count into Params: "uno
            // rojo" and "tres rojo" give 2.
            Assert.Equal(2, parametros);
        }

        [Fact]
        public void Generic_DevuelveResultadoYDatos()
        {
            Entrar();
            object salida;
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a,b" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            Entrar();
            // Host and test share one clock, so a minute either side is ample.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Entrar();
            cliente.ActualizarSalidas("PRG01");
            Assert.Equal(new[] { "PRG01" }, servidor.Salidas);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            Entrar();
            object rutas;
            cliente.BuscarPathProgramaArreglo(new object[] { "nomina", "rmt" }, "-x", "A", "ana", out rutas);
            // The stub builds "type/code/program.exe params" for each program, keeping their
            // order.
            Assert.Equal(new object[] { "A/ana/nomina.exe -x", "A/ana/rmt.exe -x" }, rutas);
        }

        [Fact]
        public void AsignaEmpresa_LuegoGenerarRMT()
        {
            Entrar();
            cliente.AsignaEmpresa(new object[] { "EMP1" });
            // The per-company counter starts absent, read as 0, so the first call gives 1 and the
            // next 2; the "2026" argument is not read by the stub.
            Assert.Equal(1, cliente.GenerarRMT(new object[] { "2026" }));
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "2026" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveDatosYTextoDeError()
        {
            Entrar();
            object datos;
            string error;
            // The items are joined with a space, giving "SELECT 1"; a non-empty statement returns
            // 0.
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT", "1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            // " " trims to empty, so the stub returns 1 with its error text.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { " " }, out datos, out error));
            Assert.Equal("Sentencia SQL vacia", error);

            Reabrir("secreto");
            var e = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal("System.TimeoutException  " + Inactividad, e.Message);
        }

        [Fact]
        public void Reconexion_RehaceElCanalYRepiteElLogin()
        {
            Entrar();
            Reabrir("secreto");
            // Seeding the fresh host directly means the read can only succeed if the client
            // rebuilt its channel and logged in again.
            servidor.Proveedores["Colores"] = new List<string> { "uno rojo" };
            int registros;
            Assert.Equal("uno rojo", Registros(DBNull.Value, out registros));

            // Now the repeated login is refused, and its error text becomes the exception message.
            Reabrir("otra");
            var e = Assert.Throws<COMException>(() => Registros(DBNull.Value, out registros));
            Assert.Equal("Usuario o clave invalidos", e.Message);
        }

        [Fact]
        public void Errores_FallaDelServicioYFallaDeTransporteSinReintento()
        {
            Entrar();
            int registros;
            object parametros = DBNull.Value;
            var e = Assert.Throws<COMException>(() => cliente.AS_GetRecords("Nadie", -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal("Proveedor desconocido: Nadie", e.Message);

            // The host stays down here, unlike in Reabrir, so the test expects the timeout text
            // from the first call.
            servidor.Abort();
            e = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
            Assert.Equal("System.TimeoutException  " + Inactividad, e.Message);
        }

        [Fact]
        public void Dispose_CierraElCanalAbiertoYTrasUnaFalla()
        {
            Entrar();
            cliente.Dispose();

            // After Dispose the same object is pointed at the host again and must log in afresh.
            cliente.Set_Appserver("localhost", puerto.ToString());
            Entrar();
            servidor.Abort();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
            // Dispose after a failed call is expected not to throw.
            cliente.Dispose();
        }
    }
}
