// Does a COM caller's part: Example.exe SERVER PORT USER logs in to the application server
// through KNmAjcau and prints what comes back.
namespace Example
{
    using KNmAjcauBD;
    using System;

    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmAjcau bridge = new KNmAjcau();
            bridge.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            int code = bridge.ProgramLogin(new object[] { args[2] }, out data, out error);
            object[] array = data as object[];
            Console.WriteLine("ProgramLogin: " + code + " error: '" + error + "' data: " + (array == null ? Convert.ToString(data) : string.Join(", ", array)));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
            bridge.Dispose();
        }
    }
}
