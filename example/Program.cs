// Example: the desktop client's part. Creates a KPePauto (with new: there is no COM here), points
// it at the app server, logs in and calls each job once, printing what comes back.
// dotnet run --project example -- localhost 8741 user password
using System;
using System.Linq;
using KPePautoBD;

namespace Ejemplo
{
    static class Program
    {
        /// <summary>
        /// Expects four arguments in order: app server host and port, which go to Set_Appserver,
        /// then user and password, which go to ProgramLogin.
        /// </summary>
        static int Main(string[] args)
        {
            KPePauto kpe = new KPePauto();
            kpe.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            // ProgramLogin returns 0 on success; any other value prints the error text it gave
            // back and ends the run with exit code 1.
            if (kpe.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Texto(salida));

            kpe.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            Console.WriteLine("BuscarFechaServidor: " + kpe.BuscarFechaServidor());

            // owner is passed by ref to each provider call, so whatever OwnerData the server hands
            // back is carried into the next call and printed after GetRecords and Execute.
            object owner = null;
            int errores;
            // Two rows are applied so that GetRecords below has something to return; only the
            // second call's result and error count are printed.
            kpe.AS_ApplyUpdates("clientes", new object[] { 1, "Ana" }, 0, out errores, ref owner);
            object resultado = kpe.AS_ApplyUpdates("clientes", new object[] { 2, "Luis" }, 0, out errores, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + Texto(resultado) + ", errores " + errores);

            object parametros = DBNull.Value;
            int recs;
            // A Count of -1 asks for every record of the provider, and recs receives how many came
            // back.
            object datos = kpe.AS_GetRecords("clientes", -1, out recs, 0, "SELECT * FROM clientes", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + recs + " registros " + Texto(datos) + ", OwnerData " + Texto(owner));
            Console.WriteLine("AS_GetProviderNames: " + Texto(kpe.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Texto(kpe.AS_GetParams("clientes", ref owner)));
            Console.WriteLine("AS_DataRequest: " + Texto(kpe.AS_DataRequest("clientes", new object[] { "pedido", 10 })));
            Console.WriteLine("AS_RowRequest: " + Texto(kpe.AS_RowRequest("clientes", new object[] { 1, "Ana" }, 0, ref owner)));
            // parametros went by ref into GetRecords and may have been changed there, so it is
            // reset to an empty string before AS_Execute.
            parametros = "";
            kpe.AS_Execute("clientes", "UPDATE clientes SET activo = 1", ref parametros, ref owner);
            Console.WriteLine("AS_Execute: OwnerData " + Texto(owner));

            int res = kpe.Generic(new object[] { "GEN", 1, 2 }, out salida);
            Console.WriteLine("Generic: " + res + " " + Texto(salida));
            kpe.BuscarPathProgramaArreglo(new object[] { "NOMINA", "CONTAB" }, "modo=1", "A", args[2], out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + kpe.GenerarRMT(new object[] { "RMT", 2026 }));
            res = kpe.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM clientes" }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + res + " " + Texto(salida) + " " + error);
            kpe.ActualizarSalidas("NOM001");
            Console.WriteLine("ActualizarSalidas: NOM001");

            kpe.Dispose();
            Console.WriteLine("Dispose");
            return 0;
        }

        /// <summary>
        /// Turns a result into one line of text and recurses into object arrays, so { 1, "Ana" }
        /// prints as "{ 1, Ana }"; null and DBNull print as their names.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
                return "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
            return valor == null ? "null" : valor is DBNull ? "DBNull" : valor.ToString();
        }
    }
}
