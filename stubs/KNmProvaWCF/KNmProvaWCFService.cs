// Stand-in for the application server behind IKNmProvaWCF, not the real server: it answers each
// operation from its input and from one in-memory SQLite database shared by all sessions.
// A provider is a table; a data packet is a string, one line per row, values separated by tabs.
using KNmProvaBD.ServiceReference;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace KNmProvaWCF
{
    // Mono's WCF sends even a FaultException's message as an internal error unless
    // IncludeExceptionDetailInFaults is set.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmProvaWCFService : IKNmProvaWCF
    {
        static readonly SqliteConnection Db = Open();
        bool loggedIn;
        object company;

        static SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            return db;
        }

        /// <summary>
        /// Prints the call and refuses it while the session has not logged in.
        /// </summary>
        void Call(string operation, object input)
        {
            Console.WriteLine(operation + " " + input);
            if (!loggedIn)
            {
                throw new FaultException(operation + ": la sesión no ha iniciado con ProgramLogin");
            }
        }

        /// <summary>
        /// Runs sql with the values bound to its ? markers in order. Returns at most max rows (below
        /// 0: all), database nulls as null; a statement that reads nothing gives [rows changed].
        /// </summary>
        static List<object[]> Query(string sql, IEnumerable<object> values, int max)
        {
            List<object[]> rows = new List<object[]>();
            lock (Db)
            using (SqliteCommand cmd = new SqliteCommand(sql, Db))
            {
                foreach (object value in values)
                {
                    cmd.Parameters.Add(new SqliteParameter { Value = value });
                }
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        rows.Add(new object[] { reader.RecordsAffected });
                    }
                    while (rows.Count != max && reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                }
            }
            return rows;
        }

        static string Packet(IEnumerable<object[]> rows)
        {
            return string.Join("\n", rows.Select(row => string.Join("\t", row)));
        }

        static string Table(string providerName)
        {
            return "\"" + providerName + "\"";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN.ElementAtOrDefault(0));
            string password = Convert.ToString(pDataIN.ElementAtOrDefault(1));
            Console.WriteLine("ProgramLogin " + user);
            pDataOUT = new object[0];
            pStError = user == "" ? "Falta el usuario" : password == "" ? "Falta la contraseña" : null;
            if (pStError != null)
            {
                return 1;
            }
            pDataOUT = new object[] { user };
            loggedIn = true;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", string.Join(", ", pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN[0]);
            company = pDataIN[0];
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", string.Join(", ", pArrPrograma));
            pDataOUT = pArrPrograma.Select(code => (object)("Programas/" + code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN[0]);
            pDataOUT = new object[0];
            pStError = null;
            try
            {
                pDataOUT = Query((string)pDataIN[0], pDataIN.Skip(1), -1).SelectMany(row => row).ToArray();
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public int CalcularDias(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("CalcularDias", string.Join(", ", pDataIn));
            pDataOut = new object[0];
            pStError = null;
            if (pDataIn.Length == 2 && pDataIn[0] is DateTime from && pDataIn[1] is DateTime to)
            {
                pDataOut = new object[] { (int)(to - from).TotalDays };
                return 0;
            }
            pStError = "CalcularDias espera dos fechas";
            return 1;
        }

        public int CalcularRango(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("CalcularRango", string.Join(", ", pDataIn));
            pDataOut = new object[0];
            pStError = null;
            if (pDataIn.Length == 2 && pDataIn[0] is DateTime from && pDataIn[1] is int days)
            {
                pDataOut = new object[] { from, from.AddDays(days) };
                return 0;
            }
            pStError = "CalcularRango espera una fecha y un número de días";
            return 1;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", "");
            return Packet(Query("select name from sqlite_master where type = 'table'", new object[0], -1));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName + " " + CommandText);
            List<object[]> rows = Query(string.IsNullOrEmpty(CommandText) ? "select * from " + Table(ProviderName) : CommandText, Params, Count);
            RecsOut = rows.Count;
            return Packet(rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            ErrorCount = 0;
            string firstError = null;
            foreach (string line in ((string)Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = line.Split('\t');
                try
                {
                    Query("insert into " + Table(ProviderName) + " values (" + string.Join(", ", values.Select(v => "?")) + ")", values, -1);
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    firstError = firstError ?? ex.Message;
                }
            }
            return firstError;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", CommandText);
            Params = Query(CommandText, new object[0], -1)[0][0];
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return Packet(new[] { Query("pragma table_info(" + Table(ProviderName) + ")", new object[0], -1).Select(row => row[1]).ToArray() });
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return Packet(new[] { Data });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", Row);
            return Row;
        }
    }
}
