// Stand-in for the application server behind IKCoConenWCF (sign-in, company, SQL, MIDAS
// providers), which can't be had here: each operation answers from what it was sent.
// Run: mono KCoConenWCF.exe <port>; it listens on net.tcp://127.0.0.1:<port>/IKCoConenWCF.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KCoConenBD.ServiceReference;

namespace KCoConenWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKCoConenWCF
    {
        object user, company;
        List<string> providers = new List<string>();

        static void Log(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + " " + string.Join(" ", Array.ConvertAll(inputs, Convert.ToString)));
        }

        string Used(string provider)
        {
            if (!providers.Contains(provider)) providers.Add(provider);
            return provider;
        }

        static string Joined(object[] values)
        {
            return string.Concat(Array.ConvertAll(values, value => "[" + value + "]"));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", Used(ProviderName), Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", Used(ProviderName), Count, Options, CommandText, Joined(Params));
            RecsOut = Params.Length;
            return ProviderName + " " + CommandText.Trim() + " " + Joined(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", Used(ProviderName), Joined(Data));
            return Joined(Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", Used(ProviderName));
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", Used(ProviderName), Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", Used(ProviderName), CommandText, Params);
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("AS_Execute: CommandText vacio");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object login = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0];
            Log("ProgramLogin", login);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(login)))
            {
                pStError = "El usuario es obligatorio";
                return 1;
            }
            user = login;
            pStError = "";
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", Joined(pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("ActualizarSalidas: programa vacio");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", Joined(pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            List<object> data = new List<object>(pArrPrograma);
            data.AddRange(new object[] { pStParams, pStTipUsua, pStCodUsua });
            pDataOUT = data.ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", Joined(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN[0]);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN[0]);
            pStError = "";
            pDataOUT = new object[] { user, company, pDataIN[0] };
            return 0;
        }
    }

    public static class Program
    {
        /// <summary>Opens the stand-in server on net.tcp://127.0.0.1:port/IKCoConenWCF.</summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKCoConenWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IKCoConenWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening on net.tcp://127.0.0.1:" + args[0] + "/IKCoConenWCF; Enter ends it");
            // With no console input (started in the background) it runs until it is ended.
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
