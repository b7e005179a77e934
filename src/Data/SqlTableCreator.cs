/*
 * Generates SQL Server T-SQL, such as bracketed names, sys.objects existence checks, NVARCHAR and
 * clustered primary keys, and runs it through the supplied DBConn. Table definitions come from one
 * of two sources: a schema table whose rows each describe a column (ColumnName, DataType,
 * ColumnSize, NumericPrecision, NumericScale, with optional IsKey and IsHidden), or an ordinary
 * DataTable's own columns. Both paths map .NET types to SQL types through the SQLGetType
 * overloads. InsertData turns each row into literal INSERT text, with an optional DELETE, and
 * sends it in batches through ExcuteSqlTran. The _tableName field is shared state: each Create
 * call overwrites it whenever the source table has a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
namespace LorveRel.Data
{
    /// <summary> 该类用来根据数据表结构生成建表语法，并使用数据库连接将表建立到数据库中，
    /// 也可以将数据表中的数据分批插入到数据库中
    /// </summary>
    [Obsolete("类已经停用，此类及涉及到的方法转移到相应的DBConn类中")]
    public  class SqlTableCreator
    {
        /// <summary>
        /// Create and CreateFromDataTable check that this connection exists and is open before
        /// running SQL. InsertData calls it directly, so it must be assigned and open before
        /// inserting.
        /// </summary>
        private DBConn _DbConn;
        /// <summary>
        /// Used as the target only when the schema passed to Create has an empty TableName. A
        /// non-empty schema name overwrites the value set through DestinationTableName.
        /// </summary>
        private string _tableName;
        /// <summary>
        /// 连接对象
        /// </summary>
        public DBConn DbConn
        {
            set { _DbConn = value; }
            get { return _DbConn; }
        }
        /// <summary>
        /// 数据表名
        /// </summary>
        public string DestinationTableName
        {
            set { _tableName = value; }
            get { return _tableName; }
        }

        /// <summary>
        /// With this constructor DbConn stays null until it is assigned, and until then both Create
        /// methods build their SQL but return false.
        /// </summary>
        public SqlTableCreator()
        {

        }
        public SqlTableCreator(DBConn poDBConn)
        {
            _DbConn = poDBConn;
        }
        #region 根据数据表结构创建表
        /// <summary>
        /// 根据数据表结构创建表
        /// </summary>
        public bool Create(DataTable schema, ActType poActType)
        {
            // Passing null keys makes GetCreateSQL fall back to the IsKey flags in the schema
            // rows.
            return Create(schema, null, poActType);
        }
        /// <summary>
        /// 根据数据表结构创建表
        /// </summary>
        public bool Create(DataTable schema, int numKeys, ActType poActType)
        {
            // Treats the first numKeys schema rows as the key columns. For example, numKeys = 2
            // gives {0, 1}, so the first two described columns form the primary key, and 0 gives
            // an empty array, which also falls back to IsKey. A negative count throws when the
            // array is allocated.
            int[] primaryKeys = new int[numKeys];
            for (int i = 0; i < numKeys; ++i)
                primaryKeys[i] = i;

            return Create(schema, primaryKeys, poActType);
        }
        /// <summary>
        /// 根据数据表结构创建表
        /// </summary>
        public bool Create(DataTable schema, int[] primaryKeys, ActType poActType)
        {
            // The schema's own name wins over DestinationTableName, and the chosen name is kept
            // for later calls.
            if (!String.IsNullOrEmpty(schema.TableName))
            {
                _tableName = schema.TableName;
            }
            // The statement is always generated, even when it is not executed. Type-mapping errors
            // from SQLGetType therefore surface here regardless of the connection state.
            string cmdText = GetCreateSQL(_tableName, schema, primaryKeys, poActType);
            // A missing or closed connection yields false without executing anything. The same
            // false is returned when ExcuteSqlTran reports failure.
            if (DbConn != null && DbConn.IsOpened)
            {
                return DbConn.ExcuteSqlTran(cmdText);
            }
            return false;
        }
        /// <summary>
        /// 根据数据表结构创建表
        /// </summary>
        public bool CreateFromDataTable(DataTable table, ActType poActType)
        {
            if (!String.IsNullOrEmpty(table.TableName))
            {
                _tableName = table.TableName;
            }
            // Reads column definitions from table.Columns and table.PrimaryKey rather than from
            // schema rows.
            string cmdText = GetCreateFromDataTableSQL(_tableName, table, poActType);
            if (DbConn != null && DbConn.IsOpened)
            {
                return DbConn.ExcuteSqlTran(cmdText);
            }
            return false;
        }
        #endregion
        #region 插入数据表
        /// <summary>
        /// 将数据表中的数据插入数据库
        /// </summary>
        public bool InsertData(DataTable poDataTable, bool IsDelete, string primaryKeys, int pageCount)
        {
            // Same as the overload below with no progress callback.
            return InsertData(poDataTable, IsDelete, primaryKeys, pageCount, null);
        }
        /// <summary>
        /// 将数据表中的数据分批插入数据库，并显示进度
        /// </summary>
        public bool InsertData(DataTable poDataTable, bool IsDelete, string primaryKeys, int pageCount, evMainShowMsg poshowMsg)
        {
            // Starts as true for any non-null table and is then ANDed with every batch result. A
            // null table therefore returns false.
            bool pbSucess = poDataTable != null;
            string lcStrfd = "";
            string lcStrVal = "";
            string lcStrKey = "";
            int lncount = 0; //总的数据记录数
            int lncur = 0;//当前数据记录号
            int lnsqlcount = 0;//执行一次生成的数据记录数
            StringBuilder strSql = new StringBuilder();
            List<string> lcPrs = new List<string>();
            if (poDataTable != null && poDataTable.Rows.Count > 0)
            {
                // primaryKeys must be non-null because its Length is read here. An empty string
                // leaves lcPrs empty, which selects whole-table deletion later when IsDelete is
                // set.
                if (primaryKeys.Length > 0)
                {
                    System.Array lcArray = UtilStr.StrToArray(primaryKeys);
                    if (lcArray != null && lcArray.Length > 0)
                    {
                        foreach (string lcItem in lcArray)
                        {
                            lcPrs.Add(lcItem);
                        }
                    }

                }
                lncount = poDataTable.Rows.Count;
                lncur = 0;
                lnsqlcount = 0;
                //构造insert 语句
                foreach (DataRow dr in poDataTable.Rows)
                {
                    lcStrfd = "";
                    lcStrVal = "";
                    lcStrKey = "";
                    foreach (DataColumn dc in poDataTable.Columns)
                    {
                        // The column list is rebuilt for every row, but it comes out the same each
                        // time because it depends only on poDataTable.Columns.
                        lcStrfd += (lcStrfd == "" ? "" : ",") + dc.ColumnName;
                        //空值插入NULL
                        if (dr.IsNull(dc))
                        {
                            lcStrVal += (lcStrVal == "" ? "" : ",") + "NULL";
                        }
                        //对数值型进行判读
                        else if (isNum(dc.DataType))
                        {
                            // Invariant culture keeps the decimal point a '.', so 3.5 is written
                            // as 3.5 even under locales that format it as 3,5. Only the six types
                            // accepted by isNum take this unquoted path.
                            string val = Convert.ToString(dr[dc], System.Globalization.CultureInfo.InvariantCulture);
                            lcStrVal += (lcStrVal == "" ? "" : ",") + val;
                        }
                        else
                        {
                            // Every other type is written as a quoted string, with embedded single
                            // quotes doubled: it's becomes 'it''s'.
                            lcStrVal += (lcStrVal == "" ? "" : ",") + "'" + UtilStr.StrFromObj(dr[dc]).Replace("'", "''") + "'";
                        }
                        //构造主键部分的查询条件
                        if (IsDelete && lcPrs.Contains(dc.ColumnName))
                        {
                            // Each key condition compares the column against a quoted string
                            // literal, and multiple key columns are joined with AND.
                            lcStrKey += (lcStrKey == "" ? "" : " AND ") + dc.ColumnName + "='" + UtilStr.StrFromObj(dr[dc]).Replace("'", "''") + "'";
                        }

                    }
                    //  删除行
                    if (IsDelete && lcStrKey.Length > 0)
                    {
                        // Deleting each row by key before its INSERT lets a re-run replace
                        // existing rows instead of duplicating them.
                        strSql.Append(" DELETE FROM " + poDataTable.TableName + " WHERE " + lcStrKey + " ;  \r\n  ");
                    }
                    //插入行
                    strSql.Append(" INSERT INTO " + poDataTable.TableName + "( ");
                    strSql.Append(lcStrfd);
                    strSql.Append(" )VALUES( ");
                    strSql.Append(lcStrVal);
                    strSql.Append(" ) ; \r\n ");
                    lnsqlcount++;

                    // A pageCount of zero or less never fires here, so all rows collect in strSql
                    // and go out in the single remainder call at the end.
                    if (lnsqlcount == pageCount && pageCount > 0)//分批提交
                    {
                        //如果计划先删除整表，只在第一批删除；任何一批失败都返回false
                        if (IsDelete && lcPrs.Count == 0 && lncur == 0)
                        {
                            // For example, 250 rows with pageCount 100 send batches after rows 100
                            // and 200 and a final batch of 50. Only the first batch is prefixed
                            // with the whole-table DELETE.
                            pbSucess &= DbConn.ExcuteSqlTran(" DELETE FROM  " + poDataTable.TableName + " ; \r\n " + strSql.ToString());
                        }
                        else
                        {
                            pbSucess &= DbConn.ExcuteSqlTran(strSql.ToString());
                        }
                        // Advancing lncur past zero is what stops later batches from repeating the
                        // whole-table DELETE. It also feeds the progress count.
                        lncur += lnsqlcount;
                        lnsqlcount = 0;
                        // Clearing the builder after each send keeps every batch limited to its
                        // own pageCount rows.
                        strSql.Length = 0;
                        strSql.Capacity = 0;
                        //显示当前的进度
                        if (poshowMsg != null)
                        {
                            // Reports committed rows against the total, for example "100/250" with
                            // a total of 250.
                            poshowMsg(lncur + "/" + lncount, lncount, " 已更新的数据/总计数据");
                        }

                    }
                }
                // Sends the rows left over after the last full batch. When no full batch ever ran
                // (lncur is 0), this is also where the whole-table DELETE is prefixed.
                if (strSql.Length > 0)//同步剩余的记录数
                {
                    if (IsDelete && lcPrs.Count == 0 && lncur == 0)
                    {
                        pbSucess &= DbConn.ExcuteSqlTran(" DELETE FROM  " + poDataTable.TableName + "; \r\n" + strSql.ToString());
                    }
                    else
                    {
                        pbSucess &= DbConn.ExcuteSqlTran(strSql.ToString());
                    }

                }
            }
            // An empty table counts as success even though no SQL was sent.
            if (poDataTable != null && poDataTable.Rows.Count == 0)
            {
                pbSucess = true;
            }

            return pbSucess;
        }
        #endregion

        #region 执行创建表的构造，返回创建表的语句字符串
        /// <summary> 构造创建表的语句
        /// </summary>
        public static string GetCreateSQL(string tableName, DataTable schema, int[] primaryKeys, ActType poActType)
        {
            // This default prefix remains for ActType values not handled by the switch.
            string sql = "CREATE TABLE [" + tableName + "] (\n";
            //根据操作类型，构建sql语句的前缀
            switch (poActType)
            {
                case ActType.CREATE:
                    sql = "CREATE TABLE [" + tableName + "] (\n";
                    break;
                case ActType.ALTER:
                    sql = "ALTER TABLE [" + tableName + "] ADD \n";
                    break;
                case ActType.DROP:
                    // The existence test on sys.objects with type 'U' limits the drop to user
                    // tables. DROP returns at once without reading any columns.
                    sql = " IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + tableName + "]') AND type in (N'U')) \r\n";
                    sql += " DROP TABLE [" + tableName + "] \r\n";
                    return sql;
                case ActType.DROPCREATE:
                    sql = " IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + tableName + "]') AND type in (N'U')) \r\n";
                    sql += " DROP TABLE [" + tableName + "] \r\n";
                    sql += " CREATE TABLE [" + tableName + "] (\n";
                    break;
            }

            //从结构表生成表示表结构的sql语句
            foreach (DataRow row in schema.Rows)
            {

                // Hidden rows are skipped only when the schema has an IsHidden column. Without
                // that column, every row becomes a table column.
                if (!schema.Columns.Contains("IsHidden") || ((bool)row["IsHidden"] == false))
                {
                    //生成列并加上其属性，允许不允许为空
                    sql += row["ColumnName"].ToString() + " " + SQLGetType(row) + ",\n";
                }


            }
            // Removes every trailing comma and newline, so the last column definition ends cleanly
            // before the key clause or closing parenthesis.
            sql = sql.TrimEnd(new[] { ',', '\n' }) + "\n";

            //生成主键的sql语句
            string pk = "CONSTRAINT PK_" + tableName + " PRIMARY KEY CLUSTERED (";
            // Explicit key indexes take precedence, and the IsKey flags are used only when none
            // are given.
            bool havepks = primaryKeys != null && primaryKeys.Length > 0;
            if (havepks)
            {
                foreach (int pkidx in primaryKeys)
                {
                    // Each index selects a schema row, so its ColumnName becomes a key column. An
                    // index outside the row range throws.
                    pk = pk + schema.Rows[pkidx]["ColumnName"].ToString() + ", ";
                }
            }
            else
            {
                // An empty result leaves havepks false, so no CONSTRAINT clause is added.
                string pkstr = string.Join(", ", GetPrimaryKeys(schema));
                pk = pk + pkstr;
                havepks = pkstr.Length > 0;
            }
            // Turns the trailing ", " into the closing parenthesis: "(Id, Code, " becomes "(Id,
            // Code)\n".
            pk = pk.TrimEnd(new[] { ',', ' ', '\n' }) + ")\n";
            if (havepks)
            {
                sql += pk;
            }
            //ALTER TABLE ... ADD 的列清单不加括号
            sql = sql + (poActType == ActType.ALTER ? "" : ")");
            return sql;
        }
        /// <summary> 根据数据表结构构造创建表的语句
        /// </summary>
        public static string GetCreateFromDataTableSQL(string tableName, DataTable table, ActType poActType)
        {
            string sql = "CREATE TABLE [" + tableName + "] (\n";
            //根据操作类型，构建sql语句的前缀
            switch (poActType)
            {
                case ActType.CREATE:
                    sql = "CREATE TABLE [" + tableName + "] (\n";
                    break;
                case ActType.ALTER:
                    sql = "ALTER TABLE [" + tableName + "] ADD \n";
                    break;
                case ActType.DROP:
                    sql = " IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + tableName + "]') AND type in (N'U')) \r\n";
                    sql += "DROP TABLE [" + tableName + "] ";
                    return sql;
                case ActType.DROPCREATE:
                    sql = " IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + tableName + "]') AND type in (N'U')) \r\n";
                    sql += "DROP TABLE [" + tableName + "] \r\n";
                    sql += "CREATE TABLE [" + tableName + "] (\n"; break;
            }

            //生成表示表结构的sql语句
            foreach (DataColumn col in table.Columns)
            {

                //生成列并加上其属性，允许不允许为空
                string sqlType = SQLGetType(col);
                // Column names are bracketed here, unlike GetCreateSQL, which writes schema
                // ColumnName values unbracketed.
                sql = sql + "[" + col.ColumnName + "] " + sqlType + ",\n";

            }
            sql = sql.TrimEnd(new[] { ',', '\n' }) + "\n";


            //生成主键的sql语句
            if (table.PrimaryKey.Length > 0)
            {
                // The key comes only from table.PrimaryKey. A table without a primary key produces
                // no constraint.
                sql = sql + "CONSTRAINT [PK_" + tableName + "] PRIMARY KEY CLUSTERED (";
                foreach (DataColumn col in table.PrimaryKey)
                {
                    sql = sql + "[" + col.ColumnName + "],";
                }
                // 生成主键部分的sql
                sql = sql.TrimEnd(new[] { ',' }) + ")\n";


            }
            //ALTER TABLE ... ADD 的列清单不加括号
            sql = sql + (poActType == ActType.ALTER ? "" : ")");
            return sql;
        }

        /// <summary>  获取主键
        /// </summary>
        public static string[] GetPrimaryKeys(DataTable schema)
        {
            List<string> pks = new List<string>();
            foreach (DataRow row in schema.Rows)
            {
                // Without an IsKey column in the schema, no row qualifies and an empty array is
                // returned.
                if (schema.Columns.Contains("IsKey") && (bool)row["IsKey"])
                {
                    pks.Add(row["ColumnName"].ToString());
                }
            }
            return pks.ToArray();
        }
        /// <summary> 判断数值类型
        /// </summary>
        public static bool isNum(object type)
        {
            bool lcReval = false;
            // Matches on the type's full name, so a Type instance such as typeof(int) yields
            // "System.Int32". Byte and unsigned types are not in the list, which makes InsertData
            // quote them.
            string lcsType = type.ToString();
            switch (lcsType)
            {
                case "System.Decimal":
                case "System.Double":
                case "System.Single":
                case "System.Int64":
                case "System.Int32":
                case "System.Int16":
                    lcReval = true;
                    break;
                default:
                    break;
            }
            return lcReval;
        }
        /// <summary> 判断字符型
        /// </summary>
        public static bool isStr(object type)
        {
            bool lcReval = false;
            // Accepts only System.String, by the same full-name comparison.
            string lcsType = type.ToString();
            switch (lcsType)
            {
                case "System.String":
                    lcReval = true;
                    break;
                default:
                    break;
            }
            return lcReval;
        }
        /// <summary> 将.net类库类型映射到sql的本地类型
        /// </summary>
        public static string SQLGetType(object type, int columnSize, int numericPrecision, int numericScale)
        {
            // The type is compared by its full-name string, so a Type instance or any object whose
            // ToString gives such a name works.
            switch (type.ToString())
            {
                case "System.Byte[]":
                    return "VARBINARY(MAX)";
                case "System.Boolean":
                    return "BIT";
                case "System.DateTime":
                    return "DATETIME";
                case "System.DateTimeOffset":
                    return "DATETIMEOFFSET";
                case "System.Decimal":
                    // -1 in either value means the size is unknown. Precision 18 with scale 4
                    // gives DECIMAL(18,4), and a -1 gives plain DECIMAL.
                    return (numericPrecision != -1 && numericScale != -1) ? "DECIMAL(" + numericPrecision + "," + numericScale + ")" : "DECIMAL"; //不能指定大小时用decimal
                case "System.Double":
                    return "FLOAT";
                case "System.Single":
                    return "REAL";
                case "System.Int64":
                    return "BIGINT";
                case "System.Int32":
                    return "INT";
                case "System.Int16":
                    return "SMALLINT";
                case "System.String":
                    // A size of 50 gives NVARCHAR(50), while -1 or anything above 4000, such as
                    // 8000, gives NVARCHAR(MAX).
                    return "NVARCHAR(" + ((columnSize == -1 || columnSize > 4000) ? "MAX" : columnSize.ToString()) + ")"; //当列长度大于4000时，全部使用max作为长度
                case "System.Byte":
                    return "TINYINT";
                case "System.Guid":
                    return "UNIQUEIDENTIFIER";
                default:
                    // Any unlisted type, such as System.Char, throws here and aborts statement
                    // generation.
                    throw new Exception(type.ToString() + " not implemented.");
            }
        }
        /// <summary>将.net类库类型映射到sql的本地类型
        /// </summary>
        public static string SQLGetType(DataRow schemaRow)
        {
            // Each size field is parsed from its string form, so a DBNull, whose string is empty,
            // makes int.Parse throw.
            return SQLGetType(schemaRow["DataType"], int.Parse(schemaRow["ColumnSize"].ToString()),
                                                        int.Parse(schemaRow["NumericPrecision"].ToString()),
                                                        int.Parse(schemaRow["NumericScale"].ToString()));
        }
        /// <summary>将.net类库类型映射到sql的本地类型
        /// </summary>
        public static string SQLGetType(DataColumn column)
        {
            // DataColumn.MaxLength is -1 unless set, which maps strings to NVARCHAR(MAX). Decimal
            // columns always get the fixed DECIMAL(10,2).
            return SQLGetType( column.DataType, column.MaxLength, 10, 2);
        }

        #endregion
    }
}
