/*
 * Implements the abstract DBConn for SQL Server: the constructor creates one SqlDataAdapter that
 * the query methods reuse, Open builds a SqlConnection from the connection string, and
 * CreateCommand binds each new SqlCommand to that connection and the current transaction. Stored
 * procedures go through ExecuteStoredProc, which turns SqlSPPar items into SqlParameters and
 * writes output values back; GetPageRecords builds on it. Catalog reads share GetCatalogNames, and
 * schema and data changes run through ExcuteSqlTran or BeginTrans and CommitTrans. Failures are
 * caught, kept in _ErrorMsg and raised through FireDBConnectionError instead of thrown, so callers
 * check the returned bool, null or list.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using LorveRel.Data;
using LorveRel.Data.Core;

namespace LorveRel.Data
{
    public class DBConnSql : DBConn
    {

        /// <summary>
        /// Each method that reads through the adapter replaces its SelectCommand before filling, so
        /// the one adapter is shared by every query and calls on one instance must not run at the
        /// same time.
        /// </summary>
        public DBConnSql()
            : base()
        {
            // The RowUpdated handler is attached once, here, so each row error the adapter reports
            // while updating goes to the connection's error event.
            _Adapter = new SqlDataAdapter();
            ((SqlDataAdapter)_Adapter).RowUpdated += new SqlRowUpdatedEventHandler(_Adapter_RowUpdated);
        }

        private void _Adapter_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            // Errors is set only when the update of this row failed, so a successful row raises
            // nothing; the message passed on is the exception's own, with e.ToString() as the
            // detail.
            if (e.Errors != null)//出错时显示的错误信息。
            {
                FireDBConnectionError("  RowUpdated  ", e.ToString(), e.Errors.Message);
            }
        }

        #region implements DBConn Abstract methods

        /// <summary>
        /// Returns true once a new SqlConnection is open; on any failure it stores the message in
        /// _ErrorMsg, raises the error event and returns false, so nothing is thrown to the caller.
        /// </summary>
        public override bool Open()
        {
            bool lReturn = true;
            try
            {
                // Only null is rejected here; an empty or malformed string fails in the
                // SqlConnection constructor or in Open and reaches the same catch.
                if (this._ConnectionStr == null)
                {
                    throw new Exception("数据库连接串不能为空!");
                }

                _Connection = new SqlConnection(this._ConnectionStr);
                _Connection.Open();
            }
            catch (Exception err)
            {
                this._ErrorMsg = err.Message;
                FireDBConnectionError("OpenConnection", "Establishing Connection", err.Message);
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Commands join _Transaction, so those created between BeginTrans and its commit or
        /// rollback run inside that transaction; when _Transaction is null they run on their own.
        /// </summary>
        protected override DbCommand CreateCommand(string pcCommandText)
        {
            return new SqlCommand(pcCommandText, (SqlConnection)_Connection, (SqlTransaction)_Transaction);
        }

        /// <summary>
        /// Runs p_Pagination with eight input and two output parameters, loading its result sets
        /// into a new DataSet. On failure the DataSet is null and the counts come from the values
        /// prefilled here, because ExecuteStoredProc copies outputs back only after a successful
        /// run.
        /// </summary>
        public override DataSet GetPageRecords(string pcTableName, string pcPrimaryKey, string pcSelectFieldNames,
            string pcStrWhere, string pcOrderBy, int piOrderType, int piPageIndex, int piPageSize,
            out int piRowCount, out int piPageCount)
        {
            // Names are given without "@" because ExecuteStoredProc adds the prefix, and RowCount
            // and PageCount are read back by these names.
            IdCollection lPars = new IdCollection();
            SqlSPPar lSPPar = new SqlSPPar("TableName", SqlDbType.VarChar);
            // Lengths are set only on the text parameters; the Int ones keep ParaLength 0, for
            // which ExecuteStoredProc sets no Size.
            lSPPar.ParaLength = 500;
            lSPPar.ParameterValue = pcTableName;
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("PrimaryKey", SqlDbType.VarChar);
            lSPPar.ParaLength = 100;
            lSPPar.ParameterValue = pcPrimaryKey;
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("SelectFieldNames", SqlDbType.VarChar);
            lSPPar.ParaLength = 2000;
            lSPPar.ParameterValue = pcSelectFieldNames;
            lPars.Add(lSPPar);

            // StrWhere alone is NVarChar, so the filter text reaches the procedure as Unicode
            // rather than through the database code page.
            lSPPar = new SqlSPPar("StrWhere", SqlDbType.NVarChar);
            lSPPar.ParaLength = 2000;
            lSPPar.ParameterValue = pcStrWhere;
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("OrderBy", SqlDbType.VarChar);
            lSPPar.ParaLength = 2000;
            lSPPar.ParameterValue = pcOrderBy;
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("OrderType", SqlDbType.Int);
            // Integers travel as strings in SqlSPPar, e.g. page index 3 becomes "3" here, and
            // SqlClient converts the string back to int when the command runs.
            lSPPar.ParameterValue = piOrderType.ToString();
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("PageIndex", SqlDbType.Int);
            lSPPar.ParameterValue = piPageIndex.ToString();
            lPars.Add(lSPPar);

            lSPPar = new SqlSPPar("PageSize", SqlDbType.Int);
            lSPPar.ParameterValue = piPageSize.ToString();
            lPars.Add(lSPPar);

            piRowCount = 0;
            lSPPar = new SqlSPPar("RowCount", SqlDbType.Int);
            // Output parameters get no Value in ExecuteStoredProc, so this string is not sent; it
            // is what gets read back if the call fails.
            lSPPar.ParameterValue = piRowCount.ToString();
            lSPPar.IsOutput = true;
            lPars.Add(lSPPar);

            piPageCount = 0;
            lSPPar = new SqlSPPar("PageCount", SqlDbType.Int);
            lSPPar.ParameterValue = piPageCount.ToString();
            lSPPar.IsOutput = true;
            lPars.Add(lSPPar);

            DataSet lDsReturn = new DataSet();
            // Null tells the caller the procedure failed; the reason is in _ErrorMsg.
            if (!ExecuteStoredProc("p_Pagination", lPars, lDsReturn)) lDsReturn = null;

            // The lookups use the names without "@", matching the keys ExecuteStoredProc strips
            // its parameter names to before copying outputs back.
            piRowCount = Utils.ValI(((SqlSPPar)lPars["RowCount"]).ParameterValue);
            piPageCount = Utils.ValI(((SqlSPPar)lPars["PageCount"]).ParameterValue);

            return lDsReturn;
        }

        /// <summary>
        /// Fill executes the procedure and adds each result set it returns to poOutDataSet as a
        /// table, and the output values are copied back afterwards; true is returned only when all
        /// of this finished.
        /// </summary>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams, DataSet poOutDataSet)
        {
            FireDBConnAction("ExecuteStoredProc", pcSPName);
            DbCommand _cmd = null;
            bool lReturn = false;
            // Without a connection the method returns false without raising an error or setting
            // _ErrorMsg, though the action event has already fired.
            if (_Connection != null)
            {
                try
                {
                    _cmd = CreateCommand(pcSPName);
                    _cmd.CommandType = CommandType.StoredProcedure;

                    // Each item is cast to SqlSPPar; an item of another type throws
                    // InvalidCastException, which the catch turns into a false result.
                    foreach (SqlSPPar lPar in poParams)
                    {
                        // The "@" is added here, e.g. "PageIndex" becomes "@PageIndex", so names
                        // in the collection must not carry it themselves.
                        SqlParameter lSPPar = new SqlParameter("@" + lPar.ParameterName.Trim(), lPar.ParameterType);

                        if (lPar.IsOutput)
                        {
                            lSPPar.Direction = ParameterDirection.Output;
                            // Output parameters send no value. A variable-length output such as
                            // varchar needs a ParaLength above 0, since SqlClient requires a size
                            // for it, while fixed types like Int need none.
                            if(lPar.ParaLength>0)
                            {
                                lSPPar.Size = lPar.ParaLength;
                            }
                        }
                        else
                        {
                            lSPPar.Direction = ParameterDirection.Input;
                            // Input values are always strings; SqlClient converts them to
                            // ParameterType at execution, and a string that does not convert makes
                            // the call fail.
                            lSPPar.Value = lPar.ParameterValue;
                            if (lPar.ParaLength > 0)
                            {
                                lSPPar.Size = lPar.ParaLength;
                            }
                        }

                        _cmd.Parameters.Add(lSPPar);
                    }

                    // The adapter leaves the already open connection open after Fill, since it
                    // only opens and closes connections it finds closed.
                    _Adapter.SelectCommand = _cmd;

                    _Adapter.Fill(poOutDataSet);

                    // Output values are read only after Fill returns, because SQL Server sends
                    // them after the result sets.
                    foreach (SqlParameter lPar in _cmd.Parameters)
                    {
                        if (lPar.Direction == ParameterDirection.Output)
                        {
                            // Stripping the prefix gives back the caller's key, e.g. "@RowCount"
                            // to "RowCount"; outputs whose key is missing or whose entry is not a
                            // SqlSPPar are skipped.
                            string lcParName = lPar.ParameterName.TrimStart(new char[] { '@' });
                            if (poParams[lcParName] != null)
                            {
                                if (poParams[lcParName] is SqlSPPar)
                                {
                                    ((SqlSPPar)poParams[lcParName]).ParameterValue = lPar.Value.ToString();
                                }
                            }
                        }
                    }

                    lReturn = true;
                }
                catch (Exception err)
                {
                    // Any exception, from a failed conversion or from the database, leaves the
                    // output entries as they were and returns false.
                    this._ErrorMsg = err.Message;

                    FireDBConnectionError("ExecuteStoredProc", pcSPName, err.Message);
                }
                finally
                {
                    // Only the command is disposed; the connection and the adapter stay for later
                    // calls.
                    if (_cmd != null) _cmd.Dispose();
                }
            }
            return lReturn;
        }

        /// <summary>
        /// Same parameter mapping and copy-back as the overload above, but run with
        /// ExecuteNonQuery, so any rows the procedure selects are discarded and only outputs and
        /// the bool reach the caller.
        /// </summary>
        public override bool ExecuteStoredProc(string pcSPName, IdCollection poParams)
        {
            FireDBConnAction("ExecuteStoredProc", pcSPName);
            DbCommand _cmd = null;
            bool lReturn = false;
            if (_Connection != null)
            {
                try
                {
                    _cmd = CreateCommand(pcSPName);
                    _cmd.CommandType = CommandType.StoredProcedure;

                    foreach (SqlSPPar lPar in poParams)
                    {
                        SqlParameter lSPPar = new SqlParameter("@" + lPar.ParameterName.Trim(), lPar.ParameterType);

                        if (lPar.IsOutput)
                        {
                            lSPPar.Direction = ParameterDirection.Output;
                            if (lPar.ParaLength > 0)
                            {
                                lSPPar.Size = lPar.ParaLength;
                            }
                        }
                        else
                        {
                            lSPPar.Direction = ParameterDirection.Input;
                            lSPPar.Value = lPar.ParameterValue;
                            if (lPar.ParaLength > 0)
                            {
                                lSPPar.Size = lPar.ParaLength;
                            }
                        }

                        _cmd.Parameters.Add(lSPPar);
                    }

                    // Output parameters hold their values once ExecuteNonQuery has returned.
                    _cmd.ExecuteNonQuery();

                    foreach (SqlParameter lPar in _cmd.Parameters)
                    {
                        if (lPar.Direction == ParameterDirection.Output)
                        {
                            string lcParName = lPar.ParameterName.TrimStart(new char[] { '@' });
                            if (poParams[lcParName] != null)
                            {
                                if (poParams[lcParName] is SqlSPPar)
                                {
                                    ((SqlSPPar)poParams[lcParName]).ParameterValue = lPar.Value.ToString();
                                }
                            }
                        }
                    }

                    lReturn = true;
                }
                catch (Exception err)
                {
                    this._ErrorMsg = err.Message;

                    FireDBConnectionError("ExecuteStoredProc", pcSPName, err.Message);
                }
                finally
                {
                    if (_cmd != null) _cmd.Dispose();
                }
            }
            return lReturn;
        }
        /// <summary>
        /// 取得所有的表名
        /// </summary>
        /// <returns></returns>
        public override List<string> GetAllTableNames()
        {
            // xtype 'U' picks user tables; no @TableName is bound because the query has none.
            return GetCatalogNames(" select name from dbo.sysobjects where xtype='U' order by name ", null);
        }

        /// <summary>
        /// 取得给定表的所有字段清单
        /// </summary>
        /// <param name="pcTableName"></param>
        /// <returns></returns>
        public override List<string> GetAllFieldsByTableName(string pcTableName)
        {
            // object_id resolves the name in the current database, so an unknown table gives a
            // NULL id and an empty list; colorder returns the columns in their defined order.
            return GetCatalogNames(" select name from dbo.syscolumns where id=object_id(@TableName) order by colorder ", pcTableName);
        }

        public override List<string> GetPKsByTableName(string pcTableName)
        {
            // ORDINAL_POSITION returns a composite key's columns in declared order, and a table
            // without a primary key gives an empty list. Only TABLE_NAME is matched, so same-named
            // tables in other schemas add their key columns too.
            return GetCatalogNames(" select k.COLUMN_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS c"
                + " inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE k on k.CONSTRAINT_NAME=c.CONSTRAINT_NAME and k.TABLE_NAME=c.TABLE_NAME"
                + " where c.CONSTRAINT_TYPE='PRIMARY KEY' and c.TABLE_NAME=@TableName order by k.ORDINAL_POSITION ", pcTableName);
        }
       
        /// <summary>
        /// 根据给定的表名，字段名，取得其DataColumn对象
        /// </summary>
        /// <param name="pcTableName">表名</param>
        /// <param name="pcColumnName">字段名</param>
        /// <returns></returns>
        public override DataColumn GetDataColumnByColumnName(string pcTableName, string pcColumnName)
        {
            // The names are identifiers here, not values, so they are bracketed with any ']'
            // doubled. The query returns no rows; FillSchema reads only the column's schema.
            string lcSql = " select [" + pcColumnName.Replace("]", "]]") + "] from [" + pcTableName.Replace("]", "]]") + "] where 1=0 ";
            FireDBConnAction("GetDataColumnByColumnName", lcSql);
            DataColumn loReturn = null;
            if (_Connection != null)
            {
                try
                {
                    _Adapter.SelectCommand = CreateCommand(lcSql);
                    DataTable loTable = new DataTable(pcTableName);
                    // SchemaType.Source keeps the names and types as the database reports them,
                    // without any table mappings of the adapter.
                    _Adapter.FillSchema(loTable, SchemaType.Source);
                    // The column is looked up by name; a name not found gives null, as does any
                    // exception above.
                    loReturn = loTable.Columns[pcColumnName];
                }
                catch (Exception err)
                {
                    this._ErrorMsg = err.Message;
                    FireDBConnectionError("GetDataColumnByColumnName", lcSql, err.Message);
                }
            }
            return loReturn;
        }

        /// <summary>
        /// Runs a catalog query, with pcTableName as the value of @TableName when it is given,
        /// and returns the first column of every row. A failure gives an empty list.
        /// </summary>
        private List<string> GetCatalogNames(string pcSql, string pcTableName)
        {
            FireDBConnAction("GetCatalogNames", pcSql);
            List<string> llReturn = new List<string>();
            if (_Connection != null)
            {
                try
                {
                    // The cast holds because CreateCommand here always returns a SqlCommand.
                    SqlCommand loCommand = (SqlCommand)CreateCommand(pcSql);
                    if (pcTableName != null)
                    {
                        // NVarChar(128) matches the length of SQL Server object names.
                        loCommand.Parameters.Add("@TableName", SqlDbType.NVarChar, 128).Value = pcTableName;
                    }
                    _Adapter.SelectCommand = loCommand;
                    DataTable loTable = new DataTable();
                    _Adapter.Fill(loTable);
                    // An empty result gives an empty list, the same as a failure; the two differ
                    // only in the error event and _ErrorMsg.
                    foreach (DataRow loRow in loTable.Rows)
                    {
                        llReturn.Add(loRow[0].ToString());
                    }
                }
                catch (Exception err)
                {
                    this._ErrorMsg = err.Message;
                    FireDBConnectionError("GetCatalogNames", pcSql, err.Message);
                }
            }
            return llReturn;
        }
        /// <summary>
        /// 检查指定的存储过程是否已存在
        /// </summary>
        /// <param name="pcProcedureName"></param>
        /// <returns></returns>
        public bool IsProcedureExist(string pcProcedureName)
        {
            // The name is embedded as a literal with each quote doubled, e.g. a'b becomes 'a''b';
            // null is searched as an empty name, and xtype 'P' picks stored procedures.
            string lcSql = " select *  from dbo.sysobjects where xtype='P' and name='" + (pcProcedureName ?? "").Replace("'", "''") + "' ";

            snQuery lQuery = OpenQuery(lcSql);
            // Exactly one row counts as existing; two procedures of that name in different schemas
            // give two rows and so false, as does a failed query.
            if (lQuery != null && lQuery.IsOpened && lQuery.RecCount == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 创建获取产生表字段的存储过程
        /// </summary>
        /// <returns></returns>
        public bool CreateTableColumnsProcedure()
        {
            // ALTER is used when the procedure exists and CREATE otherwise, so the call can be
            // repeated. The procedure reads a table's column metadata into #T, replaces that
            // table's rows in TableColumns and returns them. Width is capped at 30 and halved for
            // nchar and nvarchar, whose length is in bytes: nvarchar(10) has length 20 and gets
            // Width 10, nvarchar(100) has length 200 and gets 30; CharNum is then halved too, 20
            // becoming 10.
            string lcSql = (IsProcedureExist("sp_UpdateTableColumns_2005") ? " ALTER " : " CREATE ") + "  PROCEDURE [dbo].[sp_UpdateTableColumns_2005]\r\n                                        @TableId varchar(50)\r\n                                        as\r\n                                        SELECT   \r\n\t\t                                        TableId\t\t =  D.NAME ,-- =  CASE  WHEN  A.COLORDER=1  THEN  D.NAME  ELSE  ' '  END, \r\n\t\t                                        TableDesc\t =  F.VALUE ,--=  CASE  WHEN  A.COLORDER=1  THEN  ISNULL(F.VALUE,' ')  ELSE  ' '  END,  \r\n\t\t                                        Sequence     =  A.COLORDER, \r\n\t\t                                        ColumnId     =  A.NAME, \r\n\t\t                                        AutoGen      =  CASE  WHEN  COLUMNPROPERTY(  A.ID,A.NAME,'ISIDENTITY')=1  THEN  'Y'ELSE  'N'  END, \r\n\t\t                                        PrimaryKey   =  CASE  WHEN  EXISTS(Select  1  FROM  SYSOBJECTS  Where  XTYPE='PK'  AND  PARENT_OBJ=A.ID  AND  NAME  IN  ( \r\n\t\t\t\t\t\t\t\t\t\t                                        SELECT  NAME  FROM  SYSINDEXES  Where  INDID  IN( \r\n\t\t\t\t\t\t\t\t\t\t                                        SELECT  INDID  FROM  SYSINDEXKEYS  Where  ID  =  A.ID  AND  COLID=A.COLID)))  THEN  'Y'  ELSE  'N'  END, \r\n\t\t                                        DataType     =  B.NAME, \r\n\t\t                                        CharNum\t\t =  A.LENGTH, \r\n\t\t                                        精度\t\t =  COLUMNPROPERTY(A.ID,A.NAME,'PRECISION'), \r\n\t\t                                        小数位数     =  ISNULL(COLUMNPROPERTY(A.ID,A.NAME,'SCALE'),0), \r\n\t\t                                        AllowNull    =  CASE  WHEN  A.ISNULLABLE=1  THEN  'Y'ELSE  'N'  END, \r\n\t\t                                        DefValue     =  ISNULL(E.TEXT,''), \r\n\t\t                                        ColDesc      =  ISNULL(G.[VALUE],'')    into #T\r\n\r\n                                        FROM   \r\n\r\n                                        SYSCOLUMNS  A \r\n                                        LEFT  JOIN SYSTYPES  B   \r\n                                           ON A.XUSERTYPE=B.XUSERTYPE \r\n                                        INNER  JOIN  SYSOBJECTS  D   \r\n                                           ON A.ID=D.ID    AND  D.XTYPE='U'  AND    D.NAME<>'DTPROPERTIES' and d.name = @TableId \r\n                                        LEFT  JOIN SYSCOMMENTS  E   \r\n                                           ON A.CDEFAULT=E.ID \r\n                                        LEFT  JOIN sys.extended_properties  G   \r\n                                           ON A.ID=G.major_id  AND  A.COLID=G.minor_id     \r\n                                        LEFT  JOIN sys.extended_properties  F   \r\n                                           ON D.ID=F.major_id  AND  F.minor_id=0 \r\n\r\n\r\n                                        delete TableColumns where TableId =@TableId \r\n\r\n                                        insert TableColumns(TableId,IsVisable,Width\r\n\t                                        ,[Sequence],ColumnName,RelationColumns\r\n\t                                        ,ColumnId,DataType,PrimaryKey\r\n\t                                        ,AutoGen,AllowNull,DisplayValue\r\n\t                                        ,CharNum,DefValue,ColDesc)\r\n \t                                        select @TableId,'Y',CASE  WHEN CharNum > 30 THEN 30 ELSE case when dataType='nchar' or dataType='nvarchar' then CharNum/2 else CharNum end  END\r\n\t\t                                        ,Sequence,CAST(ColDesc AS nvarchar(50)),''\r\n\t\t                                        ,CAST(ColumnId AS nvarchar(30)),CAST(DataType AS nvarchar(20)),PrimaryKey\r\n\t\t                                        ,AutoGen,AllowNull,''\r\n\t\t                                        ,CharNum,DefValue,CAST(ColDesc AS nvarchar(100)) from #t where tableid=@TableId\r\n\r\n                                        drop table #t\r\n                                        update tablecolumns set CharNum = CharNum/2 where (dataType='nchar' or dataType='nvarchar') and tableid =@TableId\r\n                                        select * from TableColumns where tableid =@TableId";
            // For DBVersion "2000" the text is replaced by a script for
            // sp_UpdateTableColumns_2000, which reads descriptions from sysproperties because SQL
            // Server 2000 has no sys.extended_properties, and inserts Sequence 0 with empty
            // ColumnName and RelationColumns and no ColDesc. The 2005 text and its existence check
            // are still built first.
            if (this.DBVersion == "2000")
            {
                lcSql = (IsProcedureExist("sp_UpdateTableColumns_2000") ? " ALTER " : " CREATE ") + "   PROCEDURE [dbo].[sp_UpdateTableColumns_2000]\r\n                                            @TableId varchar(50)\r\n                                            AS\r\n\t                                            SELECT \r\n                                                                               a.name ColumnId, \r\n                                                                               (case when COLUMNPROPERTY( a.id,a.name,'IsIdentity')=1 then 'Y'else 'N' end) AutoGen, \r\n                                                                               (case when (SELECT count(*) \r\n                                                                               FROM sysobjects \r\n                                                                               WHERE (name in \r\n                                                                                         (SELECT name \r\n                                                                                        FROM sysindexes \r\n                                                                                        WHERE (id = a.id) AND (indid in \r\n                                                                                                  (SELECT indid \r\n                                                                                                 FROM sysindexkeys \r\n                                                                                                 WHERE (id = a.id) AND (colid in \r\n                                                                                                           (SELECT colid \r\n                                                                                                          FROM syscolumns \r\n                                                                                                          WHERE (id = a.id) AND (name = a.name))))))) AND \r\n                                                                                      (xtype = 'PK'))>0 then 'Y' else 'N' end) PrimaryKey, \r\n                                                                               b.name DataType, \r\n                                                                               a.length CharNum, \r\n                                                                               COLUMNPROPERTY(a.id,a.name,'PRECISION') as Length, \r\n                                                                               isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0) as DotNum, \r\n                                                                               (case when a.isnullable=1 then 'Y'else 'N' end) AllowNull, \r\n                                                                               isnull(e.text,'') DefValue, \r\n                                                                               isnull(g.[value],'') AS ColDesc    into #T\r\n                                                                         FROM  syscolumns  a left join systypes b  \r\n                                                                         on  a.xtype=b.xusertype \r\n                                                                         inner join sysobjects d \r\n                                                                         on a.id=d.id  and  d.xtype='U' and  d.name<>'dtproperties' and d.name = @TableId \r\n                                                                         left join syscomments e \r\n                                                                         on a.cdefault=e.id \r\n                                                                         left join sysproperties g \r\n                                                                         on a.id=g.id AND a.colid = g.smallid \r\n                                                                         order by a.id,a.colorder\r\n\r\n                                            delete TableColumns where TableId =@TableId \r\n\r\n                                            insert TableColumns(TableId,IsVisable,Width\r\n\t                                            ,[Sequence],ColumnName,RelationColumns\r\n\t                                            ,ColumnId,DataType,PrimaryKey\r\n\t                                            ,AutoGen,AllowNull\r\n\t                                            ,CharNum,DefValue)\r\n \t                                            select @TableId,'Y',CASE  WHEN CharNum > 30 THEN 30 ELSE (case when dataType='nchar' or dataType='nvarchar' then CharNum/2 else CharNum end) END\r\n\t\t                                            ,0,'',''\r\n\t\t                                            , ColumnId,DataType,PrimaryKey\r\n\t\t                                            , AutoGen,AllowNull\r\n\t\t                                            ,CharNum,DefValue from #t\r\n                                            \t\r\n                                            drop table #t\r\n\r\n                                            update tablecolumns set CharNum = CharNum/2 where (dataType='nchar' or dataType='nvarchar') and tableid =@TableId\r\n\r\n                                            select * from TableColumns where tableid =@TableId\r\n                                            ";
            }


            // Only the procedure is created or altered here; TableColumns is filled when the
            // procedure is later executed.
            return ExcuteSqlTran(lcSql);
        }
        /// <summary>
        /// 判断并创建元数据表[TableColumns]
        /// </summary>
        /// <returns></returns>
        public override bool CreateTableColumnsTable()
        {
            // The columns that sp_UpdateTableColumns_2005 and _2000 insert and read: Y/N flags,
            // numbers for Width, Sequence and CharNum, and texts at the lengths of their CASTs.
            string lcSql = " if not exists (select * from dbo.sysobjects where xtype='U' and name='TableColumns') "
                + " create table [dbo].[TableColumns] ([TableId] varchar(50) not null, [IsVisable] char(1) null,"
                + " [Width] int null, [Sequence] int null, [ColumnName] nvarchar(50) null, [RelationColumns] nvarchar(100) null,"
                + " [ColumnId] nvarchar(30) null, [DataType] nvarchar(20) null, [PrimaryKey] char(1) null,"
                + " [AutoGen] char(1) null, [AllowNull] char(1) null, [DisplayValue] nvarchar(100) null,"
                + " [CharNum] int null, [DefValue] nvarchar(4000) null, [ColDesc] nvarchar(100) null) ";
            
            // Running this again once the table exists changes nothing, and an existing
            // TableColumns with other columns is kept as it is.
            return ExcuteSqlTran(lcSql);
        }

        /// <summary>
        /// 更新数据表的结构
        /// </summary>
        public override bool UpateTableSchema(DataTable poData, string[] primaryKeys, SchemaActType poActType)
        {
            // The statement is built from a schema copy, so the caller's table and rows are left
            // as they are; the named columns, when given, become its primary key.
            DataTable loSchema = poData.Clone();
            // Without key names the clone keeps whatever primary key poData already had, since
            // Clone copies constraints.
            if (primaryKeys != null && primaryKeys.Length > 0)
            {
                DataColumn[] laKeys = new DataColumn[primaryKeys.Length];
                for (int i = 0; i < primaryKeys.Length; i++)
                {
                    // Keys are matched through Columns by name, so each entry must name a column
                    // of poData.
                    laKeys[i] = loSchema.Columns[primaryKeys[i]];
                }
                loSchema.PrimaryKey = laKeys;
            }
            // ActType lines up with SchemaActType value for value.
            return ExcuteSqlTran(SqlTableCreator.GetCreateFromDataTableSQL(poData.TableName, loSchema, (ActType)poActType));
        }

        /// <summary>
        /// 更新数据表，数据从Web前端传递过来时，前端的数据库连接已断开，这样构造的数据是空的
        /// 需要单独构造数据表
        /// </summary>
        public override bool UpateData(DataTable poData, string[] primaryKeys, DataRowState poState)
        {
            // Every row is written as poState says, whatever its own RowState: Added inserts all
            // columns, Modified updates the other columns where the key columns match, Deleted
            // deletes where they match. All rows go in one transaction, values as parameters.
            FireDBConnAction("UpateData", poData.TableName);
            bool lReturn = false;
            // When there is no connection or BeginTrans fails, nothing runs and false is returned.
            if (_Connection != null && BeginTrans())
            {
                // The statement depends on the columns alone; each row only binds its values.
                List<string> llKeys = new List<string>(primaryKeys ?? new string[0]);
                // Table and column names are bracketed with any ']' doubled, so they are treated
                // as identifiers.
                string lcTable = "[" + poData.TableName.Replace("]", "]]") + "]";
                string lcFields = "", lcValues = "", lcSet = "", lcWhere = "", lcSql = "";
                foreach (DataColumn loColumn in poData.Columns)
                {
                    string lcField = "[" + loColumn.ColumnName.Replace("]", "]]") + "]";
                    // Parameters are named by ordinal, e.g. the third column is @p2. With columns
                    // Id and Name and key Id, Added gives insert into [T] ([Id],[Name]) values
                    // (@p0,@p1), Modified gives update [T] set [Name]=@p1 where [Id]=@p0, and
                    // Deleted gives delete from [T] where [Id]=@p0.
                    string lcPar = "@p" + loColumn.Ordinal;
                    lcFields += (lcFields == "" ? "" : ",") + lcField;
                    lcValues += (lcValues == "" ? "" : ",") + lcPar;
                    // Key names match column names case-sensitively; a key in other casing lands
                    // in the set list instead of the where clause.
                    if (llKeys.Contains(loColumn.ColumnName))
                    {
                        lcWhere += (lcWhere == "" ? "" : " and ") + lcField + "=" + lcPar;
                    }
                    else
                    {
                        lcSet += (lcSet == "" ? "" : ",") + lcField + "=" + lcPar;
                    }
                }
                // With no matching key columns lcWhere stays empty, so an update or delete
                // statement cannot be parsed and the first row fails and rolls back.
                switch (poState)
                {
                    case DataRowState.Added:
                        lcSql = " insert into " + lcTable + " (" + lcFields + ") values (" + lcValues + ") ";
                        break;
                    case DataRowState.Modified:
                        lcSql = " update " + lcTable + " set " + lcSet + " where " + lcWhere;
                        break;
                    case DataRowState.Deleted:
                        lcSql = " delete from " + lcTable + " where " + lcWhere;
                        break;
                }
                try
                {
                    // Rows are read through their current values, so a row whose own RowState is
                    // Deleted cannot be read; it throws and the whole batch is rolled back.
                    foreach (DataRow loRow in poData.Rows)
                    {
                        using (SqlCommand loCommand = (SqlCommand)CreateCommand(lcSql))
                        {
                            foreach (DataColumn loColumn in poData.Columns)
                            {
                                // Every column is bound, even those the statement does not use,
                                // such as non-key columns in a delete; AddWithValue infers each
                                // type from the value, and DBNull passes as NULL.
                                loCommand.Parameters.AddWithValue("@p" + loColumn.Ordinal, loRow[loColumn]);
                            }
                            // CommandTimeout comes from the base connection and applies to each
                            // row's statement separately.
                            loCommand.CommandTimeout = CommandTimeout;
                            loCommand.ExecuteNonQuery();
                        }
                    }
                    // True only if every row ran and the commit succeeded.
                    lReturn = CommitTrans();
                }
                catch (Exception err)
                {
                    this._ErrorMsg = err.Message;
                    FireDBConnectionError("UpateData", poData.TableName, err.Message);
                    // The first failing row stops the loop, and the rollback undoes the rows
                    // already written.
                    RollbackTrans();
                }
            }
            return lReturn;
        }

        #endregion
    }
}
