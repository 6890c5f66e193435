// Does a COM program's part: logs in through the adapter, then calls Generic and BuscarFechaServidor.
// mono example/bin/Debug/net48/Example.exe HOST PORT USER [VALUE...]
using System;

using AppServerClient;

namespace Example
{
    static class Example
    {
        static void Main(string[] args)
        {
            AppServerComAdapter adapter = new AppServerComAdapter();
            // args[0] is the host and args[1] the port, both passed as strings.
            adapter.Set_Appserver(args[0], args[1]);
            object loginOut;
            string error;
            // The user from args[2] goes as a one-element array. With fewer than three arguments
            // this line throws IndexOutOfRangeException.
            int code = adapter.ProgramLogin(new object[] { args[2] }, out loginOut, out error);
            Console.WriteLine("ProgramLogin: {0} {1}", code, error);
            if (code == 0)
            {
                object[] values = new object[args.Length - 3];
                // Arguments from index 3 on become the values. For example, HOST PORT ana x y
                // sends { x, y }, and three arguments send an empty array.
                Array.Copy(args, 3, values, 0, values.Length);
                object dataOut;
                int count = adapter.Generic(values, out dataOut);
                Console.WriteLine("Generic: {0} [{1}]", count, String.Join(", ", (object[])dataOut));
                Console.WriteLine("BuscarFechaServidor: {0}", adapter.BuscarFechaServidor());
            }
            adapter.Dispose();
        }
    }
}
