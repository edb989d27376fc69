using System;
using System.Linq;
using ReportClient;

namespace Example
{
    /// <summary>
    /// Does what a COM client of KNmRprptBD.KNmRprpt does: connects, logs in, asks the server's
    /// time and provider names, and reads the records of the first provider.
    /// Usage: Example.exe server service user password
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            var _server = new ReportAppServer();
            _server.Set_Appserver(args[0], args[1]);
            int _login = _server.ProgramLogin(new object[] { args[2], args[3] }, out object _dataOut, out string _error);
            Console.WriteLine("ProgramLogin: " + _login + " " + Show(_dataOut));
            if (_login == 1)
            {
                Console.WriteLine(_error);
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + _server.BuscarFechaServidor());
            var _names = (string)_server.AS_GetProviderNames();
            Console.WriteLine("AS_GetProviderNames: " + _names);
            object _params = DBNull.Value;
            object _ownerData = null;
            var _records = _server.AS_GetRecords(_names.Split(',')[0], -1, out int _recsOut, 0, "", ref _params, ref _ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(_records) + ", RecsOut " + _recsOut);
            _server.Dispose();
            return 0;
        }

        static string Show(object value)
        {
            return value is object[] _items ? "[" + string.Join(", ", _items.Select(Show)) + "]" : Convert.ToString(value);
        }
    }
}
