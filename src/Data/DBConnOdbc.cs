/*
 * Gives the shared DBConn base an ODBC back end in DBConnOdbc and an OLE DB back end in
 * DBConnOledb, and both follow the same pattern. The constructor creates the provider's data
 * adapter and subscribes to its RowUpdated event, so a failed row update during an adapter update
 * reaches the base class's FireDBConnectionError. Open builds a provider connection from the
 * inherited _ConnectionStr and stores it in _Connection. CreateCommand then binds each new command
 * to that connection and to whatever _Transaction currently holds. Open must therefore run before
 * commands that need a live connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace LorveRel.Data
{
    /// <summary>使用odbc 数据库数据提供
    /// </summary>
    public class DBConnOdbc : DBConn
    {
        /// <summary>
        /// 创建对象
        /// </summary>
        public DBConnOdbc()
        {
            // The adapter goes into the inherited _Adapter field, which the base class works
            // through. The cast on the next line is valid because the concrete type was created on
            // this line, and it is needed because RowUpdated is declared with a provider-specific
            // handler type.
            _Adapter = new OdbcDataAdapter();
            ((OdbcDataAdapter)_Adapter).RowUpdated += new OdbcRowUpdatedEventHandler(DBConnODBC_RowUpdated);
        }
        private void DBConnODBC_RowUpdated(object sender, OdbcRowUpdatedEventArgs e)
        {
            // Errors holds the exception raised while the adapter applied this row, and it is null
            // when the row updated without error, so only failed rows are reported.
            if (e.Errors != null)
            {
                // The first argument is padded with spaces, unlike the labels used by Open, so
                // listeners get "  RowUpdated  " verbatim. The second argument is the event-args
                // object's string form, and the third is the update exception's message.
                FireDBConnectionError("  RowUpdated  ", e.ToString(), e.Errors.Message);
            }
        }
        /// <summary>
        /// 创建命令
        /// </summary>
        protected override DbCommand CreateCommand(string pcCommandText)
        {
            // The casts require _Connection and _Transaction to hold ODBC objects, or to be null.
            // If Open has not run, _Connection is null and the command is created unbound. A null
            // _Transaction casts to null, so the command runs outside any transaction.
            return new OdbcCommand(pcCommandText, (OdbcConnection)_Connection, (OdbcTransaction)_Transaction);
        }

        #region Open
        /// <summary>
        /// 打开连接
        /// </summary>
        /// <returns>打开成功返回true</returns>
        public override bool Open()
        {
            // Starts as success and is cleared only in the catch block, so the method returns true
            // exactly when no exception escaped the try block.
            bool lcReVal = true;
            try
            {
                // Only null is rejected here. An empty or malformed string passes this check and
                // fails inside the provider's constructor or Open call instead, where the same
                // catch block reports it.
                if (_ConnectionStr == null)
                {
                    throw new Exception("数据库连接串不能为空!");
                }
                // Each call builds a new connection object from the current _ConnectionStr and
                // stores it in _Connection, so later CreateCommand calls bind to the most recent
                // one.
                _Connection = new OdbcConnection(_ConnectionStr);
                _Connection.Open();
            }
            catch (Exception ex)
            {
                // The stored text is the fixed prefix plus the provider's message. For example, a
                // message "Data source name not found" becomes "OpenConnection    Establishing
                // Connection      \r\n   Data source name not found".
                _ErrorMsg = "OpenConnection    Establishing Connection      \r\n   " + ex.Message;
                // Besides the stored _ErrorMsg, subscribers to the base error event get the same
                // failure as three separate parts: operation, stage and provider message.
                FireDBConnectionError("OpenConnection", "Establishing Connection", ex.Message);
                // The exception is swallowed, so callers have to check the return value or
                // _ErrorMsg. A failed Open does not throw.
                lcReVal = false;
            }
            return lcReVal;
        }
        #endregion
        #region 未实现方法
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="pcSPName">存储过程名称</param>
        /// <param name="poParams">输入参数，参数类型，参数值</param>
        /// <param name="poOutDataSet">输出数据集</param>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams, DataSet poOutDataSet)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 执行存储过程，不带输出参数
        /// </summary>
        /// <param name="pcSPName">存储过程名称</param> 
        /// <param name="poParams">输入参数，参数类型，参数值</param>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary> 更新数据表的结构
        /// </summary>
        public override bool UpateTableSchema(System.Data.DataTable poData, string[] primaryKeys, SchemaActType poActType)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 得到指定数据表的元素集合
        /// </summary>
        public override List<string> GetAllFieldsByTableName(string pcTableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 得到指定数据表的主键集合
        /// </summary>
        public override List<string> GetPKsByTableName(string pcTableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 根据表名和字段名获取列对象
        /// </summary>
        public override DataColumn GetDataColumnByColumnName(string pcTableName, string pcColumnName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 获取数据库中的表清单
        /// </summary>
        public  override List<string> GetAllTableNames()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 创建一个连接项目中标识表和字段信息的数据表
        /// </summary>
        public override bool CreateTableColumnsTable()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 更新数据表，数据从Web前端传递过来时，前端的数据库连接已断开，这样构造的数据是空的
        /// 需要单独构造数据表
        /// </summary>
        public override bool UpateData(System.Data.DataTable poData, string[] primaryKeys, DataRowState poState)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 获取分页数据集
        /// </summary>
        /// <param name="pcTableName">表名</param>
        /// <param name="pcPrimaryKey">主键</param>
        /// <param name="pcSelectFieldNames">查询表达的列名</param>
        /// <param name="pcStrWhere">查询条件</param>
        /// <param name="pcOrderBy">排序方式</param>
        /// <param name="piOrderType">排序规则 0为升序，1为降序</param>
        /// <param name="piPageIndex">查询的页索引</param>
        /// <param name="piPageSize">每页面的记录数</param>
        /// <param name="piRowCount">共有多少行数据</param>
        /// <param name="piPageCount">共有多少页数据</param>
        public override DataSet GetPageRecords(string pcTableName, string pcPrimaryKey, string pcSelectFieldNames, string pcStrWhere, string pcOrderBy, int piOrderType, int piPageIndex, int piPageSize, out int piRowCount, out int piPageCount)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
    /// <summary>使用odedb 数据库数据提供
    /// </summary>
    public class DBConnOledb : DBConn
    {
        /// <summary>
        /// 创建对象
        /// </summary>
        public DBConnOledb()
        {
            // Mirrors the ODBC constructor: the OLE DB adapter is stored in the inherited field,
            // and the cast below is needed to attach the OLE DB-typed RowUpdated handler.
            _Adapter = new OleDbDataAdapter();
            ((OleDbDataAdapter)_Adapter).RowUpdated += new OleDbRowUpdatedEventHandler(_Adapter_RowUpdated);
        }
        private void _Adapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            // A null Errors means the row was applied, so successful updates raise no event.
            if (e.Errors != null)
            {
                // Uses the same three-part report as the ODBC handler, so listeners cannot tell
                // which provider raised it from these arguments alone.
                FireDBConnectionError("  RowUpdated  ", e.ToString(), e.Errors.Message);
            }
        }

        #region Open
        /// <summary>
        /// 打开连接
        /// </summary>
        /// <returns>打开成功返回true</returns>
        public override bool Open()
        {
            // Stays true unless the catch block runs, which makes the boolean result the only
            // failure signal returned to the caller.
            bool lcReVal = true;
            try
            {
                if (_ConnectionStr == null)
                {
                    throw new Exception("数据库连接串不能为空!");
                }
                // A fresh OleDbConnection replaces whatever _Connection held before. An empty or
                // unparsable string throws here or at Open, and the catch block below handles it.
                _Connection = new OleDbConnection(_ConnectionStr);
                _Connection.Open();
            }
            catch (Exception ex)
            {
                // The stored error text uses the same layout as the ODBC version: fixed prefix,
                // line break, then the provider's message.
                _ErrorMsg = "OpenConnection    Establishing Connection      \r\n   " + ex.Message;
                FireDBConnectionError("OpenConnection", "Establishing Connection", ex.Message);
                lcReVal = false;
            }           
            return lcReVal;
        }
        /// <summary>
        /// 创建命令
        /// </summary>
        protected override DbCommand CreateCommand(string pcCommandText)
        {      
            // Needs _Connection and _Transaction to be OLE DB objects or null. With no open
            // connection the command is created without one, and with no transaction it runs
            // outside one.
            return new OleDbCommand(pcCommandText, (OleDbConnection)_Connection, (OleDbTransaction)_Transaction);
        }
        #endregion
        #region  未实现方法
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="pcSPName">存储过程名称</param>
        /// <param name="poParams">输入参数，参数类型，参数值</param>
        /// <param name="poOutDataSet">输出数据集</param>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams, DataSet poOutDataSet)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 执行存储过程，不带输出参数
        /// </summary>
        /// <param name="pcSPName">存储过程名称</param> 
        /// <param name="poParams">输入参数，参数类型，参数值</param>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 获取数据库中的表清单
        /// </summary>
        public override List<string> GetAllTableNames()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 得到指定数据表的元素集合
        /// </summary>
        public override List<string> GetAllFieldsByTableName(string pcTableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 得到指定数据表的主键集合
        /// </summary>
        public override List<string> GetPKsByTableName(string pcTableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 根据表名和字段名获取列对象
        /// </summary>
        public override DataColumn GetDataColumnByColumnName(string pcTableName, string pcColumnName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 创建一个连接项目中标识表和字段信息的数据表
        /// </summary>
        public override bool CreateTableColumnsTable()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 更新数据表，数据从Web前端传递过来时，前端的数据库连接已断开，这样构造的数据是空的
        /// 需要单独构造数据表
        /// </summary>
        public override bool UpateData(System.Data.DataTable poData, string[] primaryKeys, DataRowState poState)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 更新数据表的结构
        /// </summary>
        public override bool UpateTableSchema(System.Data.DataTable poData, string[] primaryKeys, SchemaActType poActType)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 获取分页数据集
        /// </summary>
        /// <param name="pcTableName">表名</param>
        /// <param name="pcPrimaryKey">主键</param>
        /// <param name="pcSelectFieldNames">查询表达的列名</param>
        /// <param name="pcStrWhere">查询条件</param>
        /// <param name="pcOrderBy">排序方式</param>
        /// <param name="piOrderType">排序规则 0为升序，1为降序</param>
        /// <param name="piPageIndex">查询的页索引</param>
        /// <param name="piPageSize">每页面的记录数</param>
        /// <param name="piRowCount">共有多少行数据</param>
        /// <param name="piPageCount">共有多少页数据</param>
        public override DataSet GetPageRecords(string pcTableName, string pcPrimaryKey, string pcSelectFieldNames, string pcStrWhere, string pcOrderBy, int piOrderType, int piPageIndex, int piPageSize, out int piRowCount, out int piPageCount)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
