/*
 * These tests check the string, number, SQL, image, random-id, id-collection and row-matching
 * helpers by calling each one with sample input and asserting the exact text or value it gives
 * back. Each fact stands alone. The drawing, image and printer facts write into or read from
 * TestEnv's work folder, and one fact switches the thread culture through TestEnv.InCulture. Most
 * cases pair a normal input with an empty, null, malformed or mismatched one, so the expected edge
 * behaviour is pinned next to the usual result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using LorveRel.Data.Core;
using LorveRel.Security;
using Xunit;

namespace LorveRel.Tests
{
    /// <summary>
    /// Every fact calls the helpers only through static or fresh instances, so the facts share no
    /// state apart from TestEnv's folder.
    /// </summary>
    public class UtilTests
    {
        [Fact]
        public void BracketedListsAreBuiltAndSplit()
        {
            // AddStr brackets each item and joins items with commas; an empty list gives just
            // "[a]".
            Assert.Equal("[a]", UtilStr.AddStr("", "a"));
            // The new item is trimmed before it is bracketed, so " b " becomes "[b]".
            Assert.Equal("[a],[b]", UtilStr.AddStr("[a]", " b "));
            // An existing list without brackets gets bracketed as well, so "x" turns into "[x]";
            // AppendToStr on the next line leaves the existing text as it is.
            Assert.Equal("[x],[b]", UtilStr.AddStr("x", "b"));
            Assert.Equal("x,[b]", UtilStr.AppendToStr("x", "b"));
            Assert.Equal("[a],[b]", UtilStr.ArrayToStr(new[] { "a", "b" }));
            Assert.Equal("[a];[b]", UtilStr.ArrayToStrEx(new[] { "a", "b" }, ";"));

            // Splitting happens only at top-level commas, and one outer bracket pair is stripped
            // from each part: " [a,[b,c]], d ,[e]" gives "a,[b,c]", then the trimmed "d", then
            // "e".
            Assert.Equal(new[] { "a,[b,c]", "d", "e" }, (string[])UtilStr.StrToArray(" [a,[b,c]], d ,[e]"));
            Assert.Equal(new[] { "a", "b" }, (string[])UtilStr.StrToArrayEx("a||b", "||"));
            // A null list gives an empty array, not null.
            Assert.Empty(UtilStr.StrToArray(null));
            Assert.Equal("b", UtilStr.GetItemFromStrEx("a;b", 1, ";"));
            // An index past the last item gives "" rather than throwing.
            Assert.Equal("", UtilStr.GetItemFromStrEx("a;b", 2, ";"));
            // FormatStr removes all bracket levels, so "[a],[b,[c]]" flattens to "a,b,c".
            Assert.Equal("a,b,c", UtilStr.FormatStr("[a],[b,[c]]"));

            // Keys are upper-cased and a repeated key keeps its first value: "a" and "A" share key
            // "A", which holds "1", so three names give two entries.
            Hashtable loTable = UtilStr.StrToHashtable("a,b,A", "1,2,3");
            Assert.Equal(2, loTable.Count);
            Assert.Equal("1", loTable["A"]);
            // When the number of names differs from the number of values, the hashtable and
            // dictionary builders return null.
            Assert.Null(UtilStr.StrToHashtable("a,b", "1"));
            // Dictionary keys are trimmed as well as upper-cased, so " k " becomes "K".
            Dictionary<string, object> loDictionary = UtilStr.StrToDictionary(" k ,v", "1,2");
            Assert.Equal("1", loDictionary["K"]);
            Assert.Null(UtilStr.StrToDictionary("a", "1,2"));
        }

        [Fact]
        public void TextHelpersCutConvertAndPick()
        {
            // Surrounding spaces are ignored, and both "yes" and "1" count as true.
            Assert.True(UtilStr.StrToBool(" yes "));
            Assert.True(UtilStr.StrToBool("1"));
            Assert.False(UtilStr.StrToBool("no"));
            Assert.False(UtilStr.StrToBool(null));
            Assert.Equal(new DateTime(2021, 3, 4), UtilStr.StrToDt("2021-03-04"));
            // Text that is not a date falls back to 1 January 1900.
            Assert.Equal(new DateTime(1900, 1, 1), UtilStr.StrToDt("not a date"));
            Assert.Equal("ABC", UtilStr.UAndT(" abc "));
            Assert.Equal("", UtilStr.UAndT((string)null));
            Assert.Equal("ababab", UtilStr.Replicate("ab", 3));
            // TrimEnd removes any mix of the listed characters from the end, so the whole ",;,"
            // tail goes.
            Assert.Equal("abc", UtilStr.TrimEnd("abc,;,", ",;"));
            Assert.Equal("key", UtilStr.GetLeft("key=value", "="));
            // GetRight keeps the separator at the front of what it returns.
            Assert.Equal("=value", UtilStr.GetRight("key=value", "="));
            Assert.Equal("mid", UtilStr.Between("<a>mid</a>", "<a>", "</a>"));
            // BetweenArr is an instance method; the unclosed "(3" yields no item.
            Assert.Equal(new List<string> { "1", "2" }, new UtilStr().BetweenArr("(1) x (2) (3", "(", ")"));
            Assert.Equal("cba", UtilStr.StrReverse("abc"));
            // Week depends on today's date, so the test only checks that the result is one of the
            // seven listed names.
            Assert.Contains(UtilStr.Week(), new[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" });

            // With these flags the result is 12 characters drawn only from digits and capitals.
            Assert.Matches("^[0-9A-Z]{12}$", UtilStr.GetRnd(12, true, false, true, false, ""));
            // With every flag off, only the characters in the last argument are used.
            Assert.Matches("^x{4}$", UtilStr.GetRnd(4, false, false, false, false, "x"));
            // A length of 0 returns null.
            Assert.Null(UtilStr.GetRnd(0, true, true, true, true, ""));
            Assert.Matches("^[a-z]{10}$", UtilStr.getRandomizer(10, false, false, true, false));
            Assert.Matches("^[^0-9a-zA-Z]{10}$", UtilStr.getRandomizer(10, false, true, false, false));
        }

        [Fact]
        public void DrawingValuesRoundTripThroughText()
        {
            // The alpha channel is dropped, so only "r,g,b" is written.
            Assert.Equal("10,20,30", UtilStr.colorToStr(Color.FromArgb(128, 10, 20, 30)));
            Assert.Equal(Color.FromArgb(10, 20, 30), UtilStr.colorFromStr("10,20,30"));
            // Text with fewer than three parts gives Color.Black.
            Assert.Equal(Color.Black, UtilStr.colorFromStr("10,20"));

            RectangleF loRect = new RectangleF(1.5f, 2, 30, 40);
            Assert.Equal("1.5,2,30,40", UtilStr.rectToStr(loRect));
            Assert.Equal(loRect, UtilStr.rectFromStr(UtilStr.rectToStr(loRect)));
            // A rectangle text with three parts gives RectangleF.Empty.
            Assert.Equal(RectangleF.Empty, UtilStr.rectFromStr("1,2,3"));

            Font loFont = new Font(FontFamily.GenericSansSerif, 10.5f, FontStyle.Bold | FontStyle.Underline);
            string lcFont = UtilStr.fontToStr(loFont);
            // The font text lists only the style flags that are set, each marked "Y".
            Assert.Equal("Name:" + loFont.Name + ",Size:10.5,Underline:Y,Bold:Y", lcFont);
            Font loBack = UtilStr.fontFromStr(lcFont);
            Assert.Equal(loFont.Name, loBack.Name);
            Assert.Equal(10.5f, loBack.Size);
            Assert.Equal(FontStyle.Bold | FontStyle.Underline, loBack.Style);
            // A font text without Size falls back to 8 points.
            Assert.Equal(8f, UtilStr.fontFromStr("Italic:Y").Size);

            // Under a culture with a decimal comma the text stays the same and reads back.
            TestEnv.InCulture("de-DE", () =>
            {
                // The rectangle and font texts keep the point as decimal separator under de-DE, so
                // text written under one culture reads back under another.
                Assert.Equal("1.5,2,30,40", UtilStr.rectToStr(loRect));
                Assert.Equal(loRect, UtilStr.rectFromStr(UtilStr.rectToStr(loRect)));
                Assert.Equal(10.5f, UtilStr.fontFromStr(UtilStr.fontToStr(loFont)).Size);
            });
        }

        [Fact]
        public void PrinterSettingsRoundTripThroughText()
        {
            // The empty Collate entry is read, but it does not show up again when the settings are
            // written back out.
            PrinterSettings loPrinter = UtilStr.PrinterSettingFromStr("[PrinterName=PDF],[FromPage=2],[ToPage=5],[Copies=3],[Collate=]");
            string lcPrinter = UtilStr.PrinterSettingToStr(loPrinter);
            Assert.Equal("[PrinterName=PDF],[FromPage=2],[ToPage=5],[Copies=3]", lcPrinter);
            // A null page setting is written as "[Default]" after the bracketed printer part.
            Assert.Equal("[" + lcPrinter + "],[Default]", UtilStr.PrinterPageSettingToStr(loPrinter, null));

            PageSettings loPage = new PageSettings(loPrinter);
            loPage.Landscape = true;
            // Margins takes left, right, top, bottom, while the text lists Left, Top, Right,
            // Bottom, so 10,20,30,40 show up as Left 10, Top 30, Right 20, Bottom 40.
            loPage.Margins = new Margins(10, 20, 30, 40);
            string lcAll = UtilStr.PrinterPageSettingToStr(loPrinter, loPage);
            Assert.StartsWith("[" + lcPrinter + "],[[LeftMargin=10],[TopMargin=30],[RightMargin=20],[BottomMargin=40],", lcAll);
            Assert.Contains("[PaperSize=" + UtilStr.PaperSizeToStr(loPage.PaperSize) + "]", lcAll);
            Assert.Contains("[Landscape=Yes]", lcAll);
            // The paper size text has a space before its third bracket, and the test matches that
            // format exactly.
            Assert.Equal(string.Format("[{0}],[{1}], [{2}]", loPage.PaperSize.Kind, loPage.PaperSize.Width, loPage.PaperSize.Height),
                UtilStr.PaperSizeToStr(loPage.PaperSize));
        }

        [Fact]
        public void ValuesConvertLeniently()
        {
            // Spaces, thousands commas and trailing text are dropped: " -1,234.5 kg" gives
            // -1234.5.
            Assert.Equal(-1234.5m, Utils.ValD(" -1,234.5 kg"));
            // Only the first point counts as decimal, so "1.2.3" reads as 1.23.
            Assert.Equal(1.23m, Utils.ValD("1.2.3"));
            // A lone "-" or an empty string gives 0.
            Assert.Equal(0m, Utils.ValD("-"));
            Assert.Equal(0m, Utils.ValD(""));
            Assert.Equal(12m, Utils.ValD((object)" 12 "));
            // ValI cuts toward zero, so "-3.9" becomes -3.
            Assert.Equal(-3, Utils.ValI("-3.9"));
            // ValI64 also takes thousands commas and holds values past the int range.
            Assert.Equal(5000000000L, Utils.ValI64("5,000,000,000"));
            Assert.Equal(2.5f, Utils.ValSingle("2.5"));
            Assert.Equal(0f, Utils.ValSingle("x"));
            Assert.True(Utils.ObjToBool("Y"));
            Assert.False(Utils.ObjToBool(null));
            Assert.True(Utils.IsNum("0123"));
            // IsNum accepts digits only, with leading zeros allowed and no point.
            Assert.False(Utils.IsNum("1.5"));
            Assert.True(Utils.IsOdd(-3));
            Assert.False(Utils.IsOdd(4));
        }

        [Fact]
        public void SqlTextIsQuotedAndComposed()
        {
            Assert.Equal("O''Neil", Utils.AreaToSQL("O'Neil"));
            // AreaToSQLcs doubles single quotes and writes each double quote as four single
            // quotes.
            Assert.Equal("O''Neil''''", Utils.AreaToSQLcs("O'Neil\""));
            Assert.Equal(" case Sex when 'M' then 'Male'  when 'F' then 'Fe''male'  end as SexName",
                Utils.CvFieldInSql("Sex", "M,F", "Male,Fe'male", "SexName"));
            // An alias of only spaces falls back to the field name.
            Assert.EndsWith(" end as Sex", Utils.CvFieldInSql("Sex", "M", "Male", " "));
            // When the codes and names lists have different counts, the result is "".
            Assert.Equal("", Utils.CvFieldInSql("Sex", "M,F", "Male", ""));
            // With the third argument true, the condition starts with " and " and the value's
            // quotes are doubled.
            Assert.Equal(" and  Name = 'O''Neil'", Utils.GetQuerySQL("Name", "O'Neil", true));
            Assert.Equal(" Name = ''", Utils.GetQuerySQL("Name", null));
            // A blank field name gives no condition at all.
            Assert.Equal("", Utils.GetQuerySQL(" ", "x"));
            // IsHasSqlESC returns the SQL escape character it finds, or "N" when there is none.
            Assert.Equal("'", Utils.IsHasSqlESC("a'b"));
            Assert.Equal("N", Utils.IsHasSqlESC("ab"));
            string lcField = "Day";
            // SmallDate takes the field by ref and gives a convert expression with style 120,
            // aliased to the field name.
            Assert.Equal("(convert(char(10),Day,120)) as Day", new Utils().SmallDate(ref lcField, ""));
        }

        [Fact]
        public void TextEncodingsAndBytesRoundTrip()
        {
            string lcEncoded = Utils.Encode("a b&c=d");
            // The encoded text contains no percent signs, yet Decode still restores the original.
            Assert.DoesNotContain("%", lcEncoded);
            Assert.Equal("a b&c=d", Utils.Decode(lcEncoded));
            // Markup characters become entities that begin with ";" instead of "&".
            Assert.Equal("a;lt;b;gt;", Utils.FormatCodeToXML("a<b>"));
            Assert.Equal("<a&b>", Utils.FormatXMLToCode(";lt;a;amp;b;gt;"));

            Assert.Equal(new ArrayList { 1, 2 }, Utils.ArrayToArrayList(new[] { 1, 2 }));
            int[] laValues = { 1, 2, 3 };
            Utils.ReverseArray(laValues);
            Assert.Equal(new[] { 3, 2, 1 }, laValues);
            // Each byte is written as two upper-case hex digits followed by a space, trailing
            // space included.
            Assert.Equal("3E A4 ", Utils.ByteToString(new byte[] { 0x3E, 0xA4 }));
            Assert.Equal(new byte[] { 0x3E, 0xA4 }, Utils.StringToByte("3E A4 "));
            Assert.Equal(new byte[] { 0xC3, 0xA9 }, Utils.StringToBytes("\u00e9", Encoding.UTF8));
            Assert.Equal("\u00e9", Utils.BytesToString(new byte[] { 0xC3, 0xA9 }, Encoding.UTF8));
        }

        [Fact]
        public void ImagesTravelAsBytesAndFiles()
        {
            Bitmap loImage = new Bitmap(4, 3);
            loImage.SetPixel(1, 1, Color.Red);
            byte[] laBytes = Utils.BytesFromImage(loImage);
            // The result comes back as object: a Bitmap for valid image bytes.
            Bitmap loBack = Assert.IsType<Bitmap>(Utils.BytesToImage(laBytes));
            Assert.Equal(Color.Red.ToArgb(), loBack.GetPixel(1, 1).ToArgb());
            // DBNull gives "", empty bytes give null, and bytes that are not an image give a
            // string.
            Assert.Equal("", Utils.BytesToImage(DBNull.Value));
            Assert.Null(Utils.BytesToImage(new byte[0]));
            Assert.IsType<string>(Utils.BytesToImage(new byte[] { 1, 2, 3 }));
            Assert.Null(Utils.BytesFromImage(null));

            string lcFile = TestEnv.PathOf("pixel.bmp");
            Assert.True(FileFuns.SaveImageToFile(lcFile, loImage));
            // An empty path makes the save return false instead of throwing.
            Assert.False(FileFuns.SaveImageToFile("", loImage));
            Assert.Equal(new Size(4, 3), Utils.LoadImage(lcFile).Size);
            // A missing file loads as null.
            Assert.Null(Utils.LoadImage(TestEnv.PathOf("none.bmp")));
            using (Graphics loGraphics = Graphics.FromImage(loImage))
            {
                // With 96 pixels and true, the result is 96 divided by the graphics' horizontal
                // DPI.
                Assert.Equal(96 / loGraphics.DpiX, Utils.PixelsToInch(loGraphics, 96, true));
            }
        }

        [Fact]
        public void RandomIdsHaveTheirShapes()
        {
            // The upper bound is 99999998, not 99999999.
            Assert.InRange(RandomUtil.GetIntRandom(), 10000000, 99999998);
            Assert.Matches("^R[1-9][0-9]{7}$", RandomUtil.GetRandom());
            // The result is "+", eight digits with the first nonzero, then " GS".
            Assert.Matches(@"^\+[1-9][0-9]{7} GS$", RandomUtil.GetRandom1());
            Assert.Matches("^TR[0-9]{8}$", RandomUtil.GetNextDataTableName());
            Assert.Matches("^[0-9a-f]{32}$", RandomUtil.GetGUID());
            Assert.Matches("^[0-9a-z]{12}$", RandomUtil.UUID());
            Assert.Matches("^[0-9a-f]{1,16}$", RandomUtil.GuidTo16String());
            Assert.NotEqual(RandomUtil.GuidToLongID(), RandomUtil.GuidToLongID());
            Assert.NotEqual(RandomUtil.GenerateGuid(), RandomUtil.GenerateGuid());

            string lcCode = RandomUtil.GetRandomCode("a,b,c", 20);
            Assert.Matches("^[abc]{20}$", lcCode);
            // GetRandomCode never puts the same item twice in a row, so each character is checked
            // against the one before it.
            for (int i = 1; i < lcCode.Length; i++)
            {
                Assert.NotEqual(lcCode[i - 1], lcCode[i]);
            }
            string lcUnique = RandomUtil.GetRandomString(59);
            // 59 characters that are all different and never contain '0'.
            Assert.Equal(59, new HashSet<char>(lcUnique).Count);
            Assert.DoesNotContain('0', lcUnique);
        }

        [Fact]
        public void IdCollectionsFindItemsByIdIgnoringCase()
        {
            IdCollection loItems = new IdCollection();
            snIdName loCash = new snIdName("7", "Cash");
            SqlSPPar loPar = new SqlSPPar(" Rate ", SqlDbType.Int);
            loItems.Add(loCash);
            loItems.Add(loPar);
            // Ids are trimmed and compared without case, so " Rate " is found by "rate" at
            // position 1.
            Assert.Equal(1, loItems.IndexOf("rate"));
            Assert.Same(loPar, loItems["RATE"]);
            Assert.Same(loCash, loItems[0]);
            // An index out of range, or an unknown id, gives null rather than throwing.
            Assert.Null(loItems[5]);
            Assert.Null(loItems["none"]);
            Assert.True(loItems.Contains(new snIdName(" 7 ", "other")));
            // Equality and hashing agree on the trimmed Id, so a new item with Id " 7" and another
            // name is found in a HashSet.
            Assert.Contains(new snIdName(" 7 ", "other"), new HashSet<snIdName> { loCash });
            loItems.Remove("RATE");
            Assert.False(loItems.Contains("rate"));
            loItems.Remove(loCash);
            Assert.Empty(loItems);

            // Only the first two ':' parts are read; "extra" is ignored, and a lone id gives Name
            // "".
            snIdName loParsed = snIdName.FromFullString("7:Cash:extra");
            Assert.Equal("7", loParsed.Id);
            Assert.Equal("Cash", loParsed.Name);
            Assert.Equal("7:Cash", loParsed.FullString);
            Assert.Equal("", snIdName.FromFullString("9").Name);
            Assert.True(loParsed.Equals(loCash));
            // Equals compares a string against the trimmed Id, but an int 7 is not equal.
            Assert.True(loParsed.Equals(" 7"));
            Assert.False(loParsed.Equals(7));
            Assert.Equal("Cash", loParsed.ToString());
            // The int constructor stores the id as text, so 1 becomes "1".
            loParsed.Nodes.Add(new snIdName(1, null));
            Assert.Equal("1", loParsed.Nodes[0].Id);
        }

        [Fact]
        public void RowsMatchTextDateAndDecimalCriteria()
        {
            DataTable loTable = new DataTable();
            loTable.Columns.Add("Name");
            loTable.Columns.Add("Day", typeof(DateTime));
            loTable.Columns.Add("Amount", typeof(decimal));
            DataRow loRow = loTable.Rows.Add(" Apple ", new DateTime(2020, 5, 6), 1.50m);

            // Text is compared trimmed and without case, while decimals are compared by their
            // text, so "1.50" matches the stored 1.50m but "1.5" does not.
            Assert.True(DALibs.IsValuesMatch(loRow, "Name,Amount", "apple,1.50"));
            Assert.False(DALibs.IsValuesMatch(loRow, "Name,Amount", "apple,1.5"));
            // More values than names makes the match fail.
            Assert.False(DALibs.IsValuesMatch(loRow, "Name", "apple,1"));
            // In the dictionary form values are compared by value, so 1.5m matches 1.50m.
            Assert.True(DALibs.IsValuesMatch(loRow, new Dictionary<string, object> { { "Day", new DateTime(2020, 5, 6) }, { "Amount", 1.5m } }));
            Assert.False(DALibs.IsValuesMatch(loRow, new Dictionary<string, object> { { "Day", new DateTime(2020, 5, 7) } }));
            // An empty criteria dictionary or a null row never matches.
            Assert.False(DALibs.IsValuesMatch(loRow, new Dictionary<string, object>()));
            Assert.False(DALibs.IsValuesMatch(null, "Name", "Apple"));
            // CompareStatic does not treat the string "1" and the int 1 as equal.
            Assert.False(DALibs.CompareStatic("1", 1));
            Assert.False(DALibs.CompareStatic("1", null));

            Assert.Equal("Col", DALibs.GetColumnId("Tab.Col"));
            Assert.Equal("Tab", DALibs.GetTableId("Tab.Col"));
            // A name with more than one dot is returned whole as the column id.
            Assert.Equal("a.b.c", DALibs.GetColumnId("a.b.c"));
        }
    }
}
