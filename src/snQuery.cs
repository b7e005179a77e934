/*
 * Wraps one ADO.NET DataTable as a navigable record set with a cursor, so form code can open data
 * through a DBConn, move between records, read and write fields as strings, and turn pending
 * changes into SQL text. The cursor is _CurrentIndex, a position in the table's DefaultView, so
 * every read and move follows the current filter and sort rather than the raw Rows order. Moves
 * ask FireBeforeRecordMoved, which a handler can veto, and then raise FireRecordMovedEvent; bulk
 * walks switch IsToFireRecordMovedEvent off around their loops and restore it afterwards. Paged
 * loading keeps its parameters in a QueryPagePara and replaces the table on each page, while
 * insert, update and delete text comes from ISqlInfo objects that an override of CreateTableInfo
 * has to supply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using LorveRel.Interfaces;

namespace LorveRel //snForms
{
    #region snQuery class



    /// <summary>
    /// An instance holds at most one open table at a time; Open, OpenFromDataTable, CreateFrom and
    /// CloneFrom each replace _myDataTable.
    /// </summary>
    public class snQuery : LorveRel.Interfaces.IFormTable, LorveRel.Interfaces.ITableInfo
    {
        #region variable declaration

        /// <summary>
        /// Cursor position in _myDataTable.DefaultView, with -1 meaning no current record; it can
        /// also hold a value past the end, which CurrentRow and RecNo both treat as no record.
        /// </summary>
        protected int _CurrentIndex;
        /// <summary>
        /// Column and value lists stored by SetCustomDefault and reset by ClearEnvironment.
        /// </summary>
        private string _CustomDefaultColumns;
        private string _CustomDefaultValues;
        /// <summary>
        /// When false, FireFieldValueChanged stays silent; SetField switches it temporarily to
        /// honour its own flag.
        /// </summary>
        private bool _lColumnChanged;
        /// <summary>
        /// When false, FireBeforeRecordMoved succeeds without calling handlers and
        /// FireRecordMovedEvent raises nothing, which lets bulk walks move quietly.
        /// </summary>
        private bool _lFireRecordMoved;
        protected DataTable _myDataTable;

        protected string _QueryCriteria;
        private int _RecordsPerPage;
        private string _SortString;
        /// <summary>
        /// Last SQL passed to Open; ReQuery reruns it and does nothing while it is empty.
        /// </summary>
        protected string _sql;
        /// <summary>
        /// Name given to a table built by CreateFrom; the constructor adds a random suffix and Open
        /// replaces it with the backend table name.
        /// </summary>
        protected string _tableName;
        protected string _backendTableName;
        protected DBConn _DBConn;

        //2012-11-19 add
        private DataSet _DataSet;

        private bool _CanEdit;

        private int _PageNo;
        protected IDDTable _DDTable;
        /// <summary>
        /// Holds the paging parameters plus the row and page counts of the last paged load; PageNo,
        /// PageCount and RecordsPerPage read and write it directly.
        /// </summary>
        private QueryPagePara _QueryPage = new QueryPagePara();

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with no table, no SQL and the cursor at -1 through ClearEnvironment, with both
        /// kinds of event switched on.
        /// </summary>
        public snQuery()
        {
            _backendTableName = "";
            _QueryCriteria = "";
            _RecordsPerPage = 1;
            _SortString = "";
            _lFireRecordMoved = true;
            _lColumnChanged = true;
            _tableName = "TAble" + RandomUtil.GetRandom();
            ClearEnvironment();
        }

        #endregion

        #region Event declaration

        /// <summary>
        /// Handlers of these bool events refuse an operation by returning false; the Fire methods
        /// return true when nobody is subscribed, and with several subscribers only the last
        /// handler's result comes back, as with any multicast delegate.
        /// </summary>
        public event evDataOperationRequested AfterAddingNewRecord;

        public event evDataOperationRequested AfterSavingOfData;

        public event evDataOperationRequested BeforeAddingNewRecord;

        public event evDataOperationRequested BeforeRecordMoved;

        public event evDataOperationRequested BeforeSavingOfData;

        public event evFieldValueChanged FieldValueChanged;

        public event evRefreshRequested QueryOpened;

        public event evRefreshRequested RefreshRequested;

        public event evRefreshRequested ReOpenQuery;

        public event evRecordMoved RecordMoved;
        public event evPageMoved PageMoved;

        #endregion

        #region property

        /// <summary>
        /// Joins the names of all columns through UtilStr.AppendToStr; it needs an open table,
        /// since Columns reads _myDataTable directly.
        /// </summary>
        public string AllFields
        {
            get
            {
                string lcField = "";
                foreach (DataColumn loColumn in Columns)
                {
                    lcField = UtilStr.AppendToStr(lcField, loColumn.ColumnName);
                }
                return lcField;
            }
        }

        public string DisplayColumns
        {
            get
            {
                string lcColumns = "";
                foreach (DataColumn loColumn in Columns)
                {
                    // Pairs each name with its MaxLength, for example "Code:10"; DataColumn
                    // reports -1 when no length limit is set.
                    string lcTemp = loColumn.ColumnName + ":" + loColumn.MaxLength;
                    lcColumns = UtilStr.AppendToStr(lcColumns, lcTemp);
                }
                return lcColumns;
            }
        }

        public string BackendTableName
        {
            get { return _backendTableName; }
        }

        /// <summary>
        /// DataTable.GetChanges returns null when no row is added, modified or deleted, so this is
        /// false both for an unchanged table and when nothing is open.
        /// </summary>
        public bool Changed
        {
            get
            {
                bool llResult = false;

                if (_myDataTable != null)
                {
                    llResult = _myDataTable.GetChanges() != null;
                }
                return llResult;
            }
        }

        public QueryPagePara QueryPage
        {
            get { return _QueryPage; }
        }

        public DataColumnCollection Columns
        {
            get { return _myDataTable.Columns; }
        }

        /// <summary>
        /// Resolves the cursor through DefaultView, so index 0 is the first row the current filter
        /// and sort show, not Rows[0]; an out-of-range index yields null instead of throwing.
        /// </summary>
        public DataRow CurrentRow
        {
            get
            {
                DataRow loRow = null;

                if (_CurrentIndex != -1 && _myDataTable != null && _CurrentIndex < _myDataTable.DefaultView.Count)
                {
                    loRow = _myDataTable.DefaultView[_CurrentIndex].Row;
                }
               return loRow;
            }
        }

        public DataTable CurrentTable
        {
            get { return _myDataTable; }
        }

        public bool IsNewRow
        {
            get
            {
                bool llResult = false;
                if (CurrentRow != null)
                {
                    llResult = CurrentRow.RowState == DataRowState.Added;
                }
                return llResult;
            }
        }

        public bool IsModifyRow
        {
            get
            {
                bool llResult = false;
                if (CurrentRow != null)
                {
                    llResult = CurrentRow.RowState == DataRowState.Modified;
                }
                return llResult;
            }
        }

        public bool IsOpened
        {
            get { return _myDataTable != null; }
        }

        public bool IsToFireColumnChanged
        {
            get { return _lColumnChanged; }
            set { _lColumnChanged = value; }
        }

        public bool IsToFireRecordMovedEvent
        {
            get { return _lFireRecordMoved; }
            set { _lFireRecordMoved = value; }
        }

        /// <summary>
        /// Returns "" rather than null when the column is missing or there is no current row;
        /// otherwise the raw cell, which may be DBNull.
        /// </summary>
        public object this[string pcColumnName]
        {
            get
            {
                object value = "";
                if(_myDataTable.Columns.Contains(pcColumnName)&&CurrentRow!=null)
                {
                    value = CurrentRow[pcColumnName];
                }
                return value;
            }
        }

        public bool CanEdit
        {
            get { return _CanEdit; }
            set { _CanEdit = value; }
        }

        /// <summary>
        /// Walks every visible record with move events off and wraps each value in single quotes,
        /// so rows A, B and C give 'A','B','C'. The cursor is put back through RecNo while events
        /// are still off, so callers see no move at all.
        /// </summary>
        public string GetAllValueByField(string pcField)
        {
            string lcAll = "";
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
             IsToFireRecordMovedEvent = false;
             // RecNo is -1 when there was no current record, and restoring -1 leaves the query
             // without one again.
             int liCurrentRow = RecNo;

            MoveFirst();
            for (int i = 0; i < RecCount; i++)
            {
                lcAll = lcAll + (lcAll == "" ? "" : ",") + "'" + GetString(pcField) + "'";
                MoveNext();
            }
            RecNo = liCurrentRow;
            IsToFireRecordMovedEvent = llFireRecordMoved;
            return lcAll;
        }

        public string QueryCriteria
        {
            get { return _QueryCriteria; }
            set { _QueryCriteria = value; }        
        }

        /// <summary>
        /// -1 signals that no table is open, distinct from 0 for an open table that is empty or
        /// fully filtered.
        /// </summary>
        public int RecCount
        {
            get
            {
                if (_myDataTable != null)
                {
                    return _myDataTable.DefaultView.Count;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Reading maps any out-of-range cursor to -1; writing goes through Go, so a handler can
        /// veto it and events fire as for any other move, and Go does no range check, so a value
        /// past the end leaves CurrentRow null.
        /// </summary>
        public int RecNo
        {
            get
            {
                if ((_CurrentIndex < 0) || (_CurrentIndex >= RecCount))
                {
                    return -1;
                }
                else
                {
                    return _CurrentIndex;
                }
            }
            set { Go(value); }
        }

        public DataRowCollection Rows
        {
            get { return _myDataTable.Rows; }
        }

        public string SortString
        {
            get { return _SortString; }
        }
        //2012-11-24 source is DataSet
        public DataSet MyDataSet
        {
            // While a table is open, the DataSet it belongs to replaces any value set earlier and
            // is cached; ReQuery passes this to Open.
            get {
                if (_myDataTable != null)
                    _DataSet = _myDataTable.DataSet;

                return _DataSet; }
            set { _DataSet = value; }
        }
        

        public DBConn DBConn
        {
            get { return _DBConn; }
            set { _DBConn = value; }        
        }

        #endregion

        #region Method(virtual method,operation of CurrentTable,operation of other tables)

        /// <summary>
        /// Adds a primary key constraint named "PrimaryKey" from the listed columns once per table;
        /// later calls are ignored. Locate depends on such a key, because DataRowCollection.Find
        /// needs one.
        /// </summary>
        public void AddPk(string pcFields)
        {
            if (_myDataTable!=null && !_myDataTable.Constraints.Contains("PrimaryKey"))
            {
                Array loArray = UtilStr.StrToArray(pcFields);
                Array prAry = Array.CreateInstance(typeof(DataColumn), loArray.Length);
                int i = 0;
                foreach (string str in loArray)
                {
                    prAry.SetValue(_myDataTable.Columns[str], i++);
                }
                _myDataTable.Constraints.Add("PrimaryKey",(DataColumn[]) (prAry),true);

            }
        }
        
        /// <summary>
        /// Resets SQL, cursor and custom defaults; the constructor calls it to start empty and
        /// Close calls it before letting go of the table.
        /// </summary>
        protected virtual void ClearEnvironment()
        {
            _sql = "";
            _CurrentIndex = -1;
            _CustomDefaultColumns = "";
            _CustomDefaultValues = "";
        }

        /// <summary>
        /// Copies only the schema of the other query's table, drops its constraints so duplicate
        /// key values are accepted, and gives it a fresh name that cannot clash with the source
        /// inside one DataSet. The copy starts with no rows and the cursor is not touched.
        /// </summary>
        public virtual void CloneFrom(snQuery poSource)
        {
            _myDataTable = poSource.CurrentTable.Clone();
            _myDataTable.Constraints.Clear();
            _myDataTable.TableName = RandomUtil.GetNextDataTableName();
            QueryCriteria = poSource.QueryCriteria;
        }

        /// <summary>
        /// A table held in a DataSet is removed from it, emptied and disposed, so other holders of
        /// that DataSet no longer see it.
        /// </summary>
        public void Close()
        {
            ClearEnvironment();
            if (CurrentTable != null)
            {
                if (CurrentTable.DataSet != null)
                {
                    _myDataTable.DataSet.Tables.Remove(_myDataTable);
                    _myDataTable.Clear();
                    _myDataTable.Constraints.Clear();
                    _myDataTable.Columns.Clear();
                    _myDataTable.Dispose();
                }
                // A table that is not in a DataSet is the caller's: it is only let go.
                _myDataTable = null;
            }           
        }

        /// <summary>
        /// Has the shape of a DataTable.ColumnChanged handler and turns a cell change into
        /// FieldValueChanged when subscribed to a table.
        /// </summary>
        protected void ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            FireFieldValueChanged(e.Column.ColumnName);
        }

        /// <summary>
        /// Evaluates pcExpr per row through a temporary decimal expression column and aggregates it
        /// with DataTable.Compute, so ("Sum", "Qty*Price", "") totals the line amounts. A failure
        /// is returned as the Exception object itself, so callers must test the result type before
        /// using it as a number.
        /// </summary>
        public object Compute(string pcAggrFunction,string pcExpr, string pcCriteria)
        {
            object value = null;
            try
            {
                Columns.Add("ABCDEFGHIJKLMNOPQRSTUVWXYZ", typeof(decimal), pcExpr);
                value = CurrentTable.Compute(pcAggrFunction+"(ABCDEFGHIJKLMNOPQRSTUVWXYZ)", pcCriteria);
                
            }
            catch (Exception e)
            {
                value = e;
            }
            finally
            {
                // The temporary column goes even when Compute throws.
                if (Columns.Contains("ABCDEFGHIJKLMNOPQRSTUVWXYZ")) Columns.Remove("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            }
            return value;
        }

        /// <summary>
        /// Copies the current record's values into a new row appended to the table; the cursor
        /// stays where it was. Primary key columns are copied too, so a keyed table rejects the
        /// duplicate with a ConstraintException.
        /// </summary>
        public virtual DataRow CopyRow()
        {
            DataRow loSource = CurrentRow;
            DataRow loDestination = null;
            if (loSource != null)
            {
                loDestination = _myDataTable.NewRow();
                if (loDestination == null)
                {
                    return loDestination;
                }
                loDestination.BeginEdit();
                foreach (DataColumn loColumn in _myDataTable.Columns)
                {
                    string lcColumnName = loColumn.ColumnName;
                    loDestination[lcColumnName] = loSource[lcColumnName];                   
                }
                loDestination.EndEdit();
                _myDataTable.Rows.Add(loDestination);
            }
            return loDestination;
        }

        /// <summary>
        /// Appends a row with values taken by column name from another query's current row,
        /// skipping only the column named TotalPrice; every other column of this table must exist
        /// in the source row, since DataRow's indexer throws on an unknown name.
        /// </summary>
        public DataRow CopyRowFrom(snQuery poQuery)
        {
            DataRow loDestination = null;
            if (poQuery.CurrentRow != null)
            {
                loDestination = CurrentTable.NewRow();
                if (loDestination != null)
                {
                    loDestination.BeginEdit();
                    foreach (DataColumn loColumn in CurrentTable.Columns)
                    {
                        if (loColumn.ColumnName != "TotalPrice")
                            loDestination[loColumn.ColumnName] = poQuery.CurrentRow[loColumn.ColumnName];
                    }
                    loDestination.EndEdit();
                    CurrentTable.Rows.Add(loDestination);
                }
            }
            return loDestination;
        }

        //2012-10-17 virtual
        public virtual DataTable GetChanges(DataRowState poState)
        {
            // Clone gives the same schema with no rows, so the result can collect rows of any
            // state without touching the source table.
            DataTable loChanges = CurrentTable.Clone();
            int liCols = loChanges.Columns.Count;

            foreach (DataRow loRow in CurrentTable.Rows)
            {
                // poState is tested as flags, so Added | Modified selects both kinds in one call.
                if ((loRow.RowState & poState) != 0)
                {
                    // A deleted row has no current version to read, so its original values go into
                    // a fresh row; AcceptChanges then marks that copy Unchanged, not Deleted.
                    if (loRow.RowState == DataRowState.Deleted)
                    {
                        DataRow loNewRow = loChanges.NewRow();
                        for (int i = 0; i < liCols; i++)
                        {
                            loNewRow[i] = loRow[i, DataRowVersion.Original];
                        }
                        loChanges.Rows.Add(loNewRow);
                        loNewRow.AcceptChanges();
                    }
                    else
                    {
                        // ImportRow keeps the row's values and its Added or Modified state.
                        loChanges.ImportRow(loRow);
                    }
                }
            }
            return loChanges;
        }

        public string GetDataChangedSql(DataRowState poState)
        {
            return GetDataChangedSql(poState, false);
        }

        //2012-10-17
        public virtual string GetDataChangedSql(DataRowState poState, bool isCurrentRow)
        {
            // Builds one statement per row, each followed by a space, CRLF and a space. The kind
            // of statement is chosen by comparing poState for equality with Added, Modified or
            // Deleted, so a single state is expected; a combined value selects rows in GetChanges
            // but adds no statement for them.
            string lcSql = "";
            // With isCurrentRow only the row under the cursor is used, whatever its real state, so
            // Deleted with isCurrentRow true asks for a delete statement for that row.
            if (isCurrentRow)
            {
                ISqlInfo loInfo = CreateTableInfo(CurrentRow);
                if (loInfo == null)
                {
                    // The base CreateTableInfo returns null, so this throws unless a derived class
                    // overrides it.
                    throw new Exception("没有数据库执行语句生成对象");
                }
                if (poState == DataRowState.Added)
                {
                    lcSql = lcSql + loInfo.InsertSql() + " \r\n ";
                }
                if (poState == DataRowState.Modified)
                {
                    lcSql = lcSql + loInfo.UpdateSql() + " \r\n ";
                }
                if (poState == DataRowState.Deleted)
                {
                    lcSql = lcSql + loInfo.DeleteSql() + " \r\n ";
                }
            }
            else
            {
                // Deleted rows arrive here as Unchanged copies holding their original values, so
                // CreateTableInfo receives a readable row rather than a deleted one.
                DataTable loChanges = GetChanges(poState);
                if (loChanges.Rows.Count > 0)
                {
                    foreach (DataRow row in loChanges.Rows)
                    {
                        ISqlInfo loInfo = CreateTableInfo(row);
                        if (loInfo == null)
                        {
                            throw new Exception("没有数据库执行语句生成对象");
                        }
                        if (poState == DataRowState.Added)
                        {
                            lcSql = lcSql + loInfo.InsertSql() + " \r\n ";
                        }
                        if (poState == DataRowState.Modified)
                        {
                            lcSql = lcSql + loInfo.UpdateSql() + " \r\n ";
                        }
                        if (poState == DataRowState.Deleted)
                        {
                            lcSql = lcSql + loInfo.DeleteSql() + " \r\n ";
                        }
                        
                    }
                }
            }
            return lcSql;
        }
        /// <summary>
        /// Creates the table for the query from the given columns
        /// </summary>
        /// <param name="poDataColumns"></param>
        public void CreateFrom(List<DataColumn> poDataColumns)
        {
            // create a new Data Table
            _myDataTable = new DataTable(_tableName);
            // Adds the given DataColumn objects themselves, so none of them may already belong to
            // another table; the cursor and events are left alone.
            foreach (DataColumn loColumn in poDataColumns)
            {
                _myDataTable.Columns.Add(loColumn);
            }
        }

        /// <summary>
        /// Deletes every visible record from the top with move events off, then raises a single
        /// RecordMoved. Each pass shrinks RecCount, because rows leave the default view both when
        /// removed and when marked Deleted.
        /// </summary>
        public void DeleteAllRecord()
        {
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
            IsToFireRecordMovedEvent = false;

            while (RecCount > 0)
            {
                MoveFirst();
                DeleteCurrentRow();
            }
            IsToFireRecordMovedEvent = llFireRecordMoved;
            FireRecordMovedEvent();
          
        }

        /// <summary>
        /// Added rows are removed outright, leaving nothing to report; other rows are marked
        /// Deleted so GetChanges(Deleted) can still report them. Either way the row leaves the
        /// default view and the same index now points at the following record.
        /// </summary>
        public virtual DataRow DeleteCurrentRow()
        {
            DataRow loRow = CurrentRow;
            if (loRow == null)
            {
                return null;
            }
            if (loRow.RowState == DataRowState.Added)
            {
                _myDataTable.Rows.Remove(loRow);
            }
            else
            {
                loRow.Delete();
            }
            
            // Re-read at the same index: with rows A, B, C and the cursor on B, deleting B leaves
            // C at index 1; deleting C instead leaves index 2 past the end, so CurrentRow is null
            // and MoveLast lands on B.
            loRow = CurrentRow;
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
            IsToFireRecordMovedEvent = false;
            
            if (loRow != null)
            {
                // A row still in the view while marked Deleted is stepped over.
                if (loRow.RowState == DataRowState.Deleted)
                {
                    loRow = MoveNext();
                }
            }
            else
            {
                loRow = MoveLast();
                // go to last line if  loRow is null
                //2012-9-30
            }
            // Deleting the only record makes MoveLast set the cursor to Count - 1, that is -1;
            // this check also clears any index still past the end.
            if (_CurrentIndex >= RecCount)
            {
                _CurrentIndex = -1;
            }
            IsToFireRecordMovedEvent = llFireRecordMoved;
            FireRecordMovedEvent();
            return loRow;
        }
        /// <summary>
        /// filter data
        /// </summary>
        /// <param name="pcExpression">query syntax</param>
        public void FilterBy(string pcExpression)
        {
            // An invalid expression is logged instead of thrown. Changing the filter does not move
            // _CurrentIndex, so the cursor can afterwards point at a different record or past the
            // end.
            try
            {
                _myDataTable.DefaultView.RowFilter = pcExpression;
            }
            catch (Exception e)
            {
                SonicLog.LogException(e);
            }
        }

        public bool FireAfterAddNewRecord()
        {
            bool llSuccessful = true;
            if(AfterAddingNewRecord!=null)
            {
                llSuccessful = AfterAddingNewRecord(this);
            }
            return llSuccessful;
        }

        public bool FireAfterSavingOfData()
        {
            bool llSuccessful = true;
            if (AfterSavingOfData != null)
            {
                llSuccessful = AfterSavingOfData(this);
            }
            return llSuccessful;
        }

        public bool FireBeforeAddNewRecord()
        {
            bool llSuccessful = true;
            if (BeforeAddingNewRecord != null)
            {
                llSuccessful = BeforeAddingNewRecord(this);
            }
            return llSuccessful;
        }

        /// <summary>
        /// Unlike the other Fire methods it also honours IsToFireRecordMovedEvent, so quiet walks
        /// cannot be vetoed.
        /// </summary>
        public bool FireBeforeRecordMoved()
        {
            bool llSuccessful = true;
            if (BeforeRecordMoved != null && _lFireRecordMoved)
            {
                llSuccessful = BeforeRecordMoved(this);

            }
            return llSuccessful;
        }

        public bool FireBeforeSavingOfData()
        {
            bool llSuccessful = true;
            if (BeforeSavingOfData != null)
            {
                llSuccessful = BeforeSavingOfData(this);
            }
            return llSuccessful;
        }

        public void FireFieldValueChanged(string pcColumnName)
        {
            if (FieldValueChanged != null && IsToFireColumnChanged)
            {
                FieldValueChanged(this, pcColumnName);
            }
        }

        /// <summary>
        /// Lets a derived class raise FieldValueChanged with another query as the sender.
        /// </summary>
        protected void FireFieldValueChangedEx(snQuery poQuery, string pcColumnName)
        {
            if (FieldValueChanged != null && IsToFireColumnChanged)
            {
                FieldValueChanged(poQuery, pcColumnName);
            }
        }        

        public void FireQueryOpened()
        {
            if (QueryOpened != null)
            {
                QueryOpened(this);
            }
        }

        /// <summary>
        /// RefreshRequested always goes first, then RecordMoved, and neither fires while
        /// IsToFireRecordMovedEvent is false.
        /// </summary>
        public void FireRecordMovedEvent()
        {
            if (_lFireRecordMoved)
            {
                FireRefreshRequested();
                if (RecordMoved != null)
                {
                    RecordMoved(this);
                
                }
            }
        }

        public void FireRefreshRequested()
        {
            if (RefreshRequested != null)
            {
                RefreshRequested(this);
            }
        }

        /// <summary>
        /// Reads a byte array kept as Base64 text, the form SetBytes writes; a null, DBNull or
        /// empty cell gives null, and Convert.FromBase64String throws on text that is not Base64.
        /// </summary>
        public byte[] GetBytes(string pcFieldName)
        {
            byte[] value = null;
            if (CurrentRow != null && Columns.Contains(pcFieldName))
            {
                object loData = CurrentRow[pcFieldName];
                if ((loData != null )&&(!(loData is DBNull)))
                {
                    string lcData = GetString(pcFieldName);
                    if (lcData != "")
                    {
                        value = Convert.FromBase64String(lcData);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// The typed getters parse the trimmed text from GetString, so a 1 January 1900 date, a
        /// missing column or no current row reaches the parser as an empty string.
        /// </summary>
        public DateTime GetDateTime(string pcFieldName)
        {
            return UtilStr.StrToDt(GetString(pcFieldName,CurrentRow));
        }

        public decimal GetDecimal(string pcFieldName)
        {
            return Utils.ValD(GetString(pcFieldName));
        }

        public string GetFieldValues(string pcFieldNames)
        {
            return GetFieldValues(pcFieldNames,CurrentRow);
        }

        /// <summary>
        /// Names that are columns of this table are replaced by their values in poDataRow, any
        /// other entry is kept as literal text, and the pieces are joined through UtilStr.AddStr.
        /// </summary>
        public string GetFieldValues(string pcFieldNames, DataRow poDataRow)
        {
            string lcValues = "";
            string[] laFieldNames = (string[])UtilStr.StrToArray(pcFieldNames);
            foreach (string str in laFieldNames)
            {
                if (Columns.Contains(str))
                {
                    lcValues = UtilStr.AddStr(lcValues, GetString(str, poDataRow));
                }
                else
                {
                    lcValues = UtilStr.AddStr(lcValues, str);
                }
            }
            return lcValues;
        }

        /// <summary>
        /// Unlike the other getters this indexes the row directly, so an unknown column throws.
        /// </summary>
        public object GetImage(string pcFieldName)
        {
            object value = null;
            if (CurrentRow != null)
            {
                value = Utils.BytesToImage(CurrentRow[pcFieldName]);
            }
            return value;
        }

        public int GetInt(string pcFieldName)
        {
            return Utils.ValI(GetString(pcFieldName));
        }

        public string GetString(string pcFieldName)
        {
            return GetString(pcFieldName,CurrentRow);
        }

        public bool GetBool(string pcFieldName)
        {
            return UtilStr.StrToBool(GetString(pcFieldName));
        }
        /// <summary>
        /// Returns "" when no table is open, the column is missing or the row is null; any other
        /// value is its trimmed ToString text, so DBNull also becomes "".
        /// </summary>
        public string GetString(string pcFieldName, DataRow poDr)
        {
            if (_myDataTable == null)
            {
                return "";
            }
            if (_myDataTable.Columns.Contains(pcFieldName) && poDr != null)
            {
                //2012-9-30 强制转换
                if (poDr[pcFieldName] is DateTime)//check the data type
                {
                    try
                    {
                        DateTime date = (DateTime) poDr[pcFieldName]; //convert it 
                        // 1 January 1900 is treated as an empty date; any other DateTime is
                        // formatted with the culture's general "G" pattern, date plus long time.
                        if ((date.Year != 1900) || (date.Month != 1) || (date.Day != 1)) //1900_01_01
                        {
                            return date.ToString("G");
                        }
                        else
                        {
                            return "";
                        }
                    }
                    catch (Exception)
                    {
                        return "";
                    }
                }
                else
                {
                    return poDr[pcFieldName].ToString().Trim();
                }
                
            }
            else
            {
                return "";
        }
        }

        /// <summary>
        /// Reformats a numeric field to a fixed number of decimals only when its text comes back
        /// unchanged after Utils.ValD and UtilStr.UAndT; otherwise the original text is returned.
        /// With piDecimalDigit 2 the pattern grows from "0." to "0.00", which formats a decimal 3.5
        /// as 3.50.
        /// </summary>
        public string GetString(string pcFieldName, int piDecimalDigit)
        {
            string lcTemp = GetString(pcFieldName);
            decimal ld = Utils.ValD(lcTemp);

            if (UtilStr.UAndT(ld) != lcTemp)
            {
                return lcTemp;
            }

            string lcFormat = "0.";
            for (int i = 0; i < piDecimalDigit; i++)
            {
                lcFormat = lcFormat + "0";
            }

            return ld.ToString(lcFormat);
        }

        /// <summary>
        /// The move happens only when the index differs from the cursor and no BeforeRecordMoved
        /// handler refuses; the current row is returned either way, unchanged after a veto.
        /// </summary>
        public DataRow Go(int recordNumber)
        {
            if (recordNumber != _CurrentIndex)
            {
                if (FireBeforeRecordMoved())
                {
                    _CurrentIndex = recordNumber;
                    FireRecordMovedEvent();
                }
            }
            return CurrentRow;
        }

        /// <summary>
        /// Searches the view linearly and moves through Go; a row not in the view, such as a
        /// filtered-out one, leaves the cursor unchanged, and a row that is already current raises
        /// nothing.
        /// </summary>
        public void GoTo(DataRow dr)
        {
            if (dr != null)
            {
                if(RecNo<=-1||_myDataTable.DefaultView[RecNo].Row!=dr)
                {
                    for (int i = 0; i < RecCount; i++)
                    {
                        if (_myDataTable.DefaultView[i].Row == dr)
                        {
                            Go(i);
                            break;
                        }
                    }
                
                }
            }
        
        }

        /// <summary>
        /// Applies plFireEvent for this call only and restores the previous flag afterwards.
        /// </summary>
        public void GoTo(DataRow podr,bool plFireEvent)
        {
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
            IsToFireRecordMovedEvent = plFireEvent;
            
            GoTo(podr);
            
            IsToFireRecordMovedEvent = llFireRecordMoved;

        }

        /// <summary>
        /// Scans from the top by setting the cursor directly, so BeforeRecordMoved is never asked;
        /// on a miss the old position comes back, and on a hit RecordMoved fires only when the
        /// found record differs from the starting one.
        /// </summary>
        public bool GoToRecordByFieldsAndValues(string pcFields, string pcValues)
        {
            int liPrevIndex = _CurrentIndex;
            bool llResult = false;
            _CurrentIndex = 0;
            while (_CurrentIndex < RecCount)
            {
                if (DALibs.IsValuesMatch(CurrentRow, pcFields, pcValues))
                {
                    llResult = true;
                    break;
                }
                _CurrentIndex++;
            }
            if (llResult)
            {
                if (_CurrentIndex != liPrevIndex)
                {
                    FireRecordMovedEvent();
                } 
                return llResult;
            }
            else
            {
                _CurrentIndex = liPrevIndex;
                return llResult;
            }
        }

        /// <summary>
        /// Prefix search: after both sides pass through UtilStr.UAndT, a record matches when its
        /// value starts with the search text, so "AB" finds "ABC" but not "XAB". BeforeRecordMoved
        /// is not asked, RecordMoved fires on every hit, and a miss or unknown column restores the
        /// old position.
        /// </summary>
        public DataRow GoToRecordByString(string pcStr, string pcColName)
        {
            int liPrevIndex = _CurrentIndex;
            pcStr = UtilStr.UAndT(pcStr);
            int liNum = pcStr.Length;
            bool llFound = false;
            if(Columns.Contains(pcColName))
            {
                _CurrentIndex = 0;
                while (_CurrentIndex < RecCount)
                {
                    string lcTemp = UtilStr.UAndT(CurrentRow[pcColName]);
                    if (lcTemp.Length >= liNum)
                    {
                        lcTemp = lcTemp.Substring(0,liNum);
                        if(lcTemp==pcStr)
                        {
                            llFound = true;
                            break;
                        }
                    }
                    _CurrentIndex++;
                }
            }
            if (llFound)
            {
                FireRecordMovedEvent();
            }
            else
            {
                _CurrentIndex = liPrevIndex;
            }
            return CurrentRow;

        }

        /// <summary>
        /// Takes key values in primary key column order and moves through GoTo; the table needs a
        /// primary key, such as one from AddPk, because DataRowCollection.Find throws without one.
        /// </summary>
        public DataRow Locate(object[] poKeys)
        {
            DataRow loRow = _myDataTable.Rows.Find(poKeys);
            if (loRow != null)
            {
                GoTo(loRow);
            }
            return loRow;          
        }

        /// <summary>
        /// On an empty view this still sets the cursor to 0, which CurrentRow and RecNo treat as no
        /// record.
        /// </summary>
        public DataRow MoveFirst()
        {
            if (_CurrentIndex != 0)
            {
                if (FireBeforeRecordMoved())
                {
                    _CurrentIndex = 0;
                    FireRecordMovedEvent();
                }
            }
            return CurrentRow;
        }
        /// <summary>
        /// move last record
        /// </summary>
        /// <returns></returns>
        public DataRow MoveLast()
        {
            // On an empty view the target index is -1.
            if (_CurrentIndex != _myDataTable.DefaultView.Count - 1)
            {
                if (FireBeforeRecordMoved())
                {
                    _CurrentIndex = _myDataTable.DefaultView.Count - 1;
                    FireRecordMovedEvent();
                }
            }
            return CurrentRow;
        }

        public DataRow MoveNext()
        {
            if (_CurrentIndex < _myDataTable.DefaultView.Count - 1)
            {
                if (FireBeforeRecordMoved())
                {
                    _CurrentIndex++;
                    FireRecordMovedEvent();
                }
            }
            return CurrentRow;
        }

        public DataRow MovePrev()
        {
            if (_CurrentIndex>0)
            {
                if (FireBeforeRecordMoved())
                {
                    _CurrentIndex--;
                    FireRecordMovedEvent();
                }
            }
            return CurrentRow;
        }

        /// <summary>
        /// to next line ,once error ,return false
        /// </summary>
        /// <returns></returns>
        public bool Next()
        {
            // Steps forward without asking BeforeRecordMoved and returns false at the last record
            // or when there is no cursor, so while (q.Next()) visits each record after the current
            // one.
            if ((_CurrentIndex < (RecCount - 1)) && (_CurrentIndex > -1))
            {
                _CurrentIndex++;
                FireRecordMovedEvent();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies values by column name from a row of any table, leaving columns the source lacks
        /// at their defaults, then appends the row and moves to it. DataColumnCollection lookups
        /// ignore case, so the upper-cased name still finds mixed-case columns.
        /// </summary>
        public DataRow NewRowFrom(DataRow poDr)
        {
            DataRow loDr = _myDataTable.NewRow();
            if (loDr != null)
            {
                loDr.BeginEdit();
                foreach (DataColumn loColumn in Columns)
                {
                    string lcColumn = loColumn.ColumnName.Trim().ToUpper();
                    if (poDr.Table.Columns.Contains(lcColumn))
                    {
                        loDr[lcColumn] = poDr[lcColumn];
                    }
                }
                loDr.EndEdit();               
            }
            _myDataTable.Rows.Add(loDr);
            GoTo(loDr);

            return loDr;
        }

        /// <summary>
        /// Loads a table through DBConn.OpenDataTable and keeps SQL, connection and name for
        /// ReQuery. With rows the cursor starts at 0, otherwise at -1; QueryOpened fires before
        /// RecordMoved, and false comes back when no table was produced.
        /// </summary>
        public virtual bool Open(DataSet poDataSet, string pcTableName, string pcSQLCommand, DBConn poDBConn)
        {
            _backendTableName = pcTableName;
            _CurrentIndex = -1;
            _sql = pcSQLCommand;
            _DBConn = poDBConn;
            _tableName = pcTableName;
            _myDataTable = poDBConn.OpenDataTable(poDataSet, pcTableName, pcSQLCommand);

            if (_myDataTable != null)
            {
                if (_myDataTable.Rows.Count > 0)
                {
                    _CurrentIndex = 0;
                }
                FireQueryOpened();
                FireRecordMovedEvent();
            }

            return _myDataTable != null;
        }

        /// <summary>
        /// Installs the caller's table, closing an open one first, which resets the cursor to -1
        /// before it moves to 0 for a table with rows. Only QueryOpened fires, not RecordMoved.
        /// </summary>
        public void OpenFromDataTable(DataTable poDataTable)
        {
            if (_myDataTable != null)
            {
                Close();
            }

            _myDataTable = poDataTable;
            _backendTableName = poDataTable.TableName;
            if (_myDataTable != null)
            {
                if (_myDataTable.Rows.Count > 0)
                {
                    _CurrentIndex = 0;
                }
                FireQueryOpened();
            }
        }

        //分页查询
        public int PageCount
        {
            get { return QueryPage.PageCount; }
            set { QueryPage.PageCount = value; }
        }
        /// <summary>
        /// Setting PageNo only records the page; nothing loads until ReOpenQueryInPage runs.
        /// </summary>
        public int PageNo
        {
            get { return QueryPage.PageNo; }
            set
             { 
                QueryPage.PageNo = value ;
               
            }
        }

        public int RecordsPerPage
        {
            get
            {
                return QueryPage.RecordsPerPage;
            }
            set
            {
                QueryPage.RecordsPerPage = value;
            }
        }
        
        /// <summary>
        /// 跳到首页
        /// </summary>
        public void PageFirst()
        {
            // Pages are numbered from 1, and PageMoved fires whatever ReOpenQueryInPage returns.
            PageNo = 1;
            ReOpenQueryInPage();
            if (PageMoved != null)
            {
                PageMoved(this);
            }
        }

        /// <summary>
        /// 跳到尾页
        /// </summary>
        public void PageLast()
        {
            // Before any paged load PageCount is whatever QueryPage starts with, and that value is
            // requested as the page.
            PageNo = PageCount;
            ReOpenQueryInPage();
            if (PageMoved != null)
            {
                PageMoved(this);
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public void PageNext()
        {
            // Stops at PageCount, so on the last page nothing reloads and no event fires.
            if (QueryPage.PageCount > PageNo)
            {
                PageNo = PageNo + 1;
                ReOpenQueryInPage();
                if (PageMoved != null)
                {
                    PageMoved(this);
                }
            }
        }

        /// <summary>
        /// 上一页 
        /// </summary>
        public void PagePrev()
        {
            if (PageNo > 1)
            {
                PageNo = PageNo - 1;
                ReOpenQueryInPage();
                if (PageMoved != null)
                {
                    PageMoved(this);
                }
            }
        }

        /// <summary>
        /// Reloads the current page with the connection of the last open and raises ReOpenQuery
        /// only on success.
        /// </summary>
        public bool ReOpenQueryInPage()
        {
            if (OpenQueryInPage(_DBConn))
            {
                if (ReOpenQuery != null)
                {
                    ReOpenQuery(this);
                }
                return true;
            }
            else
            {
                return false;
            }           
        }
        /// <summary>
        /// Runs the paged load with every parameter taken from QueryPage and stores the returned
        /// row and page counts back only on success, so a failed load keeps the previous counts.
        /// </summary>
        public bool OpenQueryInPage(DBConn poDBConn)
        {
            int liRowCount = 0;
            int liPageCount = 0;
            if (OpenQueryInPage(_QueryPage.TableName, _QueryPage.PrimaryKey, _QueryPage.SelectFieldNames, _QueryPage.StrWhere, _QueryPage.OrderBy, _QueryPage.OrderType, _QueryPage.PageNo, _QueryPage.RecordsPerPage, out liRowCount, out liPageCount, poDBConn))
            {
                _QueryPage.RowCount = liRowCount;
                _QueryPage.PageCount = liPageCount;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches one page with DBConn.GetPageRecords and installs its first table through
        /// OpenFromDataTable. Any exception is logged and turns into false with both counts 0, and
        /// _DBConn is replaced even then.
        /// </summary>
        public virtual bool OpenQueryInPage(string pcTableName, string pcPrimaryKey, string pcSelectFieldNames, string pcStrWhere, string pcOrderBy, int piOrderType, int piPageIndex, int piPageSize, out int piRowCount, out int piPageCount, DBConn poDBConn)
        {

            bool llResult = false;
            this._DBConn = poDBConn;

            piRowCount = 0;
            piPageCount = 0;
            try
            {
                DataSet loDS = this.DBConn.GetPageRecords(pcTableName, pcPrimaryKey, pcSelectFieldNames, pcStrWhere, pcOrderBy, piOrderType, piPageIndex, piPageSize, out piRowCount, out piPageCount);

                OpenFromDataTable(loDS.Tables[0]);

                llResult = true;
            }
            catch (Exception ex)
            {
                 SonicLog.LogException(ex);
            }
            

            return llResult;
        }



        /// <summary>
        /// refresh the query by reopening it with the last sql
        /// </summary>
        /// <returns></returns>
         public bool ReQuery()
         {
             // Reopens into the DataSet of the current table when there is one; a query never
             // opened through Open has no SQL and returns false.
             bool llResult = false;
             if (_sql != "")
             {
                 llResult = Open(MyDataSet,BackendTableName, _sql, _DBConn);
             }
             return llResult;
         }

        
        /// <summary>
        /// 
        /// restore the data if you made any mistake action
        /// current value
        /// </summary>
        public void RestoreAllRows()
        {
            // RejectChanges removes Added rows and brings Modified and Deleted rows back to their
            // original values; the cursor then goes to the first record.
            _myDataTable.RejectChanges();
            MoveFirst();
        }
          

        /// <summary>
        /// Added rows are dropped through DeleteCurrentRow, which already moves and raises events,
        /// so RecordMoved can fire twice; other rows get their original values back. The result is
        /// true even when there is no current row.
        /// </summary>
        public bool RestoreCurrentRow()
        {
            DataRow loCurrentRow = CurrentRow;
            if (loCurrentRow != null)
            {

                if (loCurrentRow.RowState == DataRowState.Added)
                {
                    DeleteCurrentRow();
                }
                else
                {
                    loCurrentRow.RejectChanges();
                }

                FireRecordMovedEvent();
            }

            return true;

        }


        /// <summary>
        /// Stores bytes as Base64 text, so a string column is expected; null writes DBNull, and
        /// nothing happens without a current row or for an unknown column.
        /// </summary>
        public virtual void SetBytes(string pcColName, byte[] poBytes)
        {
            // 2012-7-20 添加原因，否则在读取BLOB字段的过程中会出现不可恢复的错误（数据不会丢失）
            if (Columns.Contains(pcColName) && CurrentRow != null)
            {
                CurrentRow.BeginEdit();
                if (poBytes == null)
                {
                    CurrentRow[pcColName] =  DBNull.Value;
                }
                else
                {
                    string lcData = Convert.ToBase64String(poBytes, 0, poBytes.Length);
                    CurrentRow[pcColName] = lcData;
                }
                CurrentRow.EndEdit();
            }
        }

        /// <summary>
        /// Same quiet walk as GetAllValueByField but without quotes, so rows A, B and C give A,B,C.
        /// </summary>
        public string GetAllValueByFieldNew(string pcField)
        {
            string lcAll = "";
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
            IsToFireRecordMovedEvent = false;
            int liCurrentRow = RecNo;

            MoveFirst();
            for (int i = 0; i < RecCount; i++)
            {
                lcAll = lcAll + (lcAll == "" ? "" : ",") + GetString(pcField);
                MoveNext();
            }
            RecNo = liCurrentRow;
            IsToFireRecordMovedEvent = llFireRecordMoved;
            return lcAll;
        }


        /// <summary>
        /// FieldValueChanged is raised after the write.
        /// </summary>
        public virtual void SetField(string pcColName, string pcValue)
        {
            SetField(pcColName, pcValue, true);
        }


        /// <summary>
        /// The row is captured first, because a sorted or filtered view can move it once the value
        /// changes, and the cursor then follows it quietly through GoTo. The column must exist,
        /// since the old value is read through the row indexer. FieldValueChanged fires under
        /// plFireFieldChangedEvent and the previous flag is restored afterwards.
        /// </summary>
        public virtual void SetField(string pcColName, string pcValue, bool plFireFieldChangedEvent)
        {
            pcColName = UtilStr.UAndT(pcColName);
            DataRow dr = CurrentRow;
            if (dr != null)
            {
                string lcOldValue = dr[pcColName].ToString().Trim();
                
                bool llFireColumnChanged = IsToFireColumnChanged;
                IsToFireColumnChanged = plFireFieldChangedEvent;
                SetField(pcColName, pcValue, dr);
                if (CurrentRow != dr)
                {
                    bool llFireRecordMoved = IsToFireRecordMovedEvent;
                    IsToFireRecordMovedEvent = false;
                    GoTo(dr);
                    IsToFireRecordMovedEvent = llFireRecordMoved;
                }

                FireFieldValueChanged(pcColName);
                IsToFireColumnChanged = llFireColumnChanged;
                
            }
        }

        /// <summary>
        /// Text longer than MaxLength is cut, so with MaxLength 5 "ABCDEFG" becomes "ABCDE", while
        /// -1 means no limit. A value the column cannot convert is logged and the cell keeps its
        /// old content; unknown columns are ignored.
        /// </summary>
        public virtual void SetField(string pcColName, string pcValue, DataRow poDataRow)
        {
            if (poDataRow.Table.Columns.Contains(pcColName))
            {
                DataColumn loColumn = poDataRow.Table.Columns[pcColName];
                if ((loColumn.MaxLength >= 0) && (loColumn.MaxLength < pcValue.Length))
                {
                    pcValue = pcValue.Substring(0, loColumn.MaxLength);
                }

                string lcCurt = GetString(pcColName,poDataRow);
                poDataRow.BeginEdit();
                try
                {
                    poDataRow[pcColName] = pcValue;
                }
                catch (Exception e)
                {
                    SonicLog.LogException(e);
                }
                poDataRow.EndEdit();
            }
        }

        /// <summary>
        /// Only stores the two lists; ClearEnvironment empties them again on Close.
        /// </summary>
        public void SetCustomDefault(string pcColumns, string pcValues)
        {
            _CustomDefaultColumns = pcColumns;
            _CustomDefaultValues = pcValues;
        }

        /// <summary>
        /// Sorts the view, then rewrites the table so its physical row order matches the sort too.
        /// Deleted rows are imported after the visible ones with their state kept, so GetChanges
        /// still reports them; any exception is swallowed.
        /// </summary>
        public void SortBy(string pcSort)
        {
            try
            {
                if (_myDataTable != null)
                {
                    int liCurrentRow = -1;
                    _SortString = pcSort;
                    // The current row is taken before sorting so its new view position can be
                    // found; that index is restored once the rows are reloaded, or -1 when nothing
                    // was current.
                    DataRow loPrevRow = CurrentRow;
                    _myDataTable.DefaultView.Sort = pcSort;
                    if (loPrevRow != null)
                    {
                        GoTo(loPrevRow,false);
                        liCurrentRow = RecNo;
                    }
                    DataTable loCopied = _myDataTable.Copy();
                    _myDataTable.Rows.Clear();
                    // The view sort is cleared once the rows are physically in order, while
                    // SortString keeps the last sort text.
                    _myDataTable.DefaultView.Sort = "";
                    DataView active = new DataView(loCopied, "", pcSort, DataViewRowState.CurrentRows);

                    foreach (DataRowView loRowView in active)
                    {
                        _myDataTable.ImportRow(loRowView.Row);
                    }
                    DataView deleted = new DataView(loCopied, "", pcSort, DataViewRowState.Deleted);
                    foreach (DataRowView loRowView in deleted)
                    {
                        _myDataTable.ImportRow(loRowView.Row);
                    }
                    _CurrentIndex = liCurrentRow;
                    FireRefreshRequested();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same quiet walk as GetAllValueByField, adding each value through GetDecimal; an empty
        /// view gives 0.
        /// </summary>
        public decimal SumAllByField(string pcField)
        {
            decimal ld = 0;
            bool llFireRecordMoved = IsToFireRecordMovedEvent;
            IsToFireRecordMovedEvent = false;
            int liCurrentRow = RecNo;

            MoveFirst();
            for (int i = 0; i < RecCount; i++)
            {
                ld = ld + GetDecimal(pcField);
                MoveNext();
            }
            RecNo = liCurrentRow;
            IsToFireRecordMovedEvent = llFireRecordMoved;

            return ld;
        }

        public void SortBy(string pcColumnId, bool plAscending)
        {
            // For example ("Name", false) becomes "Name desc".
            string lcSort = pcColumnId + (plAscending ? " asc" : " desc");

            SortBy(lcSort);
        }

        #region output,ToText,ToXML

        public virtual void ToText(string pcFile)
        {
            ToText(AllFields, pcFile);
        }

        /// <summary>
        /// Writes a header line of the requested names, then one comma-separated line per visible
        /// record, each preceded by " \r\n"; an empty path falls back to DATA.txt in the working
        /// directory. The cursor is driven directly without events and ends past the last record,
        /// so CurrentRow is null afterwards.
        /// </summary>
        public virtual void ToText(string pcCols, string pcFile)
        {
            string lcFile = pcFile;
            if (lcFile == "")
            {
                lcFile = ".\\DATA.txt";
            }

            if (IsOpened)
            {
                string lcText = "";

                Array loArray = UtilStr.StrToArray(pcCols);
                foreach (string str in loArray)
                {
                    lcText = lcText + (lcText == "" ? "" : ",") + str;
                }
                _CurrentIndex = 0;
                while (_CurrentIndex < RecCount)
                {
                    string lcLine = "";
                    lcText += " \r\n";
                    for (int i = 0; i < loArray.Length; i++)
                    {
                        lcLine = lcLine + (lcLine == "" ? "" : ",") + GetString(loArray.GetValue(i).ToString());
                    }
                    _CurrentIndex++;
                    lcText +=  lcLine ;
                    
                }
                //2012-7-9
                LorveRel.Security.FileFuns.WriteStringToFile(lcText, lcFile);
            }
        }

        public virtual void ToXML(string pcFile)
        {
            ToXML(AllFields, pcFile);
        }

        /// <summary>
        /// Writes one Record element per visible record under a Data root, with one child element
        /// per requested column named after it, so names must be valid XML names. The default file
        /// name and the cursor left past the end match ToText.
        /// </summary>
        public virtual void ToXML(string pcCols, string pcFile)
        {
            if (IsOpened)
            {
                string lcFile = pcFile;
                if(lcFile=="")
                {
                    lcFile = ".\\DATA.txt";
                }
                Array loArray = UtilStr.StrToArray(pcCols);
                System.Xml.XmlTextWriter w = new System.Xml.XmlTextWriter(lcFile, Encoding.UTF8);
                w.WriteStartDocument(true);
                w.WriteStartElement("Data");
                _CurrentIndex = 0;
                while (_CurrentIndex < RecCount)
                {
                    w.WriteStartElement("Record");
                    for (int i = 0; i < loArray.Length; i++)
                    {
                        string fieldName = loArray.GetValue(i).ToString();
                        w.WriteElementString(fieldName, GetString(fieldName));
                    }
                    w.WriteEndElement();
                    _CurrentIndex++;
                }
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
                w.Close();
            }
        }

        #endregion

        #region add delete data

        /// <summary>
        /// mark id
        /// 2012-8-7
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        //2012-10-16 virtual
        protected virtual bool MarkNewRecordId(DataRow row)
        {
            // Succeeds only with a row and a DDTable whose method agrees; without a DDTable it
            // returns false and leaves the row alone, and ApplyCustomDefaults below follows the
            // same rule.
            return ((row != null) && (DDTable != null) && DDTable.MarkNewRecordId(row));
        }

        //2012-10-16 virtual
        protected virtual bool ApplyCustomDefaults(DataRow row)
        {
            return ((row != null) && (DDTable != null) && DDTable.ApplyCustomDefaults(row));
        }

        /// <summary>
        /// Marks the id and applies defaults before the row joins the table, then resets the cursor
        /// to -1 so GoTo finds the new row by search and Go sees a change, which makes move events
        /// fire even when the row lands at the old index.
        /// </summary>
        public DataRow AddNewRow()
        {
            DataRow loDR = _myDataTable.NewRow();
            MarkNewRecordId(loDR);
            ApplyCustomDefaults(loDR);
            _myDataTable.Rows.Add(loDR);
            _CurrentIndex = -1;
            GoTo(loDR);
            
            return loDR;
        }

        /// <summary>
        /// Refuses when CanEdit is false. Unlike AddNewRow it adds the row first and applies
        /// defaults after moving to it, so RecordMoved handlers see the row before its defaults are
        /// set.
        /// </summary>
        public virtual bool AddNew()
        {
            if(CanEdit)
            {
                DataRow loDR = CurrentTable.NewRow();
                Rows.Add(loDR);
                MarkNewRecordId(loDR);
                _CurrentIndex = -1; 
                GoTo(loDR);
                ApplyCustomDefaults(loDR);
                return true;
            }
            return false;
        }

        #endregion

        #endregion

        //DataDictionary
        public virtual IDDTable DDTable
        {
            get { return _DDTable; }
            set { _DDTable = value; }
        }

        #region ITableInfo Members

        /// <summary>
        /// create fields for sql statement
        /// </summary>
        /// <param name="poRow"></param>
        /// <returns></returns>
        public virtual ISqlInfo CreateTableInfo(DataRow poRow)
        {
            // An override has to return the ISqlInfo that writes statements for a row; null here
            // makes GetDataChangedSql throw.
            return null;
        }

        #endregion
    }

    #endregion
}
