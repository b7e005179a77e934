/*
 * Exercises snQuery, a cursor over a DataTable that is filled from a database connection or handed
 * in directly. The tests cover the events raised on open and on moves, typed field reads, editing,
 * adding, deleting and restoring rows, searching, sorting and filtering, aggregates, SQL built for
 * changed rows, text and XML export, and paging. Most tests build the in-memory Fruit table and
 * open it through Open, so every row starts Unchanged and each edit shows up as an Added, Modified
 * or Deleted row. The database tests get a connection to a file with an Item table from
 * TestEnv.OpenItems.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using LorveRel.Interfaces;
using Xunit;

namespace LorveRel.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// Accepting changes first makes every row Unchanged, the baseline that RestoreCurrentRow,
        /// RestoreAllRows, Changed and GetChanges measure against.
        /// </summary>
        private static snQuery Open(DataTable poTable)
        {
            poTable.AcceptChanges();
            snQuery loQuery = new snQuery();
            loQuery.OpenFromDataTable(poTable);
            return loQuery;
        }

        /// <summary>
        /// Builds four rows whose sums the aggregate test checks: Qty*Price is 2*1.5 + 3*2 + 1*10 +
        /// 0*0 = 19, Price sums to 13.5, and Id &lt; 3 keeps 3 + 6 = 9. The lower-case "bean" shows
        /// that searches and sorts ignore case.
        /// </summary>
        private static DataTable Fruit()
        {
            DataTable loTable = new DataTable("Fruit");
            loTable.Columns.Add("Id", typeof(int));
            // A five-character limit, which every name here fits and which the SetField test goes
            // over on purpose.
            loTable.Columns.Add("Name", typeof(string)).MaxLength = 5;
            loTable.Columns.Add("Qty", typeof(int));
            loTable.Columns.Add("Price", typeof(decimal));
            loTable.Rows.Add(1, "Apple", 2, 1.5m);
            loTable.Rows.Add(2, "bean", 3, 2m);
            loTable.Rows.Add(3, "Cress", 1, 10m);
            loTable.Rows.Add(4, "Apric", 0, 0m);
            return loTable;
        }

        [Fact]
        public void CursorOpensFromTheConnectionAndMovesWithEvents()
        {
            // The Item table in this file holds three rows; opening it raises opened, refresh and
            // moved in that order and leaves the cursor on record 0.
            DBConn loConn = TestEnv.OpenItems("cursor.db");
            snQuery loQuery = new snQuery();
            List<string> llEvents = new List<string>();
            loQuery.QueryOpened += poQuery => llEvents.Add("opened");
            loQuery.RefreshRequested += poQuery => llEvents.Add("refresh");
            loQuery.RecordMoved += poQuery => llEvents.Add("moved " + poQuery.RecNo);
            Assert.True(loQuery.Open(null, "Item", "select * from Item order by Id", loConn));
            Assert.Equal(new[] { "opened", "refresh", "moved 0" }, llEvents);
            Assert.Equal(3, loQuery.RecCount);

            loQuery.MoveLast();
            Assert.Equal(2, loQuery.RecNo);
            loQuery.MovePrev();
            Assert.Equal(1, loQuery.RecNo);
            // From record 1 the first MoveNext reaches record 2 and raises refresh and moved. The
            // second MoveNext, already on the last record, adds no events.
            llEvents.Clear();
            loQuery.MoveNext();
            loQuery.MoveNext();
            Assert.Equal(new[] { "refresh", "moved 2" }, llEvents);
            // Next reports false on the last record; after MoveFirst it returns true and stands on
            // record 1, "Pear".
            Assert.False(loQuery.Next());
            loQuery.MoveFirst();
            Assert.True(loQuery.Next());
            Assert.Equal("Pear", loQuery.GetString("Name"));
            // GoTo takes a DataRow rather than an index, while Go takes an index and returns the
            // row it lands on.
            loQuery.GoTo(loQuery.Rows[2]);
            Assert.Equal(2, loQuery.RecNo);
            Assert.Equal("Apple", loQuery.Go(0)["Name"]);
            loQuery.RecNo = 1;
            Assert.Equal(1, loQuery.RecNo);

            // A BeforeRecordMoved handler can veto MoveX and Go, not Next.
            bool llAllow = false;
            loQuery.BeforeRecordMoved += poQuery => llAllow;
            loQuery.MoveFirst();
            loQuery.Go(2);
            Assert.Equal(1, loQuery.RecNo);
            Assert.True(loQuery.Next());
            Assert.Equal(2, loQuery.RecNo);
            // Lets the later moves through again, now that the veto has been shown.
            llAllow = true;

            // The row is inserted behind the query's back; ReQuery runs the same statement again
            // and picks it up.
            Assert.True(loConn.ExecuteSql("insert into Item values (4, 'Fig', 1)"));
            Assert.True(loQuery.ReQuery());
            Assert.Equal(4, loQuery.RecCount);
            Assert.Same(loConn, loQuery.DBConn);
            loQuery.Close();
            Assert.False(loQuery.IsOpened);
            // A query that was never opened has nothing to run again.
            Assert.False(new snQuery().ReQuery());

            // A closed query can be reopened from a table; it keeps that very instance and starts
            // on record 0.
            DataTable loTable = Fruit();
            loQuery.OpenFromDataTable(loTable);
            Assert.Same(loTable, loQuery.CurrentTable);
            Assert.Equal(0, loQuery.RecNo);
        }

        [Fact]
        public void FieldsReadAsTypedValues()
        {
            // Row 0 holds a value in every column. Row 1 is all DBNull except Day, which holds
            // 1900-01-01, a date that reads as empty text.
            DataTable loTable = new DataTable();
            loTable.Columns.Add("Name", typeof(string));
            loTable.Columns.Add("Qty", typeof(int));
            loTable.Columns.Add("Price", typeof(decimal));
            loTable.Columns.Add("Day", typeof(DateTime));
            loTable.Columns.Add("Flag", typeof(string));
            loTable.Columns.Add("Blob", typeof(string));
            loTable.Columns.Add("Pic", typeof(byte[]));
            DateTime ldDay = new DateTime(2020, 1, 2, 3, 4, 5);
            Bitmap loImage = new Bitmap(2, 2);
            loTable.Rows.Add(" Apple ", 3, 1.5m, ldDay, "y", Convert.ToBase64String(new byte[] { 1, 2, 3 }), Utils.BytesFromImage(loImage));
            loTable.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, new DateTime(1900, 1, 1), DBNull.Value, DBNull.Value, DBNull.Value);
            snQuery loQuery = Open(loTable);

            // GetString trims the value, while the indexer returns the raw text. Both give "" for
            // a column that does not exist.
            Assert.Equal("Apple", loQuery.GetString("Name"));
            Assert.Equal(" Apple ", loQuery["Name"]);
            Assert.Equal("", loQuery["Missing"]);
            Assert.Equal("", loQuery.GetString("Missing"));
            // A DateTime column is formatted with the "G" pattern.
            Assert.Equal(ldDay.ToString("G"), loQuery.GetString("Day"));
            Assert.Equal(ldDay, loQuery.GetDateTime("Day"));
            Assert.Equal(3, loQuery.GetInt("Qty"));
            Assert.Equal(1.5m, loQuery.GetDecimal("Price"));
            // The decimal-places argument formats the decimal column ("1.50") and leaves a text
            // column as it is.
            Assert.Equal("1.50", loQuery.GetString("Price", 2));
            Assert.Equal("Apple", loQuery.GetString("Name", 2));
            // "y" counts as true.
            Assert.True(loQuery.GetBool("Flag"));
            // A text column holding Base64 decodes to its bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, loQuery.GetBytes("Blob"));
            Assert.Equal(2, Assert.IsAssignableFrom<Image>(loQuery.GetImage("Pic")).Width);
            // Each name is looked up as a column; "literal" is not one, so it is echoed in
            // brackets as it stands.
            Assert.Equal("[Apple],[3],[literal]", loQuery.GetFieldValues("Name,Qty,literal"));
            Assert.Equal("[Name],[Qty],[Price],[Day],[Flag],[Blob],[Pic]", loQuery.AllFields);
            Assert.StartsWith("[Name:-1],[Qty:-1]", loQuery.DisplayColumns);

            // Row 1: null fields read as "", 0, false or null depending on the reader. The 1900
            // date reads as "" from GetString but as the date itself from GetDateTime.
            loQuery.MoveNext();
            Assert.Equal("", loQuery.GetString("Name"));
            Assert.Equal("", loQuery.GetString("Day"));
            Assert.Equal(new DateTime(1900, 1, 1), loQuery.GetDateTime("Day"));
            Assert.Equal(0, loQuery.GetInt("Qty"));
            Assert.False(loQuery.GetBool("Flag"));
            Assert.Null(loQuery.GetBytes("Blob"));
            // A null picture comes back as an empty string, not as a null Image.
            Assert.Equal("", loQuery.GetImage("Pic"));
            // A cloned table has the columns but no rows, and GetBytes then returns null.
            Assert.Null(Open(loTable.Clone()).GetBytes("Blob"));
        }

        [Fact]
        public void RecordsAreEditedAddedDeletedAndRestored()
        {
            snQuery loQuery = Open(Fruit());
            List<string> llChanged = new List<string>();
            // The handler gets the field name in upper case, whatever case the caller used.
            loQuery.FieldValueChanged += (poQuery, lcField) => llChanged.Add(lcField);

            // The name is matched without regard to case. The 16-character value is over MaxLength
            // 5, so "Apple" stays, yet FieldValueChanged still fires.
            loQuery.SetField("name", "Apples and pears");
            Assert.Equal("Apple", loQuery.GetString("Name"));
            Assert.Equal(new[] { "NAME" }, llChanged);
            // A false third argument raises no event. The unparsable Qty leaves 2 in place but
            // still raises QTY, which gives the two-entry list below.
            loQuery.SetField("Name", "Ap", false);
            loQuery.SetField("Qty", "not a number");
            Assert.Equal("Ap", loQuery.GetString("Name"));
            Assert.Equal(2, loQuery.GetInt("Qty"));
            Assert.Equal(new[] { "NAME", "QTY" }, llChanged);
            Assert.True(loQuery.IsModifyRow);
            Assert.True(loQuery.Changed);
            // Bytes stored in a string column read back unchanged through GetBytes.
            loQuery.SetBytes("Name", new byte[] { 7 });
            Assert.Equal(new byte[] { 7 }, loQuery.GetBytes("Name"));
            // Restoring rejects the row's changes and brings back the "Apple" baseline set by
            // Open.
            Assert.True(loQuery.RestoreCurrentRow());
            Assert.Equal("Apple", loQuery.GetString("Name"));
            Assert.False(loQuery.Changed);

            // The new row is appended after the four existing ones, so the cursor moves to record
            // 4.
            DataRow loNew = loQuery.AddNewRow();
            Assert.True(loQuery.IsNewRow);
            Assert.Equal(4, loQuery.RecNo);
            // Restoring an added row removes it, so the count returns to 4.
            loQuery.RestoreCurrentRow();
            Assert.Equal(4, loQuery.RecCount);
            // AddNew refuses while CanEdit is false, whereas AddNewRow above did not check it.
            Assert.False(loQuery.AddNew());
            Assert.Equal(4, loQuery.RecCount);
            loQuery.CanEdit = true;
            Assert.True(loQuery.AddNew());
            Assert.Equal(5, loQuery.RecCount);
            Assert.True(loQuery.IsNewRow);

            // CopyRow, CopyRowFrom and NewRowFrom each append a row, taking the count from 5 to 8.
            // The cursor ends on the last copy, record 7.
            loQuery.MoveFirst();
            DataRow loCopy = loQuery.CopyRow();
            Assert.Equal("Apple", loCopy["Name"]);
            snQuery loOther = Open(Fruit());
            loOther.MoveLast();
            Assert.Equal("Apric", loQuery.CopyRowFrom(loOther)["Name"]);
            Assert.Equal("Cress", loQuery.NewRowFrom(loOther.Rows[2])["Name"]);
            Assert.Equal(8, loQuery.RecCount);
            Assert.Equal(7, loQuery.RecNo);

            // An added row leaves the table; an existing one stays, marked Deleted.
            loQuery.DeleteCurrentRow();
            // The Added copy at record 7 is gone from Rows, which leaves 7.
            Assert.Equal(7, loQuery.Rows.Count);
            loQuery.MoveFirst();
            // With Apple deleted, the returned row is the next one, bean. Apple stays at Rows[0]
            // in the Deleted state.
            Assert.Equal("bean", loQuery.DeleteCurrentRow()["Name"]);
            Assert.Equal(DataRowState.Deleted, loQuery.Rows[0].RowState);
            // RecCount ignores Deleted rows, so deleting all of them gives 0, and RecNo is -1 with
            // nothing left to stand on.
            loQuery.DeleteAllRecord();
            Assert.Equal(0, loQuery.RecCount);
            Assert.Equal(-1, loQuery.RecNo);
            // Rejecting every change drops the added rows and brings back the deleted ones, so
            // only the original four remain.
            loQuery.RestoreAllRows();
            Assert.Equal(4, loQuery.RecCount);
            Assert.Equal(0, loQuery.RecNo);
            Assert.False(loQuery.Changed);
        }

        [Fact]
        public void RecordsAreFoundSortedAndFiltered()
        {
            snQuery loQuery = Open(Fruit());
            // "cr" matches the start of "Cress" without regard to case. With no match ("zz") the
            // cursor stays put and the current row is returned.
            Assert.Equal("Cress", loQuery.GoToRecordByString("cr", "Name")["Name"]);
            Assert.Equal("Cress", loQuery.GoToRecordByString("zz", "Name")["Name"]);
            // Exact match without regard to case. The comma lists pair names and values in order,
            // and a miss returns false and leaves RecNo at 3.
            Assert.True(loQuery.GoToRecordByFieldsAndValues("Name", "BEAN"));
            Assert.Equal(1, loQuery.RecNo);
            Assert.True(loQuery.GoToRecordByFieldsAndValues("Name,Qty", "Apric,0"));
            Assert.Equal(3, loQuery.RecNo);
            Assert.False(loQuery.GoToRecordByFieldsAndValues("Name,Qty", "Apric,1"));
            Assert.Equal(3, loQuery.RecNo);

            // Locate needs the primary key that AddPk sets. It moves the cursor to the found row
            // and returns null for an unknown key.
            loQuery.AddPk("Id");
            Assert.Equal("bean", loQuery.Locate(new object[] { 2 })["Name"]);
            Assert.Equal(1, loQuery.RecNo);
            Assert.Null(loQuery.Locate(new object[] { 9 }));

            // The cursor follows its record, and the table itself is put in the new order.
            loQuery.SortBy("Name", false);
            // Descending order without case gives Cress, bean, Apric, Apple, so bean, the cursor's
            // row, is still record 1.
            Assert.Equal("Name desc", loQuery.SortString);
            Assert.Equal("Cress", loQuery.Rows[0]["Name"]);
            Assert.Equal(1, loQuery.RecNo);
            Assert.Equal("bean", loQuery.GetString("Name"));
            // The sort can also be given as a single "field direction" string.
            loQuery.SortBy("Id asc");
            Assert.Equal("Apple", loQuery.Rows[0]["Name"]);
            Assert.Equal("bean", loQuery.GetString("Name"));

            // Only Apple and Apric match. The malformed filter after it is not applied, and the
            // earlier filter stays.
            loQuery.FilterBy("Name like 'Ap%'");
            Assert.Equal(2, loQuery.RecCount);
            loQuery.FilterBy("Name like ((");
            Assert.Equal(2, loQuery.RecCount);
        }

        [Fact]
        public void AggregatesOverFieldsAndExpressions()
        {
            snQuery loQuery = Open(Fruit());
            // Arguments are the aggregate, an expression over the columns, and a row filter; an
            // empty filter takes every row.
            Assert.Equal(19m, loQuery.Compute("Sum", "Qty*Price", ""));
            Assert.Equal(9m, loQuery.Compute("Sum", "Qty*Price", "Id < 3"));
            // A bad expression or filter returns the exception as the result instead of throwing.
            // The next valid call still gives 19.
            Assert.IsAssignableFrom<Exception>(loQuery.Compute("Sum", "Nothing*2", ""));
            Assert.IsAssignableFrom<Exception>(loQuery.Compute("Sum", "Qty", "Id <"));
            Assert.Equal(19m, loQuery.Compute("Sum", "Qty*Price", ""));
            Assert.Equal(13.5m, loQuery.SumAllByField("Price"));
            loQuery.Go(2);
            // The text variant quotes each value, the "New" variant leaves them bare, and neither
            // moves the cursor off record 2.
            Assert.Equal("'Apple','bean','Cress','Apric'", loQuery.GetAllValueByField("Name"));
            Assert.Equal("1,2,3,4", loQuery.GetAllValueByFieldNew("Id"));
            Assert.Equal(2, loQuery.RecNo);
        }

        /// <summary>
        /// Statements that just name the row's Name, so a test can see which rows produced which
        /// statement.
        /// </summary>
        private class RowSql : ISqlInfo
        {
            private readonly DataRow _Row;

            public RowSql(DataRow poRow)
            {
                _Row = poRow;
            }

            public string InsertSql() { return "insert " + _Row["Name"]; }

            public string UpdateSql() { return "update " + _Row["Name"]; }

            public string DeleteSql() { return "delete " + _Row["Name"]; }
        }

        /// <summary>
        /// Overrides CreateTableInfo so that GetDataChangedSql builds its statements from RowSql.
        /// </summary>
        private class SqlQuery : snQuery
        {
            public override ISqlInfo CreateTableInfo(DataRow poRow)
            {
                return new RowSql(poRow);
            }
        }

        [Fact]
        public void ChangedRowsGiveTheirStatements()
        {
            // After these steps bean is Modified as "Beans", "Date" is Added and Apple is Deleted.
            // QueryCriteria is set so the clone below can be checked for it.
            SqlQuery loQuery = new SqlQuery();
            DataTable loTable = Fruit();
            loTable.AcceptChanges();
            loQuery.OpenFromDataTable(loTable);
            loQuery.QueryCriteria = "Qty > 0";
            loQuery.Go(1);
            loQuery.SetField("Name", "Beans");
            loQuery.AddNewRow();
            loQuery.SetField("Name", "Date");
            loQuery.MoveFirst();
            loQuery.DeleteCurrentRow();

            // Beans and Date together; the flags combine as a bit mask.
            Assert.Equal(2, loQuery.GetChanges(DataRowState.Added | DataRowState.Modified).Rows.Count);
            Assert.Equal("Apple", loQuery.GetChanges(DataRowState.Deleted).Rows[0]["Name"]);
            // Each statement ends with " \r\n ".
            Assert.Equal("insert Date \r\n ", loQuery.GetDataChangedSql(DataRowState.Added));
            Assert.Equal("update Beans \r\n ", loQuery.GetDataChangedSql(DataRowState.Modified));
            Assert.Equal("delete Apple \r\n ", loQuery.GetDataChangedSql(DataRowState.Deleted));
            // With the flag set, the Added request gives an insert for the modified row Beans and
            // none for Date.
            Assert.Equal("insert Beans \r\n ", loQuery.GetDataChangedSql(DataRowState.Added, true));
            // A plain snQuery, which lacks the RowSql override, throws Exception for the same
            // request.
            Assert.Throws<Exception>(() => Open(Fruit()).GetDataChangedSql(DataRowState.Added, true));

            // CloneFrom copies the columns and QueryCriteria but no rows.
            snQuery loClone = new snQuery();
            loClone.CloneFrom(loQuery);
            Assert.Equal(loQuery.AllFields, loClone.AllFields);
            Assert.Equal(0, loClone.RecCount);
            Assert.Equal("Qty > 0", loClone.QueryCriteria);
            // The source keeps its primary key.
            snQuery loKeyed = Open(Fruit());
            loKeyed.AddPk("Id");
            new snQuery().CloneFrom(loKeyed);
            Assert.Equal("Cress", loKeyed.Locate(new object[] { 3 })["Name"]);

            snQuery loCreated = new snQuery();
            // Columns are taken from the list in order, untyped ones included.
            loCreated.CreateFrom(new List<DataColumn> { new DataColumn("A"), new DataColumn("B", typeof(int)) });
            Assert.Equal("[A],[B]", loCreated.AllFields);
        }

        [Fact]
        public void RecordsExportToTextAndXml()
        {
            snQuery loQuery = Open(Fruit());
            // The filter limits both exports to Apple and bean.
            loQuery.FilterBy("Id < 3");
            loQuery.ToText(TestEnv.PathOf("all.txt"));
            // A header line of column names, then one comma-separated line per row. Every line but
            // the last ends with " \r\n", and decimals are written as stored (1.5, 2).
            Assert.Equal("Id,Name,Qty,Price \r\n1,Apple,2,1.5 \r\n2,bean,3,2", File.ReadAllText(TestEnv.PathOf("all.txt")));
            loQuery.ToText("Name", TestEnv.PathOf("names.txt"));
            Assert.Equal("Name \r\nApple \r\nbean", File.ReadAllText(TestEnv.PathOf("names.txt")));

            // Only the named fields are written, each row as a Record element under a Data root.
            loQuery.ToXML("Name,Qty", TestEnv.PathOf("data.xml"));
            XElement loData = XDocument.Load(TestEnv.PathOf("data.xml")).Root;
            Assert.Equal("Data", loData.Name.LocalName);
            Assert.Equal(new[] { "<Record><Name>Apple</Name><Qty>2</Qty></Record>", "<Record><Name>bean</Name><Qty>3</Qty></Record>" },
                Array.ConvertAll(new List<XElement>(loData.Elements()).ToArray(), loRecord => loRecord.ToString(SaveOptions.DisableFormatting)));
        }

        [Fact]
        public void PagesMoveAndReportTheirChanges()
        {
            QueryPagePara loPage = new QueryPagePara();
            int liChanges = 0;
            loPage.PageChanged += poPage => liChanges++;
            // Each of the three assignments raised PageChanged once, and PageShow is
            // "PageNo/PageCount".
            loPage.PageNo = 2;
            loPage.RowCount = 25;
            loPage.PageCount = 3;
            Assert.Equal(3, liChanges);
            Assert.Equal("2/3", loPage.PageShow);

            // The ODBC provider reads no pages (GetPageRecords is SQL Server's), so each reopen
            // fails and is logged, while the page numbers still move.
            snQuery loQuery = new snQuery();
            loQuery.DBConn = TestEnv.OpenItems("paging.db");
            loQuery.QueryPage.TableName = "Item";
            int liMoved = 0;
            loQuery.PageMoved += poQuery => liMoved++;
            // The load fails, yet the paging below still has a PageCount to move within.
            Assert.False(loQuery.OpenQueryInPage(loQuery.DBConn));
            loQuery.PageNext();
            Assert.Equal(2, loQuery.PageNo);
            loQuery.PageLast();
            Assert.Equal(loQuery.PageCount, loQuery.PageNo);
            // PageNext on the last page stays there, since the PagePrev after it lands on
            // PageCount - 1.
            loQuery.PageNext();
            loQuery.PagePrev();
            Assert.Equal(loQuery.PageCount - 1, loQuery.PageNo);
            loQuery.PageFirst();
            Assert.Equal(1, loQuery.PageNo);
            loQuery.PagePrev();
            // Six calls on the page raised PageMoved four times.
            Assert.Equal(4, liMoved);
            Assert.False(loQuery.ReOpenQueryInPage());
        }
    }
}
