-- The paging procedure that DBConnSql.GetPageRecords runs (SQL Server 2012 or later).
-- Install it once in the application's database:
--   sqlcmd -S <server> -d <database> -i src/Data/p_Pagination.sql
-- Returns page @PageIndex (counted from 1) of @PageSize rows of @SelectFieldNames from @TableName,
-- filtered by @StrWhere when it is not empty and ordered by @OrderBy (@PrimaryKey when that is
-- empty), ascending for @OrderType 1 and descending otherwise. @RowCount is the number of matching
-- rows and @PageCount the pages they fill.
CREATE PROCEDURE [dbo].[p_Pagination]
    @TableName varchar(500),
    @PrimaryKey varchar(100),
    @SelectFieldNames varchar(2000),
    @StrWhere nvarchar(2000),
    @OrderBy varchar(2000),
    @OrderType int,
    @PageIndex int,
    @PageSize int,
    @RowCount int OUTPUT,
    @PageCount int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @From nvarchar(max), @Sql nvarchar(max);

    SET @From = N' FROM ' + @TableName
        + CASE WHEN LTRIM(RTRIM(ISNULL(@StrWhere, N''))) = N'' THEN N'' ELSE N' WHERE ' + @StrWhere END;

    SET @Sql = N'SELECT @RowCount = COUNT(*)' + @From;
    EXEC sp_executesql @Sql, N'@RowCount int OUTPUT', @RowCount = @RowCount OUTPUT;
    SET @PageCount = CASE WHEN @PageSize > 0 THEN (@RowCount + @PageSize - 1) / @PageSize ELSE 0 END;

    SET @Sql = N'SELECT ' + @SelectFieldNames + @From
        + N' ORDER BY ' + CASE WHEN LTRIM(RTRIM(ISNULL(@OrderBy, ''))) = '' THEN @PrimaryKey ELSE @OrderBy END
        + CASE WHEN @OrderType = 1 THEN N' ASC' ELSE N' DESC' END
        + N' OFFSET (@PageIndex - 1) * @PageSize ROWS FETCH NEXT @PageSize ROWS ONLY';
    EXEC sp_executesql @Sql, N'@PageIndex int, @PageSize int', @PageIndex = @PageIndex, @PageSize = @PageSize;
END
