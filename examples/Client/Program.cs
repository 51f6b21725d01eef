// Does what the COM client does: creates KBpReLiP, connects, logs in and calls a few jobs.
// Usage: mono Client.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KBpReLiPBD;

class Program
{
    static void Main(string[] args)
    {
        // Disposing the bridge at the end of the block also covers the early return after a
        // refused login.
        using (var bridge = new KBpReLiP())
        {
            bridge.Set_Appserver(args[0], args[1]);

            object loginOut;
            string text;
            int code = bridge.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out text);
            Console.WriteLine("ProgramLogin: " + code + " " + text);
            if (code != 0)
                return;

            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

            object dataOut;
            code = bridge.Generic(new object[] { "a", 1 }, out dataOut);
            Console.WriteLine("Generic: " + code + " [" + string.Join(", ", (object[])dataOut) + "]");

            code = bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out text);
            Console.WriteLine("EjecutarSQL: " + code + " [" + string.Join(", ", (object[])dataOut) + "] " + text);

            object ownerData = "", parameters = DBNull.Value;
            int errors, recs;
            // The packet written under customers here is what the following AS_GetRecords reads
            // back. Its bytes are then printed as UTF-8 text.
            bridge.AS_ApplyUpdates("customers", Encoding.UTF8.GetBytes("packet"), 0, out errors, ref ownerData);
            object packet = bridge.AS_GetRecords("customers", -1, out recs, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recs + " " + Encoding.UTF8.GetString((byte[])packet));
        }
    }
}
