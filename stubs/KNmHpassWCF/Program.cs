// Stand-in for the application server, which can't be had here: mono KNmHpassWCF.exe PORT USER PASSWORD
using System;
using System.Threading;

namespace KNmHpassWCF
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Servidor servidor = Servidor.Abrir(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("KNmHpassWCF escuchando en " + servidor.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
