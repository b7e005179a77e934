/*
 * Exercises the data layer through xUnit. The tests cover the encrypted connection file and how it
 * is read back, the choice of connection class by DBType, loading a plugin connection from the
 * public class folder, the shared session, and ODBC statements, transactions and queries. They
 * also cover error reporting, Col2Row and the SQL text that SqlTableCreator builds. The tests
 * share RSDB.cfg, Session.SysSession and AppConfig.DefConfig. Each test therefore writes the
 * configuration it needs through TestEnv first, and the tests that change process-wide settings
 * put them back in finally blocks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using LorveRel.Data;
using LorveRel.Security;
using Xunit;

namespace LorveRel.Tests
{
    /// <summary>
    /// xUnit runs the tests of one class one after another. That matters here because they rewrite
    /// and delete the same connection file.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void ConnectionFileIsEncryptedAndReadBackWithCurrentIPs()
        {
            // Writes a SQL configuration whose connection string holds a {0} placeholder. The next
            // line checks that the database name cannot be found in the raw bytes, while
            // decrypting gives back the XML.
            TestEnv.WriteConfig("SQL", "", "Server={0};Database=Shop");
            Assert.DoesNotContain("Shop", Encoding.ASCII.GetString(File.ReadAllBytes(TestEnv.PathOf("RSDB.cfg"))));
            Assert.Contains("<DBType>SQL</DBType>", FileFuns.ReadEncryptedFile("RSDB.cfg"));

            DBConfig loConfig = AppEnv.DBConnectConfig;
            Assert.Equal("SQL", loConfig.DBType);
            Assert.Equal("2000", loConfig.DBVersion);
            Assert.Equal("Server=127.0.0.1;Database=Shop", loConfig.ConnectionStr);
            Assert.Equal(FileFuns.ReadEncryptedFile("RSDB.cfg"), loConfig.ToString());

            // SaveConnectionString rewrites the connection file found on the search path.
            FileFuns.SaveConnectionString(new DBConfig("<DBConifg><DBType>ODBC</DBType></DBConifg>").ToString());
            // ReadConnectionConfig reads the file again, so the type saved just before is seen at
            // once.
            Assert.Equal("ODBC", Security.AppEnv.ReadConnectionConfig().DBType);

            File.Delete(TestEnv.PathOf("RSDB.cfg"));
            // With the file gone, the config still reads, with an empty DBType instead of an
            // exception.
            Assert.Equal("", AppEnv.DBConnectConfig.DBType);

            // With no connection file anywhere, the first save creates one that is read back.
            FileFuns.SaveConnectionString(new DBConfig("<DBConifg><DBType>SQL</DBType></DBConifg>").ToString());
            Assert.Equal("SQL", Security.AppEnv.ReadConnectionConfig().DBType);
            // The delete uses the bare file name. The assertion before it shows that the save made
            // with no existing file wrote a file that reads back, and this removes it from the
            // working folder.
            File.Delete("RSDB.cfg");
        }

        [Fact]
        public void CreateDBConnPicksTheProviderByDBType()
        {
            // DBType is matched without regard to case ('odbc'), and ACCESS and OLEDB both give
            // the OleDb class.
            Assert.IsType<DBConnOdbc>(Create("odbc", ""));
            Assert.IsType<DBConnSql>(Create("SQL", ""));
            Assert.IsType<DBConnOledb>(Create("ACCESS", ""));
            Assert.IsType<DBConnOledb>(Create("OLEDB", ""));
            // With OTHER, the class comes from DBAssembly in the form assembly:type, here the ODBC
            // class itself.
            Assert.IsType<DBConnOdbc>(Create("OTHER", "LorveRel:LorveRel.Data.DBConnOdbc"));
            // A named type that is not a DBConn gives null, and so does OTHER with no assembly.
            Assert.Null(Create("OTHER", "LorveRel:LorveRel.ObjectCache"));
            Assert.Null(Create("OTHER", ""));
            File.Delete(TestEnv.PathOf("RSDB.cfg"));
            // With no connection file, CreateDBConn(null) gives null.
            Assert.Null(AppEnv.CreateDBConn(null));
        }

        /// <summary>
        /// Writes a config with the given type and assembly, then creates the connection. Any
        /// connection created must carry the connection string with {0} filled and DBVersion 2000.
        /// </summary>
        private static DBConn Create(string pcDBType, string pcDBAssembly)
        {
            TestEnv.WriteConfig(pcDBType, pcDBAssembly, "Server={0}");
            DBConn loConn = AppEnv.CreateDBConn(null);
            if (loConn != null)
            {
                Assert.Equal("Server=127.0.0.1", loConn.ConnectStr);
                Assert.Equal("2000", loConn.DBVersion);
            }
            return loConn;
        }

        [Fact]
        public void PluginConnectionIsCopiedFromThePublicClassFolderAndLoaded()
        {
            // Compiles a one-line subclass of DBConnOdbc into TestPlugin.Dll inside the public
            // folder. Only that folder holds the file when CreateDBConn is asked for it.
            string lcPublic = TestEnv.PathOf("public") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(lcPublic);
            CompilerParameters loParameters = new CompilerParameters(
                new[] { "System.dll", "System.Data.dll", typeof(DBConn).Assembly.Location }, lcPublic + "TestPlugin.Dll");
            CompilerResults loResults = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(loParameters,
                "namespace TestPlugin { public class PluginConn : LorveRel.Data.DBConnOdbc { } }");
            Assert.Empty(loResults.Errors);
            string lcLibraryFolder = Path.GetDirectoryName(typeof(DBConn).Assembly.Location);
            // Removes any copy left in the library folder, so the file found later must have been
            // copied during this run.
            File.Delete(Path.Combine(lcLibraryFolder, "TestPlugin.Dll"));
            AppConfig.DefConfig.Settings.SetChildValue("PUBLICCLASSFOLDER", lcPublic);
            // The library folder goes on the search path, so GetFullPathFileName can find the copy
            // placed there.
            FileFuns.AddSeachingFolder(lcLibraryFolder);
            try
            {
                // Before creation the DLL is nowhere on the search path; after it (341) it is
                // found, which shows it was copied out of the public folder.
                Assert.Equal("", FileFuns.GetFullPathFileName("TestPlugin.Dll"));
                // The SQLite3 ODBC connection string lets the loaded plugin class really open a
                // database.
                TestEnv.WriteConfig("PLUGIN", "TestPlugin:TestPlugin.PluginConn", "Driver=SQLite3;Database=" + TestEnv.PathOf("plugin.db"));
                DBConn loConn = AppEnv.CreateDBConn(null);
                Assert.Equal("TestPlugin.PluginConn", loConn.GetType().FullName);
                Assert.NotEqual("", FileFuns.GetFullPathFileName("TestPlugin.Dll"));
                Assert.True(loConn.Open(), loConn.ErrorMsg);
                loConn.Close();

                Assert.Same(loConn.GetType().Assembly, AssemblyHelper.GetLoadedAssembly("TestPlugin.PluginConn"));
                // The type and the assembly file name are matched without regard to case:
                // 'testplugin.PLUGINCONN' resolves to the same Type object.
                Assert.Same(loConn.GetType(), AssemblyHelper.GetType("testplugin.PLUGINCONN", "TestPlugin.Dll"));
                Assert.IsType<ObjectCache>(AssemblyHelper.CreateInstance("LorveRel.ObjectCache", "LorveRel.Dll"));
                // Without an assembly file, CreateInstance gives null here even for a type that
                // exists in LorveRel.Dll.
                Assert.Null(AssemblyHelper.CreateInstance("LorveRel.ObjectCache"));
                Assert.Null(AssemblyHelper.CreateInstance("Missing.Type", "Missing.Dll"));
                Assert.Null(AssemblyHelper.GetAssembly("Missing.Type", "Missing.Dll"));
            }
            finally
            {
                // Restores the public folder setting and the search path, so later tests neither
                // find the plugin nor copy from the public folder.
                AppConfig.DefConfig.Settings.SetChildValue("PUBLICCLASSFOLDER", "");
                FileFuns.RemoveSeachingFolder(FileFuns.GetFolder(lcLibraryFolder, false));
            }
        }

        [Fact]
        public void SessionOpensItsConnectionOnFirstUseAndLogsItsCommands()
        {
            // Points the config at session.db. CloseDBConn then makes sure the session holds no
            // connection before the first use below.
            TestEnv.UseOdbc("session.db");
            Session.SysSession.CloseDBConn();
            List<string> llLog = new List<string>();
            // Records each log entry as 'type:text', so the level and the text can be checked
            // together.
            evLogInfo loHandler = (lcInfo, loType) => llLog.Add(loType + ":" + lcInfo);
            SonicLog.LogInfoEvnet += loHandler;
            try
            {
                // The first read of DBConn opens the connection, and AppEnv.session is expected to
                // be the same session object.
                DBConn loConn = Session.SysSession.DBConn;
                Assert.True(loConn.IsOpened);
                Assert.Same(loConn, AppEnv.session.DBConn);
                Assert.True(loConn.ExecuteSql("create table S (Id integer)"));
                Assert.False(loConn.ExecuteSql("select from nowhere"));
                // A successful command is logged as Information with 'Command:ExecuteSql' and the
                // SQL. A failing one is logged as Error with 'Message:' followed by the SQL.
                Assert.Contains(llLog, lcLine => lcLine.StartsWith("Information:") && lcLine.Contains("Command:ExecuteSql") && lcLine.Contains("create table S"));
                Assert.Contains(llLog, lcLine => lcLine.StartsWith("Error:") && lcLine.Contains("Message:select from nowhere"));

                // After CloseDBConn the old connection is closed, and the next read of DBConn
                // builds and opens a new one.
                Session.SysSession.CloseDBConn();
                Assert.False(loConn.IsOpened);
                Assert.NotSame(loConn, Session.SysSession.DBConn);
                Assert.True(Session.SysSession.DBConn.IsOpened);
            }
            finally
            {
                SonicLog.LogInfoEvnet -= loHandler;
                // Leaves no open session connection behind for other tests.
                Session.SysSession.CloseDBConn();
            }
        }

        [Fact]
        public void SessionKeepsDataKeysAndMessages()
        {
            Session loSession = Session.SysSession;
            loSession.setData("k", 1);
            // setData on an existing key replaces its value, and an unknown key reads as null.
            loSession.setData("k", 2);
            Assert.Equal(2, loSession.getData("k"));
            Assert.Null(loSession.getData("none"));

            // A key shorter than eight characters reads back as some eight-character key, the same
            // on each read. An eight-character key is kept as given.
            loSession.EquitKey = "ABC";
            string lcKey = loSession.EquitKey;
            Assert.Equal(8, lcKey.Length);
            Assert.Equal(lcKey, loSession.EquitKey);
            loSession.EquitKey = "12345678";
            Assert.Equal("12345678", loSession.EquitKey);

            List<string> llMessages = new List<string>();
            evMainShowMsg loHandler = (lcMsg, liProcess, lcAction) => llMessages.Add(lcMsg + "|" + liProcess + "|" + lcAction);
            loSession.onMainShowMsg += loHandler;
            loSession.FireMainShowMsg("hi");
            // The one-argument form reports progress 0 and an empty action, which the expected
            // strings show as 'hi|0|'.
            loSession.FireMainShowMsg("step", 50, "saving");
            loSession.onMainShowMsg -= loHandler;
            Assert.Equal(new[] { "hi|0|", "step|50|saving" }, llMessages);

            SendDataSession loSend = loSession.SendDataSave;
            loSend.BatchNo = 4;
            loSend.serialNo = 9;
            loSend.ClientRequestType = "Q";
            loSend.SendDatas = "data";
            loSend.RetValue = 1;
            // Clear zeroes the counters, empties the request type and nulls the data, but RetValue
            // goes to 153, not to 0.
            loSend.Clear();
            Assert.Equal(0, loSend.BatchNo);
            Assert.Equal(0, loSend.serialNo);
            Assert.Equal("", loSend.ClientRequestType);
            Assert.Null(loSend.SendDatas);
            Assert.Equal(153, loSend.RetValue);
        }

        [Fact]
        public void OdbcConnectionRunsStatementsTransactionsAndQueries()
        {
            // Opens a connection on a database whose Item table starts with three rows.
            DBConn loConn = TestEnv.OpenItems("sql.db");
            List<string> llActions = new List<string>();
            loConn.OnDBConnAction += (lcCommand, lcMessage) => llActions.Add(lcCommand);

            // ExcuteSqlTran runs the insert inside a transaction of its own and commits it, so
            // Item has 4 rows.
            Assert.True(loConn.ExcuteSqlTran("insert into Item values (9, 'Kiwi', 1)"));
            Assert.True(loConn.BeginTrans());
            Assert.True(loConn.IsTrans);
            // A second BeginTrans while one is open is refused.
            Assert.False(loConn.BeginTrans());
            Assert.True(loConn.ExecuteSql("delete from Item"));
            loConn.RollbackTrans();
            // The rollback undid the delete, so all 4 rows are still there.
            Assert.Equal(4, loConn.OpenDataTable("select * from Item").Rows.Count);
            loConn.BeginTrans();
            loConn.ExecuteSql("delete from Item where Id = 9");
            loConn.CommitTrans();
            Assert.False(loConn.IsTrans);
            // Committing the delete of Id 9 leaves 3 rows and ends the transaction.
            Assert.Equal(3, loConn.OpenDataTable("select * from Item").Rows.Count);

            DataSet loSet = loConn.OpenDataSet("Items", "select Name from Item order by Id");
            Assert.Equal("Apple", loSet.Tables["Items"].Rows[0]["Name"]);
            // The form without a table name still gives a DataSet with exactly one table.
            Assert.Single(loConn.OpenDataSet("select Id from Item").Tables);

            // A null DataSet means the connection's own DataSetDB is used. Opening 'Items' again
            // replaces that table's columns and rows, so only Name is left and the rows follow the
            // new order.
            DataTable loTable = loConn.OpenDataTable(null, "Items", "select Id from Item");
            Assert.Same(loConn.DataSetDB, loTable.DataSet);
            loTable = loConn.OpenDataTable(null, "Items", "select Name from Item order by Name desc");
            Assert.Equal("Name", loTable.Columns[0].ColumnName);
            Assert.Single(loTable.Columns);
            Assert.Equal("Plum", loTable.Rows[0][0]);

            snQuery loQuery = loConn.OpenQuery("select * from Item order by Id");
            Assert.Equal(3, loQuery.RecCount);
            // Rows are in Id order, so the second row (index 1) is Pear.
            Assert.Equal("Pear", loQuery.GetString("Name", loQuery.Rows[1]));

            string lcXml = "", lcSchema = "";
            // GetData fills the ref arguments with the rows as XML and their XSD schema.
            Assert.True(loConn.GetData("select Name from Item order by Id", ref lcXml, ref lcSchema));
            Assert.Contains("<Name>Apple</Name>", lcXml);
            Assert.Contains("xs:schema", lcSchema);

            Assert.Contains("ExecuteSql", llActions);
            Assert.Contains("CommitTrans", llActions);
            // With IsFireAction off, commands still run but raise no OnDBConnAction.
            loConn.IsFireAction = false;
            llActions.Clear();
            loConn.ExecuteSql("select 1");
            Assert.Empty(llActions);

            loConn.Close();
            Assert.False(loConn.IsOpened);
            // Once closed, ExecuteSql returns false and OpenDataTable gives an empty table, not
            // null.
            Assert.False(loConn.ExecuteSql("select 1"));
            Assert.Empty(loConn.OpenDataTable("select 1").Columns);
        }

        [Fact]
        public void BadSqlIsReportedAndRolledBack()
        {
            DBConn loConn = TestEnv.OpenItems("bad.db");
            List<string> llErrors = new List<string>();
            loConn.OnDBConnectionError += (lcCommand, lcMessage, lcError) => llErrors.Add(lcCommand + "|" + lcMessage);

            // The failed insert sets ErrorMsg, raises OnDBConnectionError with the command name
            // and the SQL, and rolls back. Because nothing is left open, the next ExcuteSqlTran
            // succeeds.
            Assert.False(loConn.ExcuteSqlTran("insert into Nowhere values (1)"));
            Assert.Contains("Nowhere", loConn.ErrorMsg);
            Assert.Equal("ExecuteSql|insert into Nowhere values (1)", llErrors[0]);
            Assert.False(loConn.IsTrans);
            Assert.True(loConn.ExcuteSqlTran("insert into Item values (4, 'Fig', 1)"));

            // The one-argument OpenDataTable gives an empty table on error. The form with a
            // DataSet and a table name gives null instead.
            Assert.Empty(loConn.OpenDataTable("select * from Nowhere").Rows);
            Assert.Null(loConn.OpenDataTable(new DataSet(), "T", "select * from Nowhere"));
            string lcXml = "kept", lcSchema = "kept";
            // On failure GetData returns false and leaves both ref arguments as they were.
            Assert.False(loConn.GetData("select * from Nowhere", ref lcXml, ref lcSchema));
            Assert.Equal("kept", lcXml);
            Assert.Contains("OpenDataTable|select * from Nowhere", llErrors);

            DBConn loNoConfig = new DBConnOdbc();
            // A connection opened without any connection string fails, with an ErrorMsg that
            // starts with 'OpenConnection'.
            Assert.False(loNoConfig.Open());
            Assert.StartsWith("OpenConnection", loNoConfig.ErrorMsg);

            // A connection that failed to open starts no transaction and runs nothing.
            DBConn loClosed = new DBConnOdbc();
            // The folder 'none' does not exist, so the database cannot be opened.
            Assert.False(loClosed.Open("Driver=SQLite3;Database=" + TestEnv.PathOf("none/x.db")));
            Assert.False(loClosed.BeginTrans());
            Assert.NotEqual("", loClosed.ErrorMsg);
            Assert.False(loClosed.ExcuteSqlTran("select 1"));

            // A commit that fails (a deferred foreign key) is reported, and nothing is kept.
            Assert.True(loConn.ExecuteSql("PRAGMA foreign_keys = ON"));
            // The foreign key is deferred, so the insert of ItemId 99 only fails at commit.
            // ExcuteSqlTran must report that commit failure, close the transaction and keep no
            // row.
            Assert.True(loConn.ExecuteSql("create table Part (Id integer, ItemId integer references Item(Id) deferrable initially deferred)"));
            Assert.False(loConn.ExcuteSqlTran("insert into Part values (1, 99)"));
            Assert.NotEqual("", loConn.ErrorMsg);
            Assert.False(loConn.IsTrans);
            Assert.Empty(loConn.OpenDataTable("select * from Part").Rows);
        }

        [Fact]
        public void Col2RowTransposesByIndexOrName()
        {
            DataTable loSource = new DataTable();
            loSource.Columns.Add("Name");
            loSource.Columns.Add("Q1", typeof(int));
            loSource.Columns.Add("Q2", typeof(int));
            loSource.Rows.Add("A", 1, 2);
            loSource.Rows.Add("B", 3, 4);

            // Index 0 picks Name as the header column. Its values A and B become column names, and
            // each other source column becomes one row: its name followed by its values as
            // strings, so Q1 gives 'Q1','1','3'.
            DataTable loByIndex = DBConn.Col2Row(loSource, 0);
            Assert.Equal(new[] { "Name", "A", "B" }, Names(loByIndex));
            Assert.Equal(new object[] { "Q1", "1", "3" }, loByIndex.Rows[0].ItemArray);
            Assert.Equal(new object[] { "Q2", "2", "4" }, loByIndex.Rows[1].ItemArray);
            // The column name is matched without regard to case, and an unknown name gives a table
            // without columns.
            Assert.Equal(Names(loByIndex), Names(DBConn.Col2Row(loSource, "name")));
            Assert.Empty(DBConn.Col2Row(loSource, "none").Columns);
        }

        /// <summary>
        /// Keeps the statements that SqlTableCreator hands to the connection; SQLite runs one
        /// statement at a time, the delete-then-insert batches are T-SQL.
        /// </summary>
        private class RecordingConn : DBConnOdbc
        {
            internal readonly List<string> Statements = new List<string>();

            /// <summary>
            /// Records each statement and reports success without running it, so the T-SQL batches
            /// can be inspected without a SQL Server.
            /// </summary>
            public override bool ExcuteSqlTran(string pcCommand)
            {
                Statements.Add(pcCommand);
                return true;
            }
        }

        private static string[] Names(DataTable poTable)
        {
            List<string> llNames = new List<string>();
            foreach (DataColumn loColumn in poTable.Columns)
            {
                llNames.Add(loColumn.ColumnName);
            }
            return llNames.ToArray();
        }

        [Fact]
        public void SqlTableCreatorBuildsStatementsAndInsertsInBatches()
        {
            DataTable loGoods = new DataTable("Goods");
            loGoods.Columns.Add("Id", typeof(int));
            loGoods.Columns.Add("Name", typeof(string)).MaxLength = 20;
            loGoods.Columns.Add("Price", typeof(decimal));
            loGoods.Rows.Add(1, "O'Neil", 1.5m);
            loGoods.Rows.Add(2, "Pear", DBNull.Value);

            // From a DataTable, names are bracketed and lines are joined by \n. Here int maps to
            // INT, a string with MaxLength 20 to NVARCHAR(20), and decimal to DECIMAL(10,2).
            Assert.Equal("CREATE TABLE [Goods] (\n[Id] INT,\n[Name] NVARCHAR(20),\n[Price] DECIMAL(10,2)\n)",
                SqlTableCreator.GetCreateFromDataTableSQL("Goods", loGoods, ActType.CREATE));
            // DROP wraps the statement in an IF EXISTS check.
            Assert.StartsWith(" IF  EXISTS", SqlTableCreator.GetCreateFromDataTableSQL("Goods", loGoods, ActType.DROP));
            Assert.EndsWith("DROP TABLE [Goods] ", SqlTableCreator.GetCreateFromDataTableSQL("Goods", loGoods, ActType.DROP));

            DataTable loSchema = new DataTable();
            loSchema.Columns.Add("ColumnName");
            loSchema.Columns.Add("DataType", typeof(Type));
            loSchema.Columns.Add("ColumnSize", typeof(int));
            loSchema.Columns.Add("NumericPrecision", typeof(int));
            loSchema.Columns.Add("NumericScale", typeof(int));
            loSchema.Columns.Add("IsKey", typeof(bool));
            loSchema.Rows.Add("Id", typeof(int), 4, 10, 0, true);
            // A ColumnSize of 9000 is over the 4000 limit, so Note becomes NVARCHAR(MAX). Only Id
            // is flagged IsKey.
            loSchema.Rows.Add("Note", typeof(string), 9000, -1, -1, false);
            Assert.Equal(new[] { "Id" }, SqlTableCreator.GetPrimaryKeys(loSchema));
            // From a schema table, names are not bracketed, and the IsKey rows give the clustered
            // primary key.
            Assert.Equal("CREATE TABLE [T] (\nId INT,\nNote NVARCHAR(MAX)\nCONSTRAINT PK_T PRIMARY KEY CLUSTERED (Id)\n)",
                SqlTableCreator.GetCreateSQL("T", loSchema, null, ActType.CREATE));
            // Passing key indexes overrides IsKey: index 1 makes Note the key. ALTER writes an ADD
            // list without a closing parenthesis.
            Assert.Equal("ALTER TABLE [T] ADD \nId INT,\nNote NVARCHAR(MAX)\nCONSTRAINT PK_T PRIMARY KEY CLUSTERED (Note)\n",
                SqlTableCreator.GetCreateSQL("T", loSchema, new[] { 1 }, ActType.ALTER));
            Assert.Equal("ALTER TABLE [Goods] ADD \n[Id] INT,\n[Name] NVARCHAR(20),\n[Price] DECIMAL(10,2)\n",
                SqlTableCreator.GetCreateFromDataTableSQL("Goods", loGoods, ActType.ALTER));
            // 4000 is still NVARCHAR(4000), while 4001 is NVARCHAR(MAX). A decimal with precision
            // -1 is plain DECIMAL, and an unmapped type such as TimeSpan throws Exception.
            Assert.Equal("NVARCHAR(4000)", SqlTableCreator.SQLGetType(typeof(string), 4000, -1, -1));
            Assert.Equal("NVARCHAR(MAX)", SqlTableCreator.SQLGetType(typeof(string), 4001, -1, -1));
            Assert.Equal("DECIMAL", SqlTableCreator.SQLGetType(typeof(decimal), 0, -1, -1));
            Assert.Throws<Exception>(() => SqlTableCreator.SQLGetType(typeof(TimeSpan), 0, 0, 0));
            Assert.True(SqlTableCreator.isNum(typeof(short)));
            Assert.False(SqlTableCreator.isNum(typeof(string)));
            Assert.True(SqlTableCreator.isStr(typeof(string)));

            SqlTableCreator loCreator = new SqlTableCreator();
            // Without a DbConn, CreateFromDataTable returns false.
            Assert.False(loCreator.CreateFromDataTable(loGoods, ActType.CREATE));
            loCreator.DbConn = TestEnv.OpenItems("creator.db");
            Assert.True(loCreator.CreateFromDataTable(loGoods, ActType.CREATE));
            List<string> llProgress = new List<string>();
            // A batch size of 1 reports progress after each row as 'done/total', so two rows give
            // '1/2' and '2/2'.
            Assert.True(loCreator.InsertData(loGoods, false, "", 1, (lcMsg, liCount, lcAction) => llProgress.Add(lcMsg)));
            Assert.Equal(new[] { "1/2", "2/2" }, llProgress);
            DataTable loRead = loCreator.DbConn.OpenDataTable("select Name, Price from Goods order by Id");
            // The apostrophe in O'Neil survives the insert, and DBNull is stored as NULL.
            Assert.Equal("O'Neil", loRead.Rows[0]["Name"]);
            Assert.Equal(DBNull.Value, loRead.Rows[1]["Price"]);

            // Emptying the table first: once, before the first batch, so every batch's rows stay.
            RecordingConn loRecorder = new RecordingConn();
            Assert.True(new SqlTableCreator(loRecorder).InsertData(loGoods, true, "", 1));
            // The DELETE opens the first batch only. A delete in front of each batch would remove
            // the rows inserted before it.
            Assert.StartsWith(" DELETE FROM  Goods", loRecorder.Statements[0]);
            Assert.DoesNotContain("DELETE", loRecorder.Statements[1]);
            // Numbers are SQL literals whatever the culture's decimal separator.
            TestEnv.InCulture("de-DE", () =>
            {
                new SqlTableCreator(loRecorder).InsertData(loGoods, false, "", 0);
                Assert.Contains("VALUES( 1,'O''Neil',1.5 )", loRecorder.Statements[2]);
            });

            // A failed batch (Id 1 is taken) is reported even when a later batch succeeds.
            DataTable loItems = new DataTable("Item");
            loItems.Columns.Add("Id", typeof(int));
            loItems.Rows.Add(1);
            loItems.Rows.Add(7);
            // Id 1 already exists, so the first batch fails and InsertData returns false. Four
            // rows (3 + Id 7) show that the second batch was still committed.
            Assert.False(loCreator.InsertData(loItems, false, "", 1));
            Assert.Equal(4, loCreator.DbConn.OpenDataTable("select * from Item").Rows.Count);

            // From a schema table without keys, under the destination name.
            loSchema.Columns.Remove("IsKey");
            loSchema.Rows[1]["ColumnSize"] = 40;
            loCreator.DestinationTableName = "Notes";
            Assert.True(loCreator.Create(loSchema, 0, ActType.CREATE));
            Assert.Equal(new[] { "Id", "Note" }, Names(loCreator.DbConn.OpenDataTable("select * from Notes")));
        }
    }
}
