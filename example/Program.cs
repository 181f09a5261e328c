// Example client: plays the part of the COM client that creates KNmProvaBD.KNmProva by its ProgId.
// Arguments: host port user password [sql]
using KNmProvaBD;
using System;
using System.Runtime.InteropServices;

namespace KNmProvaClient
{
    static class Program
    {
        static void Main(string[] args)
        {
            KNmProva server = new KNmProva();
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                int res = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
                Console.WriteLine("ProgramLogin: " + res + " " + (res == 0 ? Join(data) : error));
                if (res == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                    if (args.Length > 4)
                    {
                        res = server.EjecutarSQL(new object[] { args[4] }, out data, out error);
                        Console.WriteLine("EjecutarSQL: " + res + " " + (res == 0 ? Join(data) : error));
                    }
                }
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            server.Dispose();
        }

        /// <summary>
        /// ProgramLogin hands back 0 instead of an array when the connection failed.
        /// </summary>
        static string Join(object data)
        {
            return string.Join(", ", data as object[] ?? new[] { data });
        }
    }
}
