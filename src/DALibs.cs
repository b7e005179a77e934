/*
 * Checks a DataRow against field/value criteria and splits "table.column" identifiers. The string
 * overload of IsValuesMatch builds a dictionary from a field list and a value list through
 * UtilStr.StrToDictionary. It then checks each criterion against the row column of the same name
 * and stops at the first mismatch. CompareStatic decides each check by the criterion value's
 * runtime type. Strings compare trimmed and case-insensitive. DateTime and decimal criteria
 * compare after the row text is converted through UtilStr.StrToDt or Utils.ValD. GetTableId and
 * GetColumnId split on a dot and keep one part.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
namespace LorveRel
{
	public class DALibs
	{
        public static bool IsValuesMatch(DataRow poDr, string pcFields,
            string pcValues)
        {
            Dictionary<string, object> foDictionary = 
                UtilStr.StrToDictionary(pcFields, pcValues);
            return IsValuesMatch(poDr, foDictionary);
        }

        public static bool IsValuesMatch(DataRow poDr,
            Dictionary<string, object> poCriteria)
        {
            // The result starts false, so a null row, a null dictionary or an empty dictionary
            // returns false. A true result needs at least one criterion, with every criterion
            // matching.
            bool loValue = false;
            if (poDr != null && poCriteria != null)
            {
                foreach (string lcKey in poCriteria.Keys)
                {
                    object loObject = poCriteria[lcKey];
                    if (poDr[lcKey] != null)
                        loValue = CompareStatic(poDr[lcKey].ToString(), loObject);
                    else
                        loValue = false;
                    if (loValue == false)
                    {
                        return loValue;
                    }
                }
            }
            return loValue;
        }

        public static bool CompareStatic(string pcValue1, object poObject2)
        {
            bool llResult = false;
            // A null criterion never matches. Any type other than string, DateTime or decimal,
            // such as int or bool, also leaves the result false.
            if (poObject2 == null)
            {
                return llResult;
            }
            if (poObject2 is string)
            {
                llResult = string.Compare(pcValue1.Trim(), poObject2.ToString().Trim(), true) == 0;
            }
            if (poObject2 is DateTime)
            {
                llResult = DateTime.Compare(UtilStr.StrToDt(pcValue1), (DateTime)poObject2) == 0;
            }
            if (poObject2 is decimal)
            {
                llResult = decimal.Compare(Utils.ValD(pcValue1), Utils.ValD(poObject2.ToString())) == 0;
            }
            return llResult;
        }

        public static string GetColumnId(string pcTableAndColumn)
		{
			string result = pcTableAndColumn;
            Array array = UtilStr.StrToArrayEx(pcTableAndColumn, ".");
            // The result changes only when the split gives exactly two parts. Anything else
            // returns the input unchanged.
            if (array != null && array.Length == 2)
			{
				result = array.GetValue(1).ToString();
			}
			return result;
		}

		public static string GetTableId(string pcTableAndColumn)
		{
			string result = pcTableAndColumn;
            Array array = UtilStr.StrToArrayEx(pcTableAndColumn, ".");
            if (array != null && array.Length == 2)
			{
				result = array.GetValue(0).ToString();
			}
			return result;
		}
	}
}
