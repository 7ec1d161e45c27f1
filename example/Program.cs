// Does the part of the COM client that loads KNmHpassBD, which is not here: it creates the class by
// its ProgId, connects, logs in, writes one row to a provider and reads it back.
// mono Example.exe HOST PORT USER PASSWORD
using System;
using KNmHpassBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            object cliente = Microsoft.VisualBasic.Interaction.CreateObject("KNmHpassBD.KNmHpass");
            var gateway = (IAppGateway)cliente;
            var appServer = (Midas.IAppServer)cliente;
            gateway.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            if (gateway.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
            {
                Console.WriteLine("Login rechazado: " + error);
                ((IDisposable)cliente).Dispose();
                return;
            }
            Console.WriteLine("Login correcto: " + ((object[])datos)[0]);
            int errores, registros;
            object ownerData = null, parametros = DBNull.Value;
            appServer.AS_ApplyUpdates("Ejemplo", "fila escrita por Example " + DateTime.Now, 0, out errores, ref ownerData);
            Console.WriteLine("AS_GetRecords(\"Ejemplo\"): " + appServer.AS_GetRecords("Ejemplo", -1, out registros, 0, "", ref parametros, ref ownerData));
            ((IDisposable)cliente).Dispose();
        }
    }
}
