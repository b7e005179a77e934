/*
 * Holds the settings of a paged table query (table, key, columns, filter, ordering, page size)
 * along with the current page, total rows and page count. It raises PageChanged, passing this
 * instance, whenever the page number, row count or page count is set.
 */
namespace LorveRel
{
	/// <summary>
	/// 查询表分页参数
	/// </summary>
	public class QueryPagePara
	{
		private string _TableName="";
		private string _PrimaryKey="";
		private string _SelectFieldNames="*";
		private string _StrWhere="";
		private string _OrderBy="";
		/// <summary>
		/// 1 means ascending and 2 descending. Other values are stored as given.
		/// </summary>
		private int _OrderType=1;
		private int _PageNo=1;
		private int _RecordsPerPage=10;
		/// <summary>
		/// RowCount and PageCount start at 10 and change only through their setters. Nothing here
		/// derives PageCount from RowCount and RecordsPerPage.
		/// </summary>
		private int _RowCount=10;
		private int _PageCount=10;

		public event evPageChanged PageChanged;

		public QueryPagePara()
		{
			this._TableName="";
			this._PrimaryKey="";
			this._SelectFieldNames="*";
			this._StrWhere="";
			this._OrderBy="";
			this._OrderType=1;
			this._PageNo=1;
			this._RecordsPerPage=10;
			this._RowCount=10;
			this._PageCount=10;
		}
		/// <summary>
		/// 数据表名称
		/// </summary>
		public string TableName
		{
			get{
				return _TableName;
			}
			set{
				_TableName=value;
			}
		}
		/// <summary>
		/// 主键列名
		/// </summary>
		public string PrimaryKey
		{
			get{
				return _PrimaryKey;
			}
			set{
				_PrimaryKey=value;
			}
		}
		/// <summary>
		/// 查询的列，可以带有“,”“as”等
		/// </summary>
		public string SelectFieldNames
		{
			get{
				return _SelectFieldNames;
			}
			set{
				_SelectFieldNames=value;
			}
		}
		/// <summary>
		/// 查询的条件语句
		/// </summary>
		public string StrWhere
		{
			get{
				return _StrWhere;
			}
			set{
				_StrWhere=value;
			}
		}
		/// <summary>
		/// 排序列或语句
		/// </summary>
		public string OrderBy
		{
			get{
				return _OrderBy;
			}
			set{
				_OrderBy=value;
			}
		}
		/// <summary>
		/// 排序类型1顺序，2逆序
		/// </summary>
		public int OrderType
		{
			get{
				return _OrderType;
			}
			set{
				_OrderType=value;
			}
		}
		/// <summary>
		/// 显示的当前页数
		/// </summary>
		public int PageNo
		{
			get{
				return _PageNo;
			}
			set{
				_PageNo=value;
				// Raised after the field is stored, so handlers read the new number. It is raised
				// even when the value is unchanged, while RecordsPerPage raises nothing.
				if (this.PageChanged != null)
				{
					this.PageChanged(this);
				}
			}
		}
		/// <summary>
		/// 每页记录数
		/// </summary>
		public int RecordsPerPage
		{
			get{
				return _RecordsPerPage;
			}
			set{
				_RecordsPerPage=value;
			}
		}
		/// <summary>
		/// 总记录行数
		/// </summary>
		public int RowCount
		{
			get{
				return _RowCount;
			}
			set
			{
				this._RowCount=value;
				if (this.PageChanged != null)
				{
					this.PageChanged(this);
				}
			}
		}
		/// <summary>
		/// 总页数
		/// </summary>
		public int PageCount
		{
			get{
				return _PageCount;
			}
			set{
				_PageCount=value;
				if (this.PageChanged != null)
				{
					this.PageChanged(this);
				}
			}
		}
		/// <summary>
		/// 页面显示行数信息
		/// </summary>
		public string PageShow
		{
			get{
				// PageNo 3 with PageCount 12 gives "3/12".
				return PageNo+"/"+PageCount; 
			}
		}
	}
}
