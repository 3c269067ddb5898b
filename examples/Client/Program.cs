// Plays the COM client (the Delphi MIDAS program) that loads KCoConenBD.
// Run: mono Client.exe <host> <port> <user> <company>
using System;
using KCoConenBD;
using Midas;

namespace Client
{
    static class Program
    {
        static void Main(string[] args)
        {
            // As CreateObject("KCoConenBD.KCoConen") would.
            KCoConen kco = new KCoConen();
            // Host and port go in as strings, and the server is set before ProgramLogin, in the
            // same order the tests use.
            kco.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // ProgramLogin answers 1 on failure with the reason in error, so the object is
            // released and the program stops without reading dataOut.
            if (kco.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                kco.Dispose();
                return;
            }
            Console.WriteLine("ProgramLogin: " + ((object[])dataOut)[0]);
            kco.AsignaEmpresa(new object[] { args[3] });
            Console.WriteLine("BuscarFechaServidor: " + kco.BuscarFechaServidor());
            kco.EjecutarSQL(new object[] { "SELECT NOMBRE FROM EMPLEADOS" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + string.Join(" | ", (object[])dataOut));

            // The same object is also used through the MIDAS IAppServer interface. The company
            // code in parameters fills :EMPRESA, and parameters and ownerData go by ref, so they
            // may come back changed.
            IAppServer appServer = kco;
            int recsOut;
            object parameters = new object[] { args[3] }, ownerData = null;
            object records = appServer.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS WHERE EMPRESA = :EMPRESA", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (RecsOut " + recsOut + ")");
            kco.Dispose();
        }
    }
}
