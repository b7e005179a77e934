/*
 * Defines contracts for data-dictionary tables and columns, their data types, data-bound controls,
 * SQL text providers, and user and role records. An IDDTable holds IDDColumn lists, each column
 * carries an IDataType, and the table supplies select, insert, update and delete SQL. Controls
 * join IEnable and IDataBind through IMyControls and bind to a column id of an snQuery.
 */
using System.Data.Common;
using System.Data.OleDb;
using System.Data;
using System;
using System.Collections.Generic;

namespace LorveRel.Interfaces
{
    /// <summary>
    /// Editor kinds a column can use; IDDColumn.EditType holds one, with TextBox 0 through None 5.
    /// </summary>
    public enum EditType
    {
        TextBox,
        ComboBox,
        Calendar,
        CheckBox,
        User,
        None
    }

    public interface IDDColumn
    {
        string ColumnName { get; }
        string ColumnId { get; }
        int Width { get; }
        int ColumnLength { get; }
        IDataType DataType { get; }
        bool IsAuto { get; }
        bool IsPrimaryKey { get; }
        bool IsVisable { get; }
        bool IsNum { get; }
        int Sequence { get; }
        string DefValue { get; }
        string RelationColunm { get; }
        string DisplayValue { get; }
        bool IsSelect { get; }
        string Format { get; }
        bool CanEdit { get; }
        int MaxLength { get; }
        string Style { get; }
        bool IsBool { get; }
        /// <summary>
        /// EditType is the only IDDColumn member with a setter, so callers can change the editor
        /// kind of an existing column.
        /// </summary>
        EditType EditType { get; set; }
        System.Data.DataTable FieldSource { get; }

        string GetDisplayValue(string pcValue);
        void SetDbConn(DBConn poDbConn);
        string GetRelationValue(string pcStr);
        string DispalyValueTranslate(string pcValue);
        bool MatchColumnId(string pcColumnId);
    }

    public interface IDDTable
    {
        string TableName { get; }
        List<IDDColumn> ColumnList { get; }
        List<IDDColumn> AvaiColumnList { get; }
        string AllColumnsStr { get; }
        string VisiableColumns { get; }
        string AvaiColumns { get; }
        string DisplayColumns { get; }
        string ColumnWidths { get; }
        string PrimaryKeys { get; }
        bool IsAutoGen { get; }
        /// <summary>
        /// Insert, update and delete SQL each come in two forms: a property that takes no row and a
        /// method that takes the DataRow to act on.
        /// </summary>
        string InsertSql { get; }
        string GetInsertSql(System.Data.DataRow row);
        string UpdateSql { get; }
        string GetUpdateSql(System.Data.DataRow row);
        string DeleteSql { get; }
        string SqlSelectCols { get; }
        string GetDeleteSql(System.Data.DataRow row);
        /// <summary>
        /// Unlike AvaiColumnList, this method and the GetUserDefault members take a Session, or a
        /// connection and user id, so their results are asked for per user.
        /// </summary>
        List<IDDColumn> GetUserAvaiColumnList(Session poSession);
        IDDColumn GetColumnByColumnId(string pcColumnId);
        void SetTableColumn(IDDColumn poColumn);
        void Initialize();
        snQuery GetUserDefaultQuery(DBConn poDBConn, string pcUserId);
        string GetUserDefaultCols(Session poSession);
        string GetUserDefaultColNames(Session poSession);
        string GetUserDefaultColWidths(Session poSession);
        bool MarkNewRecordId(DataRow row);
        bool ApplyCustomDefaults(DataRow poRow);
    }

    public interface IDataBind
    {
        bool DataColumnId(snQuery poQuery, string pcColumnId);
    }

    public interface IDataType
    {
        /// <summary>
        /// Length, precision, decimal count and type name are settable, while every Is* flag is
        /// read-only except IsBool.
        /// </summary>
        int ColLength { get; set; }
        int ColPrecision { get; set; }
        int ColDecimal { get; set; }
        string DataType { get; set; }
        System.Type CSharpType { get; }
        string rsQueryMethod { get; }
        string DBEmptyValue { get; }

        bool IsGuid { get; }
        bool IsObject { get; }
        bool IsBytes { get; }

        bool IsString { get; }
        bool IsChar { get; }
        bool IsVarchar { get; }
        bool IsText { get; }

        bool IsDateTime { get; }

        bool IsImage { get; }
        bool IsNumeric { get; }
        bool IsBool { get; set; }
    }

    public interface IEnable
    {
        void SetEnabled(bool pbEnble);
    }

    public interface IErrorMsg
    {
        string ErrorMsg { get; set; }
    }

    public interface IFormTable
    {
        IDDTable DDTable { get; set; }
    }

    /// <summary>
    /// Joins IEnable and IDataBind and adds ClearValue, which takes the default value to reset to.
    /// </summary>
    public interface IMyControls : IEnable, IDataBind
    {
        void ClearValue(string DefaultValue);
    }

    public interface INpId
    {
        string Id { get; set; }
    }

    public interface ISqlInfo
    {
        string InsertSql();
        string UpdateSql();
        string DeleteSql();
    }

    /// <summary>
    /// CreateTableInfo turns a DataRow into an ISqlInfo, whose three methods return insert, update
    /// and delete SQL text.
    /// </summary>
    public interface ITableInfo
    {
        ISqlInfo CreateTableInfo(DataRow poRow);
    }

    public interface IUserInfo
    {
        string UserId { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        /// <summary>
        /// getObj and setObj take a string key; setObj returns a bool to report its outcome.
        /// </summary>
        object getObj(string objKey);
        bool setObj(string objKey, object objValue);
        IUserRole UserRole { get; set; }
    }

    public interface IUserRole
    {
        string RoleId { get; set; }
        string RoleName { get; set; }
    }

    public interface IValueValid
    {
        bool IsValid { get;}
    }
}
