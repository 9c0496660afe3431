// Does the COM host's part: creates KGnAplog, connects, logs in and makes two calls.
// Start: mono Example.exe HOST PORT USER
using System;
using KGnAplogBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            using (KGnAplog aplog = new KGnAplog())
            {
                aplog.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int res = aplog.ProgramLogin(new object[] { args[2] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + res + " " + error);
                if (res == 1)
                    return;
                Console.WriteLine("BuscarFechaServidor: " + aplog.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: " + aplog.AS_GetProviderNames());
            }
        }
    }
}
