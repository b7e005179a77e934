using System;
using System.Globalization;
using System.IO;
using LorveRel.Security;
using Xunit;

namespace LorveRel.Tests
{
    /// <summary>
    /// A folder of the tests' own, searched by FileFuns, and the connection file a caller ships.
    /// </summary>
    internal static class TestEnv
    {
        internal static readonly string Folder = Path.Combine(Security.AppEnv.LocalPath, "work");

        static TestEnv()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            Directory.CreateDirectory(Folder);
            FileFuns.AddSeachingFolder(Folder);
        }

        /// <summary>
        /// Runs poAction under the named culture, then gives the thread its own culture back.
        /// </summary>
        internal static void InCulture(string pcCulture, Action poAction)
        {
            CultureInfo loCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(pcCulture);
            try
            {
                poAction();
            }
            finally
            {
                CultureInfo.CurrentCulture = loCulture;
            }
        }

        internal static string PathOf(string pcName)
        {
            return Path.Combine(Folder, pcName);
        }

        /// <summary>
        /// Writes the encrypted RSDB.cfg of a caller: DBType, DBAssembly and the connection string.
        /// </summary>
        internal static void WriteConfig(string pcDBType, string pcDBAssembly, string pcConnectionStr)
        {
            DBConfig loConfig = new DBConfig("");
            loConfig.DBType = pcDBType;
            loConfig.DBAssembly = pcDBAssembly;
            loConfig.DBVersion = "2000";
            loConfig.ConnectionStr = pcConnectionStr;
            FileFuns.SaveToFile(loConfig.ToString(), PathOf("RSDB.cfg"));
        }

        /// <summary>
        /// RSDB.cfg for the ODBC provider on a new SQLite3 database of the test's own.
        /// </summary>
        internal static void UseOdbc(string pcDatabase)
        {
            File.Delete(PathOf(pcDatabase));
            WriteConfig("ODBC", "", "Driver=SQLite3;Database=" + PathOf(pcDatabase));
        }

        /// <summary>
        /// A connection from AppEnv.CreateDBConn, opened on a new database holding table Item.
        /// </summary>
        internal static DBConn OpenItems(string pcDatabase)
        {
            UseOdbc(pcDatabase);
            DBConn loConn = AppEnv.CreateDBConn(null);
            Assert.True(loConn.Open(), loConn.ErrorMsg);
            Assert.True(loConn.ExecuteSql("create table Item (Id integer primary key, Name varchar(10), Qty integer)"));
            Assert.True(loConn.ExecuteSql("insert into Item values (1, 'Apple', 3)"));
            Assert.True(loConn.ExecuteSql("insert into Item values (2, 'Pear', 5)"));
            Assert.True(loConn.ExecuteSql("insert into Item values (3, 'Plum', 2)"));
            return loConn;
        }
    }
}
