/*
 * Writes an ODBC connection setup for a SQLite3 database to RSDB.cfg, then takes the session's
 * connection to rebuild table Fruit with three rows, print them and their total price, and close
 * the connection and log. The exit code is 1 when no open connection is available and 0 otherwise.
 */
using System;
using System.IO;
using LorveRel.Security;

namespace LorveRel.Example
{
    /// <summary>
    /// A caller of the library: it ships its encrypted connection file (the ODBC provider on a
    /// SQLite3 database), takes the session's connection, fills a table and lists it through an
    /// snQuery. Run it with ./example.sh.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            DBConfig loConfig = new DBConfig("");
            loConfig.DBType = "ODBC";
            loConfig.ConnectionStr = "Driver=SQLite3;Database=" + Path.GetFullPath("example.db");
            FileFuns.SaveToFile(loConfig.ToString(), "RSDB.cfg");

            DBConn loConn = Session.SysSession.DBConn;
            if (loConn == null || !loConn.IsOpened)
            {
                Console.Error.WriteLine("No connection: " + (loConn == null ? "RSDB.cfg not read" : loConn.ErrorMsg));
                return 1;
            }
            // Dropping the table first lets the create below succeed when the example runs again
            // on the same example.db.
            loConn.ExecuteSql("drop table if exists Fruit");
            loConn.ExecuteSql("create table Fruit (Id integer primary key, Name varchar(20), Price decimal(8,2))");
            // Each string becomes the values list, for example insert into Fruit (Id, Name, Price)
            // values (1, 'Apple', 1.20).
            foreach (string lcValues in new[] { "1, 'Apple', 1.20", "2, 'Pear', 0.85", "3, 'Plum', 2.10" })
            {
                loConn.ExcuteSqlTran("insert into Fruit (Id, Name, Price) values (" + lcValues + ")");
            }

            snQuery loQuery = new snQuery();
            loQuery.Open(null, "Fruit", "select Id, Name, Price from Fruit order by Id", loConn);
            // The loop is entered only if the query returned rows, and each further pass depends
            // on Next(), so an empty Fruit prints nothing.
            for (bool llMore = loQuery.RecCount > 0; llMore; llMore = loQuery.Next())
            {
                Console.WriteLine("{0}  {1,-6} {2,6}", loQuery.GetInt("Id"), loQuery.GetString("Name"), loQuery.GetString("Price", 2));
            }
            SonicLog.LogInfo("Example listed " + loQuery.RecCount + " rows of Fruit.");
            Console.WriteLine("Total price: " + loQuery.SumAllByField("Price"));

            Session.SysSession.CloseDBConn();
            SonicLog.Dispose();
            return 0;
        }
    }
}
