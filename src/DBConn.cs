/*
 * Base class for database connections. Derived classes supply command creation, opening,
 * stored-procedure calls, schema queries and paging. This class runs SQL, fills DataSets and
 * DataTables through the shared _Adapter, and manages one transaction at a time. Operations raise
 * OnDBConnAction first (when IsFireAction is on). On failure they store the exception text in
 * ErrorMsg and raise OnDBConnectionError instead of throwing. The usual order is Open(string),
 * then optionally BeginTrans, then ExecuteSql or queries, then CommitTrans or RollbackTrans.
 * Col2Row is a standalone static helper that transposes a DataTable.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Xml;
using LorveRel.Interfaces;

namespace LorveRel
{
    public abstract class DBConn:IErrorMsg
	{
        #region Protects

        protected string _ErrorMsg = "";
        /// <summary>
        /// This class never assigns _Adapter or _Connection; Close only clears _Connection. They
        /// are protected so derived classes can set them. The query methods use _Adapter whenever
        /// _Connection is not null.
        /// </summary>
        protected DbDataAdapter _Adapter;
        protected DbConnection _Connection;
        /// <summary>
        /// Holds the single open transaction. BeginTrans will not start another while this is
        /// non-null. CommitTrans and RollbackTrans dispose it and set it back to null.
        /// </summary>
        protected DbTransaction _Transaction;
        protected string _ConnectionStr;
        protected bool _IsTrans;
        #endregion

        #region Abstract Methods

        protected abstract DbCommand CreateCommand(string pcCommandText);
        public abstract bool Open();
        public abstract bool ExecuteStoredProc(string pcSPName, IdCollection poParams, DataSet poOutDataSet);
        public abstract bool ExecuteStoredProc(string pcSPName, IdCollection poParams);
        public abstract List<string> GetAllTableNames();
        public abstract List<string> GetAllFieldsByTableName(string pcTableName);
        public abstract List<string> GetPKsByTableName(string pcTableName);
        public abstract DataColumn GetDataColumnByColumnName(string pcTableName, string pcColumnName);
        public abstract bool CreateTableColumnsTable();
        public abstract bool UpateData(DataTable poData, string[] primaryKeys, DataRowState poState);
        public abstract bool UpateTableSchema(DataTable poData, string[] primaryKeys, SchemaActType poActType);
        public abstract DataSet GetPageRecords(string pcTableName,string pcPrimaryKey,string pcSelectFieldNames,string pcStrWhere,
            string pcOrderBy,int piOrderType,int piPageIndex,int piPageSize,out int piRowCount,out int piPageCount);


        #endregion

        #region Functions

        /// <summary>
        /// Timeout in seconds for ExecuteSql. The query methods double it, so the default 30 gives
        /// 60 seconds to OpenDataSet and OpenDataTable.
        /// </summary>
        private int _CommandTimeout = 30;
        private bool _IsFireAction = true;
        private string _DBVersion = "";
        public DBConn()
		{
		}

        public bool IsFireAction
        {
            get { return _IsFireAction; }
            set { _IsFireAction = value; }
        }

        /// <summary>
        /// Open the Database
        /// </summary>
        /// <param name="pcConnConfig"></param>
        /// <returns></returns>
		public bool Open(string pcConnConfig)
		{
			// The abstract Open takes no argument, so the string has to be in _ConnectionStr
			// before it runs.
			_ConnectionStr = pcConnConfig;
			return Open();
		}

        public int CommandTimeout
        {
            get { return _CommandTimeout; }
            set { _CommandTimeout = value; }
        }
        /// <summary>
        /// DB_CloseRecordset()
        /// </summary>
        public virtual void Close()
        {
            // A second call finds _Connection null and does nothing.
            if (_Connection != null)
            {
                _Connection.Close();
                _Connection.Dispose();
                _Connection = null;
            }
        }

        /// <summary>
        /// DB_BeginTrans()
        /// StartTrans()
        /// </summary>
        /// <returns></returns>
        public virtual bool BeginTrans()
        {
            bool result = false;
            // The action event fires even when no transaction will be started.
            FireDBConnAction("BeginTrans", "");
            // Returns false without setting ErrorMsg when there is no connection or a transaction
            // is already open. Nested calls therefore never start a second transaction.
            if (_Connection != null && _Transaction == null)
            {
                try
                {
                    _Transaction = _Connection.BeginTransaction();
                    _IsTrans = true;
                    _ErrorMsg = "";
                    result = true;
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("BeginTrans", "Start transaction: ", ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// DB_CommitTrans()
        /// CommitTrans()
        /// </summary>
        /// <returns></returns>
        public virtual bool CommitTrans()
        {
            // The transaction is disposed and cleared even when Commit throws, so a later
            // BeginTrans can start a new one; the failure is kept in ErrorMsg and returns false.
            bool result = true;
            // With no open transaction nothing happens and the result is true.
            if (_Transaction != null)
            {
                try
                {
                    FireDBConnAction("CommitTrans", "");
                    _Transaction.Commit();
                    _ErrorMsg = "";
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("CommitTrans", "Commit transaction: ", ex.Message);
                    result = false;
                }
                _IsTrans = false;
                _Transaction.Dispose();
                _Transaction = null;
            }
            return result;
        }

        /// <summary>
        /// DB_RollbackTrans()
        /// RollbackTrans()
        /// </summary>
        /// <returns></returns>
        public virtual bool RollbackTrans()
        {
            // The result is true in every case, even when Rollback throws. A failure shows only
            // through ErrorMsg and OnDBConnectionError.
            if (_Transaction != null)
            {
                try
                {
                    FireDBConnAction("RollbackTrans", "");
                    _Transaction.Rollback();
                    _IsTrans = false;
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("RollbackTrans", "Rollback transaction: ", ex.Message);
                }
                _Transaction.Dispose();
                _Transaction = null;
            }
            return true;
        }

        /// <summary>
        /// ExcuteSqlTran()
        /// </summary>
        /// <param name="pcCommand"></param>
        /// <returns></returns>
        public virtual bool ExcuteSqlTran(string pcCommand)
        {
            bool loExecute = false;
            // BeginTrans fails while a transaction is already open. Called inside a caller's
            // transaction, this method returns false without executing anything.
            if (BeginTrans() == true)
            {
                // The && short-circuit means CommitTrans runs only after ExecuteSql succeeded. If
                // the commit itself fails it has already cleared _Transaction, so the
                // RollbackTrans below finds nothing to roll back.
                if (ExecuteSql(pcCommand) == true && CommitTrans() == true)
                {
                    loExecute = true;
                }
                else
                {
                    RollbackTrans();
                }
            }
            return loExecute;
        }

        /// <summary>
        /// DB_ExecuteCommand(pcCommand, pcTransaction, plNoCommit)
        /// ExecuteSql(pcCommand, pcTransaction)
        /// </summary>
        /// <param name="pcCommand"></param>
        /// <returns></returns>
        public virtual bool ExecuteSql(string pcCommand)
        {
            bool result = false;
            FireDBConnAction("ExecuteSql", pcCommand);
            // With no connection the result is false and ErrorMsg is left as it was.
            if (_Connection != null)
            {
                try
                {
                    using (DbCommand loCommand = CreateCommand(pcCommand))
                    {
                        loCommand.CommandTimeout = _CommandTimeout;
                        // The rows-affected count is ignored, so a statement that touches zero
                        // rows still returns true.
                        loCommand.ExecuteNonQuery();
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("ExecuteSql", pcCommand, ex.Message);
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Open Xml String
        /// </summary>
        /// <param name="pcSqlCommand"></param>
        /// <param name="pcXmlData"></param>
        /// <param name="pcXmlDataSchema"></param>
        /// <returns></returns>
        public bool GetData(string pcSqlCommand, ref string pcXmlData, ref string pcXmlDataSchema)
        {
            return GetData("", pcSqlCommand, ref pcXmlData, ref pcXmlDataSchema);
        }

        /// <summary>
        /// Open Xml String with the name of table.
        /// </summary>
        /// <param name="pcTableName"></param>
        /// <param name="pcSqlCommand"></param>
        /// <param name="pcXmlData"></param>
        /// <param name="pcXmlDataSchema"></param>
        /// <returns></returns>
        public virtual bool GetData(string pcTableName, string pcSqlCommand, ref string pcXmlData, ref string pcXmlDataSchema)
        {
            bool llOpen = false;
            FireDBConnAction("GetData", pcSqlCommand);
            DataSet loDataSet = OpenDataSet(pcTableName, pcSqlCommand);
            // Only a result with exactly one table counts as success. A batch giving no result set
            // or several result sets returns false and leaves both ref strings unchanged.
            if (loDataSet != null && loDataSet.Tables.Count == 1)
            {
                pcXmlData = loDataSet.GetXml();
                pcXmlDataSchema = loDataSet.GetXmlSchema();
                llOpen = true;
            }
            return llOpen;
        }

        /// <summary>
        /// DB_Open(pcSql, pcTransaction)
        /// Open(pcSql)
        /// </summary>
        /// <param name="pcSqlCommand"></param>
        /// <returns></returns>
        public DataSet OpenDataSet(string pcSqlCommand)
        {
            return OpenDataSet("", pcSqlCommand);
        }


        /// <summary>
        /// DB_Open(pcSql, pcTransaction)
        /// Open(pcSql)
        /// </summary>
        /// <param name="pcSqlCommand"></param>
        /// <returns></returns>
        public virtual DataSet OpenDataSet(string pcTableName, string pcSqlCommand)
        {
            FireDBConnAction("OpenDataSet", pcSqlCommand);
            // The method never returns null. Without a connection, or when Fill throws, the caller
            // gets the DataSet as it stands, so ErrorMsg or the table count must be checked.
            DataSet ds = new DataSet();
            if (_Connection != null)
            {
                DbCommand loComm = CreateCommand(pcSqlCommand);
                loComm.CommandTimeout = _CommandTimeout * 2;
                // The shared adapter's SelectCommand is replaced on every query, so calls on one
                // instance must not overlap.
                _Adapter.SelectCommand = loComm;
                try
                {
                    // A blank name lets Fill use the adapter's default table name, Table;
                    // otherwise the result table is named pcTableName.
                    if(pcTableName.Trim().Length==0)
                    {
                        _Adapter.Fill(ds);
                    }
                    else
                    {
                        _Adapter.Fill(ds, pcTableName);
                    }
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("OpenDataSet", pcSqlCommand, ex.Message);
                }
                finally
                {
                    loComm.Dispose();
                }
            }
            return ds;
        }


        public virtual snQuery OpenQuery(string pcSqlCommand)
        {
            snQuery loQuery=new snQuery();
            // OpenDataTable does not rethrow failures, so the query is built from an empty table
            // and ErrorMsg holds the reason.
            DataTable ldt= OpenDataTable(pcSqlCommand);
            loQuery.OpenFromDataTable(ldt);
            return loQuery;
        }

        /// <summary>
        /// DB_OpenTable(pcSql)
        /// </summary>
        /// <param name="pcSqlCommand"></param>
        /// <returns></returns>
        public virtual DataTable OpenDataTable(string pcSqlCommand)
        {
            FireDBConnAction("OpenDataTable", pcSqlCommand);
            // Like OpenDataSet, this returns an empty table rather than null when there is no
            // connection or the fill fails.
            DataTable dt = new DataTable();
            if (_Connection != null)
            {
                DbCommand loComm = CreateCommand(pcSqlCommand);
                loComm.CommandTimeout = _CommandTimeout * 2;
                _Adapter.SelectCommand = loComm;
                try
                {
                    _Adapter.Fill(dt);
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("OpenDataTable", pcSqlCommand, ex.Message);
                }
                finally
                {
                    loComm.Dispose();
                }
            }
            return dt;
        }

        /// <summary>
        /// DB_OpenTable(pcSql, pcTransaction)
        /// This function does NOT create a new Cursor.
        /// </summary>
        /// <param name="poDataSet"></param>
        /// <param name="pcTableName"></param>
        /// <param name="pcSqlCommand"></param>
        /// <returns></returns>
        public virtual DataTable OpenDataTable(DataSet poDataSet, string pcTableName, string pcSqlCommand)
        {
            FireDBConnAction("OpenDataTable", pcSqlCommand);
            // Unlike the other overload, this returns null when there is no connection or the fill
            // throws.
            DataTable dt = null;
            if (_Connection != null)
            {
                DbCommand loComm = CreateCommand(pcSqlCommand);
                loComm.CommandTimeout = _CommandTimeout * 2;
                if (poDataSet == null)
                {
                    // A null DataSet falls back to DataSetDB, the instance's lazily created
                    // DataSet. Repeated calls with the same table name then reuse one table.
                    poDataSet = DataSetDB;
                }
                // An existing table of that name loses its columns and rows first. Fill then
                // builds the new result's schema instead of merging rows into the old columns.
                if (poDataSet.Tables.Contains(pcTableName))
                {
                    poDataSet.Tables[pcTableName].Columns.Clear();
                    poDataSet.Tables[pcTableName].Clear();
                }
                _Adapter.SelectCommand = loComm;
                try
                {
                    _Adapter.Fill(poDataSet, pcTableName);

                    dt = poDataSet.Tables[pcTableName];
                }
                catch (Exception ex)
                {
                    _ErrorMsg = ex.Message;
                    FireDBConnectionError("OpenDataTable", pcSqlCommand, ex.Message);
                }
                finally
                {
                    loComm.Dispose();
                }
            }
            return dt;
        }

        /// <summary>
        /// DB_ConnectionOpened(pcDBAlias)
        /// </summary>
        public virtual bool IsOpened
        {
            get
            {
                // True only when a connection object exists and reports Open.
                return _Connection != null && _Connection.State == ConnectionState.Open;
            }
        }

        public ConnectionState ConnectionState
        {
            get
            {
                // Requires _Connection to be set; when it may be null, check IsOpened first.
                return _Connection.State;
            }
        }

        public string ErrorMsg
        {
            set { }
            get
            {
                return _ErrorMsg;
            }
        }

        public string ConnectStr
        {
            get
            {
                return _ConnectionStr;
            }
            set
            {
                _ConnectionStr = value;
            }
        }

        public bool IsTrans
        {
            get
            {
                // Set by BeginTrans once a transaction has started.
                return _IsTrans;
            }
        }

        public string DBVersion
        {
            get
            {
                return _DBVersion;
            }
            set
            {
                _DBVersion = value;
            }
        }

        #endregion

        #region Event

        public event evDBConnectionError OnDBConnectionError;
        public event evDBConnAction OnDBConnAction;
        /// <summary>
        /// Listeners receive the operation name, a context text and the exception message. The
        /// context is the SQL for ExecuteSql and the query methods, and a fixed prefix for the
        /// transaction calls.
        /// </summary>
        protected void FireDBConnectionError(string pcCommand, string pcMessage, string pcErrorMessage)
        {
            if (OnDBConnectionError != null)
            {
                OnDBConnectionError.Invoke(pcCommand, pcMessage, pcErrorMessage);
            }
        }

        protected void FireDBConnAction(string pcCommand, string pcMessage)
        {
            // Only action notifications honour IsFireAction. Errors are raised whenever a listener
            // is attached.
            if (OnDBConnAction != null && _IsFireAction == true)
            {
                OnDBConnAction.Invoke(pcCommand, pcMessage);
            }
        }

        #endregion

        private DataSet _DataSet;
        public DataSet DataSetDB
        {
            get
            {
                // Created on first access and kept for the life of the instance; its name comes
                // from RandomUtil.GetRandom1().
                if (_DataSet == null)
                {
                    _DataSet = new DataSet(RandomUtil.GetRandom1());
                }
                return _DataSet;
            }
        }
        #region Shared key words

        /// <summary>
        /// Transposes a table along a specified column.
        /// </summary>
        /// <param name="src">The source to transpose.</param>
        /// <param name="columnHead">The index of the field to use as the column headers.</param>
        /// <returns>The transposed data.</returns>
        /// <example>
        /// <code>
        /// DataTable t = Col2Row(dataTable, 1); // use the second column as headers
        /// </code>
        /// </example>
        public static DataTable Col2Row(DataTable src, int columnHead)
        {
            // Example: columns Name, Q1, Q2 with rows (A, 1, 2) and (B, 3, 4), and columnHead 0.
            // The result has columns Name, A, B and rows (Q1, 1, 3) and (Q2, 2, 4).
            DataTable ret = new DataTable();

            // create the columns
            DataColumn headerCol = src.Columns[columnHead];
            // The first output column keeps the header column's name and holds the names of the
            // other source columns.
            ret.Columns.Add(headerCol.ColumnName);
            // Each row's header value becomes a column name through ToString. Two rows with equal
            // header text therefore make Columns.Add throw a DuplicateNameException.
            for (int i = 0; i < src.Rows.Count; i++)
                ret.Columns.Add(src.Rows[i][headerCol].ToString());

            // process the rest of the columns adding rows to the new table
            foreach (DataColumn col in src.Columns)
            {
                if (col != headerCol)
                {
                    // Columns added by name alone are string columns, so every transposed value is
                    // stored as its string form.
                    object[] dataRow = new object[src.Rows.Count + 1];
                    dataRow[0] = col.ColumnName;
                    for (int i = 0; i < src.Rows.Count; i++)
                        dataRow[i + 1] = src.Rows[i][col];
                    ret.Rows.Add(dataRow);
                }
            }

            return ret;
        }

        /// <summary>
        /// Transposes a table along a specified column.
        /// </summary>
        /// <param name="src">The source to transpose.</param>
        /// <param name="columnHead">The name of the field to use as the column headers.</param>
        /// <returns>The transposed data.</returns>
        /// <example>
        /// <code>
        /// DataTable t = Col2Row(dataTable, "Sales"); // use the Sales column as headers
        /// </code>
        /// </example>
        public static DataTable Col2Row(DataTable src, string columnHead)
        {
            // The name match ignores case through ToUpper, and the first matching column wins. No
            // match returns an empty DataTable rather than null.
            for (int i = 0; i < src.Columns.Count; i++)
            {
                if (src.Columns[i].ColumnName.ToUpper() == columnHead.ToUpper())
                    return Col2Row(src, i);
            }

            // if we didn't find the column, return a blank table
            return new DataTable();
        }
        #endregion
    }
}
