/*
 * Serializes values to and from a comma-separated text format whose items may be wrapped in square
 * brackets, alongside assorted string helpers. Writers such as AddStr, AppendToStr, ArrayToStrEx
 * and JoinString emit items like "[a],[b]". StrToArrayEx splits such text back and counts nested
 * brackets, so one item may itself hold separators or a whole list. The color, rectangle, printer
 * and font converters build on these two sides, and each reader expects the keys and layout its
 * matching writer produces. The rest covers case normalization, tables built from parallel lists,
 * substring extraction and random strings drawn through a private cryptographic Random subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;


namespace LorveRel
{
    /// <summary>
    /// Sealed but not static, so it can be instantiated; BetweenArr is the one instance method and
    /// needs an object.
    /// </summary>
    public sealed class UtilStr
    {  
        /// <summary>
        /// Brackets the object's text without trimming, so " a " becomes "[ a ]"; a null argument
        /// throws on ToString.
        /// </summary>
        public static string GetDelimitedStr(object poObject)
        {
            return "[" + poObject.ToString() + "]";
        }

        /// <summary>
        /// Trims both values before bracketing and puts no space after the comma, so StrToArray
        /// splits the result back into exactly the two trimmed values.
        /// </summary>
        public static string JoinString(object poFirst, object poSecond)
        {
            return String.Format("[{0}],[{1}]", poFirst.ToString().Trim(), poSecond.ToString().Trim());
        }

        /// <summary>
        /// Appends one bracketed item to a list string. A blank source yields just the item, and a
        /// source whose first and last characters are brackets gets ",[item]". Any other source is
        /// treated as one bare value and is wrapped as well, so AddStr("a", "x") and AddStr("[a]",
        /// " x ") both give "[a],[x]".
        /// </summary>
        public static string AddStr(string pcSource, object poTobeAppended)
        {
            string q = GetDelimitedStr(poTobeAppended);
            pcSource = pcSource.Trim();
            // Only in this branch is the appended value bracketed untrimmed, so AddStr("", " x ")
            // gives "[ x ]".
            if (pcSource == "")
            {
                return q;
            }
            if (pcSource[0] == '[' && pcSource[pcSource.Length-1] == ']')
            {
                return pcSource + String.Format(",[{0}]", poTobeAppended.ToString().Trim());
            }
            else
            {
                return JoinString(pcSource, poTobeAppended);
            }
            
        }

        /// <summary>
        /// Unlike AddStr, the source is never wrapped, so AppendToStr("a", "x") gives "a,[x]". The
        /// printer and page writers chain calls to it, starting from "", to build "[k=v],[k=v]"
        /// lists.
        /// </summary>
        public static string AppendToStr(string pcSource, object poTobeAppended)
        {   
            string q = GetDelimitedStr(poTobeAppended);
            pcSource = pcSource.Trim();
            if (pcSource != "")
            {
                q = pcSource + "," + q;
            }

            return q;
        }


        /// <summary>
        /// Uses the same comma separator that StrToArray splits on.
        /// </summary>
        public static string ArrayToStr(Array paStr)
        {
            return ArrayToStrEx(paStr, ",");
        }

        /// <summary>
        /// The foreach casts every element to string, so any other element type throws
        /// InvalidCastException. The separator goes only between items: {"a","b"} with ";" gives
        /// "[a];[b]", and an empty array gives "".
        /// </summary>
        public static string ArrayToStrEx(Array paStr, string pcSeparator)
        {
            string q = "";
            
            foreach (string iterator in paStr)
            {
                q += (q == "") ? "" : pcSeparator;
                q += GetDelimitedStr(iterator);
            }
            return q;
        }

        public static Array StrToArray(string str)
        {
            return StrToArrayEx(str, ",");
        }


        /// <summary>
        /// Builds the result one item per loop pass. Each pass finds the next separator, and if a
        /// '[' comes before it, the separator search restarts after the matching ']'. For "[a,b],c"
        /// the first comma is at 3 but '[' is at 0, the matching ']' is at 4 and the next comma at
        /// 5, so the items are "a,b" and "c". Null or blank input gives an empty array.
        /// </summary>
        public static Array StrToArrayEx(string str, string separator)
        {
            ArrayList arrayList = new ArrayList();

            //NullCheck
            str = str == null ? "" : str.Trim();
            
            int separatorLength = separator.Length;
            
            while (str.Length > 0)
            {
                int keyDelimiter = str.IndexOf(separator);
                int openList = str.IndexOf("[");

                // Depth counting keeps nested lists such as "[[x],[y]],z" as one item. If no
                // closing bracket is found, the scan stops at the string's length, the separator
                // search from there returns -1, and the whole rest becomes the last item.
                if (openList >= 0 && openList < keyDelimiter)
                {
                    int countOpenBrace = 1;
                    int len = str.Length;
                    int closingBracketIndex;
                    for (closingBracketIndex = openList + 1; closingBracketIndex < len; closingBracketIndex++)
                    {
                        switch (str[closingBracketIndex])
                        {
                            case '[':
                                countOpenBrace++;
                                break;
                            case ']':
                                countOpenBrace--;
                                break;
                        }
                        if (countOpenBrace == 0)
                        {
                            break;
                        }
                    }
                    keyDelimiter = str.IndexOf(separator, closingBracketIndex);
                }

                //Might be last entry
                if (keyDelimiter < 0)
                {
                    // No separator remains, so everything left is the final item.
                    keyDelimiter = str.Length;
                }

                //extract key, remove possible surrounding [] braces, trim
                string key = str.Substring(0, keyDelimiter);
                int keyLen = key.Length;
                // Only one pair, and only a pair at both ends, is removed: "[[x]]" yields "[x]",
                // while "[a]b" is kept as it is.
                if (keyLen > 0 && key[0] == '[' && key[keyLen - 1] == ']')
                {
                    key = key.Substring(1, keyLen - 2);
                }
                arrayList.Add(key.Trim());

                //Goto next
                if (keyDelimiter + separatorLength > str.Length)
                {
                    str = "";
                }
                else
                {
                    // Trimming drops spaces after a separator. A trailing separator leaves an
                    // empty remainder, so "a," gives one item, while "a,,b" gives an empty middle
                    // item.
                    str = str.Substring(keyDelimiter + separatorLength).Trim();
                }
            }

            //Copy list to string array
            Array returnArray = Array.CreateInstance(typeof(string), arrayList.Count);
            // Copying into a string-typed array means callers get a string[] behind the Array
            // type.
            arrayList.CopyTo(returnArray);
            return returnArray;
        }
        
        #region Color, Rectangle Stuff
        /// <summary>
        /// Reads "r,g,b" in the layout colorToStr writes. Fewer than three items gives Black, and
        /// extra items are ignored. Each component goes through Utils.ValD and is truncated by the
        /// int cast, and Color.FromArgb throws for any component outside 0 to 255.
        /// </summary>
        public static System.Drawing.Color colorFromStr(string str)
        {
            System.Drawing.Color c = System.Drawing.Color.Black;
            Array a = StrToArray(str);
            int red = 0, green = 0, blue = 0;
            if (a.Length >= 3)
            {
                red = (int)Utils.ValD(a.GetValue(0).ToString());
                green = (int)Utils.ValD(a.GetValue(1).ToString());
                blue = (int)Utils.ValD(a.GetValue(2).ToString());

                c = System.Drawing.Color.FromArgb(red, green, blue);

            }

            return c;

        }
        /// <summary>
        /// Alpha is not written, so a round trip through colorFromStr always yields an opaque
        /// color.
        /// </summary>
        public static string colorToStr(System.Drawing.Color color)
        {

            return color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString();
        }
       
        #endregion

        /// <summary>
        /// Removes trailing characters found anywhere in pcRemoveStr, in any order, rather than the
        /// string as a unit: TrimEnd("abcba", "ab") returns "abc".
        /// </summary>
        public static string TrimEnd(string pcSource, string pcRemoveStr)
        {
            char[] removeList = pcRemoveStr.ToCharArray();
            return pcSource.TrimEnd(removeList);
        }

        public static DateTime StrToDt(string pcStr)
        {
            // This fallback is returned whenever DateTime.Parse throws, including for a null
            // argument; parsing follows the current culture.
            DateTime defaultDt = new DateTime(1900, 1, 1);
            try
            {
                return DateTime.Parse(pcStr);
            }
            catch (Exception)
            {
            }
            return defaultDt;
        }

        #region Misc String/Array Function
        /// <summary>
        /// Concatenates piCount copies, so a zero or negative count gives "".
        /// </summary>
        public static string Replicate(string pcString, int piCount)
        {
            string lcString = "";
            for (int i = 0; i < piCount; i++)
            {
                lcString += pcString;
            }
            return lcString;
        }

        /// <summary>
        /// Writes X, Y, Width and Height in the order rectFromStr reads them back.
        /// </summary>
        public static string rectToStr(System.Drawing.RectangleF rect)
        {
            // Invariant digits, so a decimal comma never splits a value into two items.
            System.IFormatProvider loInvariant = System.Globalization.CultureInfo.InvariantCulture;
            return rect.X.ToString(loInvariant) + "," + rect.Y.ToString(loInvariant) + "," + rect.Width.ToString(loInvariant) + "," + rect.Height.ToString(loInvariant);
        }
        /// <summary>
        /// Needs at least four comma items, in the order rectToStr writes them; otherwise an empty
        /// rectangle at the origin is returned. The int Rectangle used as the default converts
        /// implicitly to RectangleF.
        /// </summary>
        public static System.Drawing.RectangleF rectFromStr(string str)
        {
            System.Array arrStr = StrToArray(str);
            System.Drawing.RectangleF rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            if (arrStr.Length >= 4)
            {
                rect.X = (float)Utils.ValD(arrStr.GetValue(0).ToString());
                rect.Y = (float)Utils.ValD(arrStr.GetValue(1).ToString());
                rect.Width = (float)Utils.ValD(arrStr.GetValue(2).ToString());
                rect.Height = (float)Utils.ValD(arrStr.GetValue(3).ToString());
            }

            return rect;

        }
        #endregion

        #region Printer Function
        /// <summary>
        /// Produces "[PrinterName=...],[FromPage=n],[ToPage=n],[Copies=n]". The innermost call
        /// starts from "", so the first item gets no leading comma.
        /// </summary>
        public static string PrinterSettingToStr(System.Drawing.Printing.PrinterSettings poSetting)
        {

            return UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr("", "PrinterName=" + poSetting.PrinterName), "FromPage=" + poSetting.FromPage.ToString()),
                "ToPage=" + poSetting.ToPage.ToString()), "Copies=" + poSetting.Copies.ToString()); 



        }

        /// <summary>
        /// Starts from a new PrinterSettings and overrides only the four keys the writer emits; key
        /// matching is case-sensitive, and unknown keys are ignored. Each item is split on "=" and
        /// used only when it has exactly two parts, so a value containing "=" is dropped. Copies is
        /// cast to short after Utils.ValI.
        /// </summary>
        public static System.Drawing.Printing.PrinterSettings PrinterSettingFromStr(string pcString)
        {
            System.Drawing.Printing.PrinterSettings loSetting = new System.Drawing.Printing.PrinterSettings();
            string lcKey;
            string lcValue;

            foreach (string iterator in StrToArray(pcString))
            {
                Array lKeyValue = StrToArrayEx(iterator, "=");
                if (lKeyValue.Length == 2)
                {
                    lcKey = lKeyValue.GetValue(0).ToString();
                    lcValue = lKeyValue.GetValue(1).ToString();
                    switch (lcKey)
                    {
                        case "PrinterName":
                            loSetting.PrinterName = lcValue;
                            break;
                        case "FromPage":
                            loSetting.FromPage = Utils.ValI(lcValue);
                            break;
                        case "ToPage":
                            loSetting.ToPage = Utils.ValI(lcValue);
                            break;
                        case "Copies":
                            loSetting.Copies = (short)Utils.ValI(lcValue);
                            break;
                    }

                }
            }
            return loSetting;

        }

        /// <summary>
        /// Wraps each half in one more bracket pair, giving
        /// "[[PrinterName=...],...],[[LeftMargin=...],...]". StrToArray's depth counting splits
        /// this into two items. A null page is recorded as the literal item "Default".
        /// </summary>
        public static string PrinterPageSettingToStr(System.Drawing.Printing.PrinterSettings poPrinter, System.Drawing.Printing.PageSettings poPage)
        {
            if (poPage == null)
            {
                return "[" + PrinterSettingToStr(poPrinter) + "],[Default]";
            }
            return "[" + PrinterSettingToStr(poPrinter) + "],[" + PageSettingToStr(poPage) + "]";            
        }

        /// <summary>
        /// Writes seven key=value items in order: four margins, PaperSize, Landscape as "Yes" or
        /// "No" (which StrToBool reads as true and false), and PaperSource by name.
        /// </summary>
        public static string PageSettingToStr(System.Drawing.Printing.PageSettings poSetting)
        {
            return UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr(
                UtilStr.AppendToStr("", "LeftMargin=" + poSetting.Margins.Left.ToString()), "TopMargin=" + poSetting.Margins.Top.ToString()),
                "RightMargin=" + poSetting.Margins.Right.ToString()), "BottomMargin=" + poSetting.Margins.Bottom.ToString()),
                "PaperSize=" + PaperSizeToStr(poSetting.PaperSize)),
                "Landscape=" + (poSetting.Landscape ? "Yes" : "No")), "PaperSource=" + poSetting.PaperSource.SourceName);                                
        }

        /// <summary>
        /// Uses the three-argument JoinString, so the PaperSize item holds a nested list
        /// "[Kind],[Width], [Height]".
        /// </summary>
        public static string PaperSizeToStr(System.Drawing.Printing.PaperSize poPaper)
        {
            return JoinString(
                poPaper.Kind.ToString(),
                poPaper.Width.ToString(),
                poPaper.Height.ToString());
        }
        #endregion

        #region Join String

        /// <summary>
        /// The three- and four-argument overloads put a space after some commas. StrToArrayEx trims
        /// each remainder, so parsing still yields clean items.
        /// </summary>
        public static string JoinString(object poFirst, object poSecond, object poThird, object poFourth)
        {
            return String.Format("[{0}],[{1}], [{2}], [{3}]", poFirst.ToString().Trim(), poSecond.ToString().Trim(),
                poThird.ToString().Trim(), poFourth.ToString().Trim());
        }
        public static string JoinString(object poFirst, object poSecond, object poThird)
        {
            return String.Format("[{0}],[{1}], [{2}]", poFirst.ToString().Trim(), poSecond.ToString().Trim(),
                poThird.ToString().Trim());
        }

        #endregion


        /// <summary>
        /// Writes comma-separated Name:value pairs without brackets, for example
        /// "Name:X,Size:9.75,Bold:Y". Style flags appear only when set, and the size uses invariant
        /// digits so a decimal comma never splits it.
        /// </summary>
        public static string fontToStr(System.Drawing.Font font)
        {
            string str = "Name:" + font.Name + ",Size:" + font.Size.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (font.Underline)
            {
                str = str + ",Underline:Y";
            }
            if (font.Italic)
            {
                str = str + ",Italic:Y";
            }
            if (font.Strikeout)
            {
                str = str + ",Strikeout:Y";
            }
            if (font.Bold)
            {
                str = str + ",Bold:Y";
            }
            return str;
        }

        /// <summary>
        /// Splits the text on ",", then each pair on ":", and keeps only pairs with exactly two
        /// parts. Missing keys fall back to the generic sans-serif family, size 8 and a regular
        /// style. Key names are case-sensitive, and each style flag is applied only when its value
        /// is exactly "Y".
        /// </summary>
        public static System.Drawing.Font fontFromStr(string str)
        {
            System.Array arrStr = StrToArray(str);
            System.Collections.Hashtable htFont = new Hashtable();

            for (int i = 0; i < arrStr.Length; i++)
            {
                Array tmpArr = StrToArrayEx(arrStr.GetValue(i).ToString(), ":");
                if (tmpArr.Length == 2)
                {
                    // Hashtable.Add throws ArgumentException when a key repeats, as in
                    // "Bold:Y,Bold:N".
                    htFont.Add(tmpArr.GetValue(0), tmpArr.GetValue(1));
                }
            }

            string fname = System.Drawing.FontFamily.GenericSansSerif.Name;
            if (htFont.ContainsKey("Name"))
            {
                fname = htFont["Name"].ToString();
            }

            float fsize = 8;
            if (htFont.ContainsKey("Size"))
            {
                fsize = (float)Utils.ValD(htFont["Size"].ToString());
            }


            System.Drawing.FontStyle fStyle = System.Drawing.FontStyle.Regular;

            if (htFont.ContainsKey("Bold"))
            {
                if (htFont["Bold"].ToString() == "Y")
                {
                    fStyle = fStyle | System.Drawing.FontStyle.Bold;
                }
            }

            if (htFont.ContainsKey("Italic"))
            {
                if (htFont["Italic"].ToString() == "Y")
                {
                    fStyle = fStyle | System.Drawing.FontStyle.Italic;
                }
            }

            if (htFont.ContainsKey("Underline"))
            {
                if (htFont["Underline"].ToString() == "Y")
                {
                    fStyle = fStyle | System.Drawing.FontStyle.Underline;
                }
            }

            if (htFont.ContainsKey("Strikeout"))
            {
                if (htFont["Strikeout"].ToString() == "Y")
                {
                    fStyle = fStyle | System.Drawing.FontStyle.Strikeout;
                }
            }

            return new System.Drawing.Font(fname, fsize, fStyle);

        }



        #region Library Functions
        /// <summary>
        /// UpperCase And Trim
        /// To Uppercase and trim a given parameter
        /// </summary>		
        /// <param name="poObject">Object to convert</param>
        public static string UAndT(object poObject)
        {
            // Throws NullReferenceException for a null object, unlike the string overload; a
            // string argument binds to the string overload instead.
            return UAndT(poObject.ToString());
        }


        public static string UAndT(string pcStr)
        {
            if (pcStr == null)
            {
                pcStr = "";
            }
            // ToUpper follows the current culture.
            return pcStr.ToUpper().Trim();
        }

        /// <summary>
        /// Pairs two parallel comma lists into a table keyed by the uppercased, trimmed key, with
        /// values kept as parsed strings. Returns null when the two counts differ. For a repeated
        /// key the first value wins: keys "a, A ,b" with values "1,2,3" give A=1 and B=3.
        /// </summary>
        public static Hashtable StrToHashtable(string pcKeys, string pcValues)
        {
            Hashtable h=null;
            Array keys = UtilStr.StrToArray(pcKeys);
            Array vals=UtilStr.StrToArray(pcValues);
            if(keys.Length == vals.Length)
            {
                h=new Hashtable();
                for(int i=0;i<keys.Length;i++)
                {
                    if (!h.ContainsKey(UAndT(keys.GetValue(i))))
                    {
                        h.Add(UAndT(keys.GetValue(i)),vals.GetValue(i));
                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Follows the same pairing rules as StrToHashtable, including the null result for
        /// mismatched counts, but returns a generic dictionary.
        /// </summary>
        public static Dictionary<string, object> StrToDictionary(string pcKeys, string pcValues)
        {
            Dictionary<string, object> h = null;
            Array keys = UtilStr.StrToArray(pcKeys);
            Array vals = UtilStr.StrToArray(pcValues);
            if (keys.Length == vals.Length)
            {
                h = new Dictionary<string, object>();
                for (int i = 0; i < keys.Length; i++)
                {
                    if (!h.ContainsKey(UAndT(keys.GetValue(i))))
                    {
                        h.Add(UAndT(keys.GetValue(i)), vals.GetValue(i));
                    }
                }
            }
            return h;
        }


        /// <summary>
        /// String To Boolean
        /// Change a String to boolean.
        /// </summary>
        /// <returns>
        /// True if passed in param is one of following
        /// TRUE,Y,YES,1
        /// Otherwise returns false
        /// </returns>
        public static bool StrToBool(string pcStr)
        {
            bool lRet=false;

            // Normalizing first makes " yes " and "y" match; null becomes "" and so gives false.
            pcStr = UAndT(pcStr);
            if(pcStr=="TRUE" || pcStr=="YES" || pcStr=="Y" || pcStr=="1")
            {
                lRet=true;
            }
            
            return lRet;
        }

        /// <summary>
        /// Returns "" for an index outside the list instead of throwing. Items follow
        /// StrToArrayEx's rules, so "[a],[b,c]" at index 1 gives "b,c".
        /// </summary>
        public static string GetItemFromStrEx(string pcStr, int piIndex, string separator)
        {
            string ret="";

            Array lArr=StrToArrayEx(pcStr, separator);
            if(piIndex < lArr.Length && piIndex>=0)
            {
                ret=lArr.GetValue(piIndex).ToString();
            }
            
            return ret;
        }

        /// <summary>
        /// Strips every bracket anywhere in the text, not only an outer pair, so "[a],[b]" becomes
        /// "a,b".
        /// </summary>
        public static string FormatStr(string pcString)
        {
            return pcString.Replace("[", "").Replace("]","").Trim();
        }

        public static string StrFromObj(object poObj)
        {
            if (poObj == null)
            {
                return "";
            }
            return poObj.ToString().Trim();
        }

        /// <summary>
        /// Returns the text before the first occurrence of s, so s must be present in str.
        /// </summary>
        public static string GetLeft(string str, string s) 
        {
            return str.Substring(0, str.IndexOf(s));
        }

        public static string GetRight(string str, string s) 
        {
            // Returns the text from the first occurrence of s to the end, s included; the length
            // is str.Length minus that index. GetRight("key=val", "=") gives "=val".
            return str.Substring(str.IndexOf(s), str.Length - str.Substring(0, str.IndexOf(s)).Length);
        }

        /// <summary>
        /// Returns the text between the first leftstr and the first rightstr after it:
        /// Between("a(bc)d", "(", ")") gives "bc". Both delimiters must appear, in that order.
        /// </summary>
        public static string Between(string str, string leftstr, string rightstr)
        {
            int start = str.IndexOf(leftstr) + leftstr.Length;  // find the starting quote mark
            return str.Substring(start, str.IndexOf(rightstr, start) - start);	// return the found substring
        }

        /// <summary>
        /// Collects every delimited segment from left to right. For "x[1]y[2]" with "[" and "]", it
        /// finds start 1 and end 3 and takes "1", then finds start 5 and end 7 and takes "2". An
        /// opening delimiter with no later closing one ends the scan.
        /// </summary>
        public List<string> BetweenArr(string str, string leftstr, string rightstr)
        {
            List<string> returnStr = new List<string>();

            int start = str.IndexOf(leftstr);  // find the starting quote mark
            int startLen = leftstr.Length;

            int end=0;
            string item="";
            while(start != -1)
            {
                end = str.IndexOf(rightstr, start + startLen);
                if (end == -1)
                    break;

                item = str.Substring(start + startLen, end - start - startLen);
                returnStr.Add(item);
                // The next search starts one character past the start of the closing delimiter.
                start = str.IndexOf(leftstr, end+1);
            }
            
            return returnStr;
        }


        public static string StrReverse(string str)
        {
            // Reverses the text one char (one UTF-16 unit) at a time.
            char[] chrInput = str.ToCharArray();
            System.Text.StringBuilder builder = new StringBuilder();

            for (int i = 0; i < chrInput.Length; i++)
            {
                builder.Append(chrInput[chrInput.Length - 1 - i]);
            }
            return builder.ToString();

        }

        /// <summary>
        /// A Random subclass backed by one shared cryptographic generator. Only Next(int, int) is
        /// overridden, and that is the only member getRandomizer and GetRnd call.
        /// </summary>
        private sealed class CryptoRandom : Random
        {
            private static readonly System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

            public override int Next(int minValue, int maxValue)
            {
                // An empty or inverted range returns minValue instead of throwing.
                if (minValue >= maxValue)
                {
                    return minValue;
                }
                long range = (long)maxValue - minValue;
                // Rejection sampling removes modulo bias by setting limit so that the count of
                // accepted values, limit + 1, is a multiple of range. For range 10, 2^32 mod 10 is
                // 6, limit is 4294967289, and the 4294967290 accepted values divide evenly across
                // the ten remainders.
                uint limit = uint.MaxValue - (uint)(((long)uint.MaxValue + 1) % range);
                byte[] data = new byte[4];
                uint value;
                do
                {
                    rng.GetBytes(data);
                    value = BitConverter.ToUInt32(data, 0);
                } while (value > limit);
                // value % range is below maxValue - minValue, so the sum stays within int range.
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// Get Mixed Radomized Sting.
        /// Reference :- http://www.dotnetspider.com/resources/11726-Generating-random-string-with-mixed-character.aspx
        /// Text, Number, Symbol several or all mix.
        /// </summary>
        /// <param name="intLength">设置要生成的字符串多少位.</param>
        /// <param name="booNumber">设置是否要生成数字.</param>
        /// <param name="booSign">设置是否要生成符号.</param>
        /// <param name="booSmallword">设置是否要生成小写字母.</param>
        /// <param name="booBigword">设置是否要生成大写字母.</param>
        /// <returns>string.</returns>
        public static string getRandomizer(int intLength, bool booNumber, bool booSign, bool booSmallword, bool booBigword)
        {
            Random r = new CryptoRandom();//创建一个随机数字方法.
            int int_Temp = 0;
            int int_Count = 0;
            string strRandom = "";
            while (int_Count < intLength)
            {
                // Each pass draws one of four equally likely categories: 1 digit, 2 symbol, 3
                // lowercase, 4 uppercase. A category whose flag is off adds nothing, and the loop
                // draws again, so only enabled categories count toward intLength.
                int_Temp = r.Next(1, 5);
                if (((int_Temp == 1) & booNumber))
                {
                    int_Temp = r.Next(0, 10);
                    // Characters are prepended rather than appended; with independent draws, the
                    // order does not change the distribution.
                    strRandom = int_Temp.ToString() + strRandom;
                    int_Count++;
                }
                else
                {
                    if (((int_Temp == 2) & booSign))
                    {
                        // A second draw picks one of four printable ASCII punctuation runs with
                        // equal chance: 33 to 47, 58 to 64, 91 to 96 and 123 to 126. Every case
                        // ends with continue.
                        int_Temp = r.Next(1, 5);
                        if (int_Temp == 1)
                        {
                            int_Temp = r.Next(33, 48);
                            strRandom = ((char)int_Temp).ToString() + strRandom;
                            int_Count++;
                            continue;
                        }
                        else if (int_Temp == 2)
                        {
                            int_Temp = r.Next(58, 65);
                            strRandom = ((char)int_Temp).ToString() + strRandom;
                            int_Count++;
                            continue;
                        }
                        else if (int_Temp == 3)
                        {
                            int_Temp = r.Next(91, 97);
                            strRandom = ((char)int_Temp).ToString() + strRandom;
                            int_Count++;
                            continue;
                        }
                        else if (int_Temp == 4)
                        {
                            int_Temp = r.Next(123, 127);
                            strRandom = ((char)int_Temp).ToString() + strRandom;
                            int_Count++;
                            continue;
                        }
                    }


                    // Reached with int_Temp still holding the category. When symbols are off and
                    // the category was 2, neither branch matches and the pass adds nothing.
                    if (((int_Temp == 3) & booSmallword))
                    {
                        int_Temp = r.Next(97, 123);
                        strRandom = ((char)int_Temp).ToString() + strRandom;
                        int_Count++;
                    }
                    else if (((int_Temp == 4) & booBigword))
                    {
                        int_Temp = r.Next(65, 91);
                        strRandom = ((char)int_Temp).ToString() + strRandom;
                        int_Count++;
                    }
                }
            }
            return strRandom;//返回随机字符串.
        }

        /// <summary>
        /// Get Randomized String.
        /// Reference :- http://stackoverflow.com/questions/2023727/how-to-generate-secure-passwords
        /// </summary>
        /// <param name="length">Random Number Length.</param>
        /// <param name="useNum">Set use Number or not.</param>
        /// <param name="useLow">Set use Small letter or not.</param>
        /// <param name="useUpp">Set use Big letter or not.</param>
        /// <param name="useSpe">Set use Symbol or not.</param>
        /// <param name="custom">Set custom letter to use.</param>
        /// <returns></returns>
        public static string GetRnd(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            // Builds the pool from custom plus each enabled set, then draws every character
            // independently and uniformly from it, so a character listed twice is twice as likely.
            System.Random random = new CryptoRandom();

            // Starts as null, so a length of zero or less returns null; appending to null behaves
            // like appending to "".
            string s = null;
            string input = custom;
            if (true == useNum)
            { input += "0123456789"; }
            if (true == useLow)
            { input += "abcdefghijklmnopqrstuvwxyz"; }
            if (true == useUpp)
            { input += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
            if (true == useSpe)
            { input += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }

            for (int i = 0; i < length; i++)
            {
                // The pool must be non-empty: with an empty pool Next returns 0 and Substring(0,
                // 1) throws.
                s += input.Substring(random.Next(0, input.Length), 1);
            }

            return s;
        }
        /// <summary>
        /// Get Defined Language Current Chinese Week
        /// </summary>
        /// <returns>"Week"</returns>
        public static string Week()
        {
            // Indexes a seven-element array by DayOfWeek, where Sunday is 0, reading the local
            // clock on each call.
            return new string[] {
            "星期日",
            "星期一",
            "星期二",
            "星期三",
            "星期四",
            "星期五",
            "星期六"}[Convert.ToInt32(System.DateTime.Now.DayOfWeek)];
        }

        #endregion Library Functions
    }
}
