using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using LorveRel.Security;

namespace LorveRel
{
	#region class Utils
	/// <summary>
	/// 通用函数类.
	/// </summary>
	public sealed class Utils
	{
        #region 报表转换
		/// <summary>
		/// 加载图片
		/// </summary>
		public static System.Drawing.Image LoadImage(string pcFileName)
		{
			string lcImagePathFile;
			lcImagePathFile = FileFuns.GetFullPathFileName(pcFileName);      //完整路径文件名
			
			// Any load failure, such as a missing file or an unreadable format, returns null
			// instead of throwing.
			try
			{
				return Image.FromFile(lcImagePathFile);
			}
			catch (System.Exception)
			{
				return null;
			}
		}     

              
        /// <summary>
        /// 反转数组
        /// </summary>
        /// <param name="array"></param>
        public static void ReverseArray(Array array)
        {
            object theObject;
            // Swaps in place from both ends; with length 5, pairs 0-4 and 1-3 are swapped and
            // index 2 stays put.
            int upperbound = array.Length;
            for (int i = 0; i < upperbound / 2; i++)
            {
                theObject = array.GetValue(upperbound - 1 - i);
                array.SetValue(array.GetValue(i), upperbound - 1 - i);
                array.SetValue(theObject, i);
            }
        }

		#region To SQL

		#region 基本操作.

		/// <summary>
		/// 在SQL中替换用户输入的单引号.
		/// </summary>
		public static string AreaToSQL(string pcStr)
		{
			// 去除用户输入中的单引号.
			pcStr = pcStr.Replace("'","''");
			return pcStr;
		}
		/// <summary>
		/// 在SQL中替换用户输入的单引号.
		/// </summary>
		public static string AreaToSQLcs(string pcStr)
		{
			// 去除用户输入中的单引号.
			pcStr = pcStr.Replace("'","''");
			// Runs after quotes are doubled, so the four quotes made here are not doubled again;
			// a"b becomes a''''b.
			pcStr = pcStr.Replace("\"","''''");
			return pcStr;
		}

		/// <summary>
		/// 在Sql中转换某列值为另一个值以便显示
		/// 要注意inField,outField的值的个数要相同
		/// </summary>
		/// <param name="inFieldName">原字段名(必须)</param>
		/// <param name="inField">原列值值以,隔开(必须)</param>
		/// <param name="outField">替换值以,隔开(必须)</param>
		/// <param name="outFieldName">新的别名(Optional)</param>
		/// <returns></returns>
		public static string CvFieldInSql(string inFieldName, string inField, string outField, string outFieldName)
		{
			string rtnResult = "";
			Array lForArray;
			Array listArray;
			// Values are mapped by position, so both lists must split into the same number of
			// items, or the result is empty.
			lForArray = UtilStr.StrToArray(inField);
			listArray = UtilStr.StrToArray(outField);
			// outFieldName must not be null; a blank one makes the alias the source column name.
			if (outFieldName.Trim().Length == 0)
			{
				outFieldName = inFieldName;
			}
			if (lForArray.Length == listArray.Length)
			{
				// With values 1 and 2 mapped to A and B and alias Sex: " case Sex when '1' then
				// 'A'  when '2' then 'B'  end as Sex".
				rtnResult = " case " + inFieldName;
				for (int i = 0; i < lForArray.Length; i++)
				{
					rtnResult = rtnResult + " when '" + AreaToSQL(lForArray.GetValue(i).ToString()) + "' then '" + AreaToSQL(listArray.GetValue(i).ToString()) + "' ";
				}
				rtnResult = rtnResult + " end as " + outFieldName;
			}
			// Checked after building, so an empty name or value list yields "" whatever the list
			// lengths.
			if (inFieldName == "" || inField == "" || outField == "") 
			{
				rtnResult = "";
			}
			return rtnResult;
		}

		#endregion

		/// <summary>
		/// 解码URL参数
		/// </summary>
		/// <param name="pcKey"></param>
		/// <returns></returns>
		public static string Decode(string pcKey)
		{
			// '*' stands for '%', the reverse of Encode; both use Encoding.Default, so both sides
			// must run with the same code page.
			pcKey=pcKey.Replace("*","%");
			pcKey=HttpUtility.UrlDecode(pcKey,System.Text.Encoding.Default);
			return pcKey;
		}
		/// <summary>
		/// 编码URL参数
		/// </summary>
		/// <param name="as_Key"></param>
		/// <returns></returns>
		public static string Encode(string as_Key)
		{
			// A literal '*' is turned into %2A first so that, after the swap, it cannot be
			// mistaken for an escape: "a b*" encodes to "a+b*2A" and decodes back to "a b*".
			as_Key=HttpUtility.UrlEncode(as_Key,System.Text.Encoding.Default).Replace("*","%2A");
			as_Key=as_Key.Replace("%","*");
			return as_Key;
		}
		/// <summary>
		/// 判断输入的字符串中是否存在危险字符
		/// </summary>
		/// <param name="pcCheckedStr"></param>
		/// <returns></returns>
		public static string IsHasSqlESC(string pcCheckedStr)
		{
			// Only a single quote counts; the result is "'" when one is found and "N" otherwise,
			// including for blank input; null input throws.
			if (pcCheckedStr.Trim().Length>0)
			{
				if (pcCheckedStr.IndexOf("'")>=0)
				{
					return "'";
				}
				else
				{
					return "N";
				}
			}
			else
			{
				return "N";
			}
		}
		#endregion
        
        #region 获取及转换
        
		/// <summary>
		/// 把object 转为 bool
		/// </summary>
		/// <param name="poObj"></param>
		/// <returns></returns>
		public static bool ObjToBool(object poObj)
		{
			// null is false; any other value goes through its string form.
			if (poObj == null) return false;
			return UtilStr.StrToBool(UtilStr.StrFromObj(poObj));
		}

		public string SmallDate(ref string pcDateField, string pcShowName)
		{
			if (pcShowName.Trim().Length == 0)
			{
				pcShowName = pcDateField;
			}
			// Style 120 with char(10) keeps only the yyyy-mm-dd part; pcDateField is never
			// reassigned despite being passed by ref.
			return "(convert(char(10)," + pcDateField + ",120)) as " + pcShowName + "";
		}
        /// <summary>
        /// 把Image转为byte[]数组.
        /// </summary>
        /// <param name="poImage"></param>
        /// <returns></returns>
        public static byte[] BytesFromImage(Image poImage)
		{
			byte[] imageBytes = null;
			if (poImage != null)
			{
				MemoryStream ms = new MemoryStream();
				// Always saved as BMP, whatever the source format; a null image gives null.
				poImage.Save(ms,ImageFormat.Bmp);
				imageBytes = new byte[ms.Length];
				ms.Seek(0L, SeekOrigin.Begin);
				ms.Read(imageBytes, 0, (int)ms.Length);
				ms.Close();
			}
			return imageBytes;
		}
        /// <summary>
        /// 把byte[]  转为Image
        /// </summary>
        /// <param name="poObject"></param>
        /// <returns>如果长度为零，则返回null值，否则返回Image值，如果转换错误，则返回错误信息.</returns>
        public static object BytesToImage(object poObject)
        {
            object rtnResult = null;
            // null or DBNull gives "", an empty array gives null, and a failed cast or decode
            // gives the exception message, so callers must check the returned type.
            if (poObject != null && !(poObject is DBNull))
            {
                try
                {
                    byte[] blob = (byte[])poObject;
                    if (blob.Length != 0)
                    {
                        MemoryStream ms = new MemoryStream(blob, true);
                        ms.Write(blob, 0, blob.Length);
                        ms.Seek(0L, SeekOrigin.Begin);
                        rtnResult = Image.FromStream(ms);
                        ms.Close();
                    }
                }
                catch (System.Exception ex) { rtnResult = ex.Message; }
                return rtnResult;
            }
            else
                return "";
        }
        /// <summary>
        /// 数值型转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int ValI(string str)
		{
			// The decimal is truncated toward zero; a value outside the int range throws
			// OverflowException.
			return (int)ValD(str);
		}
		/// <summary>
		/// 数值型转换
		/// </summary>
		public static long ValI64(string str)
		{
			return (long)ValD(str);
		}
        /// <summary>
        /// 数值型转换
        /// </summary>
        public static decimal ValD(string str)
		{
			// Spaces and commas are dropped, a sign is kept only in front, only the first '.' is
			// kept, and all other characters are skipped: " -1,234.5.6x" gives -1234.56, and
			// "12-3" gives 123. str must not be null.
			string lcNumber = "";
		    for (int i = 0; i < str.Length; i++)
			{
                 char c = str[i];
				switch (c)
				{
				    case ' ':
					continue;
				    case ',':
					continue;
		        }
				if (c >= '0' && c <= '9')
				{
					lcNumber += c;
				}
				else
				{
					if (c == '+' || c == '-')
					{
						if (lcNumber == "")
						{
							lcNumber += c;
							continue;
						}
					}
					if (c == '.' && lcNumber.IndexOf(c) < 0)
					{
						lcNumber += c;
					}
				}
			}
			// Read with '.' as the decimal point whatever the culture; nothing, a lone sign or a
			// lone point is 0.
			decimal ldValue;
			decimal.TryParse(lcNumber, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out ldValue);
			return ldValue;
		}
		/// <summary>
		/// 数值型转换
		/// </summary>
		/// <param name="poObj"></param>
		/// <returns></returns>
		public static decimal ValD(object poObj)
		{
			return ValD(UtilStr.StrFromObj(poObj));
		}

		/// <summary>
		/// 数值型转换
		/// </summary>
		/// <param name="pcStr"></param>
		/// <returns></returns>
		public static float ValSingle(object pcStr)
		{
			float lValueResult = 0f;
			try
			{
				// A null value gives 0, and any conversion failure is swallowed, which also gives
				// 0.
				lValueResult=Convert.ToSingle(pcStr);
			}
			catch
			{
			}
			return lValueResult;
		}
        /// <summary>
        /// 根据屏幕密度多少.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="pixels"></param>
        /// <param name="horizontal"></param>
        /// <returns></returns>
        public static float PixelsToInch(Graphics g, int pixels, bool horizontal)
        {
            float dpi = horizontal ? g.DpiX : g.DpiY;
            // 192 pixels at 96 dpi is 2 inches.
            return pixels / dpi;
        }
        /// <summary>
        /// 把代码转成Xml字符.
        /// </summary>
        public static string FormatCodeToXML(string pcString)
        {
            // "a<b&c" becomes "a;lt;b;amp;c"; FormatXMLToCode reverses it.
            return pcString.Replace("<", ";lt;").Replace(">", ";gt;").Replace("&", ";amp;");
        }
        /// <summary>
        /// 把Xml字符转成Xml常规字符.
        /// </summary>
        public static string FormatXMLToCode(string pcString)
        {
            return pcString.Replace(";amp;", "&").Replace(";lt;", "<").Replace(";gt;", ">");
        }
        /// <summary>
        /// 把Array 转成ArrayList.
        /// </summary>
        /// <param name="paArr"></param>
        /// <returns></returns>
        public static ArrayList ArrayToArrayList(Array paArr)
        {
            ArrayList loList = new ArrayList();
            foreach (object lcValue in paArr)
            {
                loList.Add(lcValue);
            }
            return loList;
        }
        public static bool IsNum(string pcStr)
        {
            // An empty string counts as numeric; a sign or decimal point makes it non-numeric.
            for (int i = 0; i < pcStr.Length; i++)
            {
                if (pcStr[i] < '0' || pcStr[i] > '9')
                {
                    return false;
                }
            }
            return true;

        }
		
		#region Byte[]

		/// <summary>
		/// Each byte becomes two uppercase hex digits and a space, so {0x3E, 0xA4} gives "3E A4 ";
		/// StringToByte relies on that trailing space and drops the last item when it is missing.
		/// </summary>
		public static string ByteToString(byte[] InBytes)
		{
			// Create the return variable.
			string returnString = "";

			// For each byte in the array
			foreach (byte InByte in InBytes)
			{
				// Convert it to a string and append it.
				returnString += string.Format("{0:X2} ", InByte);
			}
			// Return the string.
			return returnString;
		}

		/// <summary>
		/// 按编码把字节转换为字符.
		/// </summary>
		/// <param name="InBytes"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static string BytesToString(byte[] InBytes, Encoding encoding)
		{

			// Return the string.
			return encoding.GetString(InBytes);
		}

		/// <summary>
		/// This function converts a string to bytes.
		/// </summary>
		/// <param name="InString">The string.</param>
		/// <example>
		/// To call this method do the following:
		/// byte[] bytes = Utils.StringToByte("3E A4 ");
		/// </example>
		/// <returns>An array of the bytes passed in.</returns>
		public static byte[] StringToByte(string InString)
		{
			// Split the string up.
			string[] splitByte = InString.Split(" ".ToCharArray());
			// Create a byte array the length of the 
			// number of splits -1 because there is 
			// a space after the last one.
			byte[] returnByte = new byte[ splitByte.Length - 1];

			// For each of the splits
			for (int i = 0; i < splitByte.Length - 1; i++)
			{
				// convert it to a byte.
				returnByte[i] = Convert.ToByte(splitByte[i], 16);
			}

			// Return the byte array.
			return returnByte;
		}

		/// <summary>
		/// This function converts a string to bytes.
		/// </summary>
		/// <param name="text">The string.</param>
		/// <param name="encoding">The encoding.</param>
		/// <returns>An array of the bytes passed in.</returns>
		public static byte[] StringToBytes(string text, Encoding encoding)
		{

			return  encoding.GetBytes(text);

		}
		#endregion
        #endregion
        #endregion
        #region 基本功能
        /// <summary>
        /// 组合成查询SQL语句
        /// </summary>
        /// <param name="pcFiled"></param>
        /// <param name="pcValue"></param>
        /// <returns></returns>
        public static string GetQuerySQL(string pcFiled, string pcValue)
        {
            return GetQuerySQL(pcFiled, pcValue, false);
        }
        /// <summary>
        /// 组合成查询SQL语句
        /// </summary>
        /// <param name="pcFiled"></param>
        /// <param name="pcValue"></param>
        /// <returns></returns>
        public static string GetQuerySQL(string pcFiled, string pcValue, bool pbAddAnd)
        {
            string lpcSQL = "";
            // A blank field name gives "" even when pbAddAnd is set; a null value counts as empty.
            // ("Name", "O'Hara", true) gives " and  Name = 'O''Hara'".
            if (pcFiled.Trim().Length > 0)
            {
                if (pbAddAnd)
                {
                    lpcSQL = " and ";
                }
                lpcSQL = lpcSQL + " " + pcFiled + " = '" + AreaToSQL(pcValue ?? "") + "'";
            }
            return lpcSQL;
        }

        /// <summary>
        /// 判断一个数是否为奇数. 
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static bool IsOdd(int n)
        {
            // Negative odd numbers leave -1, not 0, so IsOdd(-3) is true.
            if (n % 2 == 0)
            {
                return false;
            }
            return true;
        }
        #endregion
	}
	#endregion
}
