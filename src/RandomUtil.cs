/*
 * Produces random numbers, codes and identifiers through static calls. GetIntRandom, GetRandom and
 * GetRandom1 share one Random held in _random, which is created lazily and seeded once from four
 * cryptographic bytes; GetNextDataTableName builds on GetRandom. GetRandomCode and GetRandomString
 * make their own Random on each call. The GUID-based methods draw on Guid.NewGuid instead of
 * Random, and GenerateGuid keeps a random GUID but overwrites its last six bytes with the current
 * day and time of day.
 */
using System;

/// <summary>  
/// 随机数操作类  
/// </summary>  
namespace LorveRel
{
    /// <summary>  
    /// 此类主要用于生成随机数  
    /// </summary>  
    public sealed class RandomUtil
    {
        //设置一个随机数作为种子  
        private static Random _random;

        /// <summary>       
        /// 获取随机数种子       
        /// </summary>       
        /// <returns></returns>        
        private static int GetRandomSeed()
        {
            // Four bytes from the cryptographic generator become the seed; BitConverter reads them
            // as a signed int, so the seed can be negative.
            byte[] bytes = new byte[4];
            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>       
        /// 生成一个整数随机数       
        /// </summary>       
        /// <returns>整数随机数</returns>       
        public static int GetIntRandom() //产生8位以上随机数字
        {
            // _random is created on the first call to this method, GetRandom or GetRandom1, and
            // all three then reuse it, so later calls continue one sequence.
            if (_random == null)
            {
                _random = new Random(GetRandomSeed());
            }

            // The upper bound of Next is exclusive, so the result runs from 10000000 to 99999998
            // and always has exactly eight digits.
            return _random.Next(10000000, 99999999);
        }

        /// <summary>       
        /// 生成R开头的随机数       
        /// </summary>       
        /// <returns>随机数字符串</returns>       
        public static string GetRandom()
        {
            if (_random == null)
            {
                _random = new Random(GetRandomSeed());
            }

            int iRandom = _random.Next(10000000, 99999999);

            // For example, 12345678 becomes "R12345678", which is always nine characters.
            return "R" + iRandom.ToString();
        }
        /// <summary>       
        /// 生成+ 开头、GS结尾的随机数       
        /// </summary>       
        /// <returns>随机数字符串</returns>       
        public static string GetRandom1()
        {
            if (_random == null)
            {
                _random = new Random(GetRandomSeed());
            }

            int iRandom = _random.Next(10000000, 99999999);

            // For example, 12345678 becomes "+12345678 GS", with a space before GS.
            return "+" + iRandom.ToString() + " GS";
        }

        /// <summary>       
        /// 生成随机字符（不重复）       
        /// </summary>       
        /// <param name="allChar">做随机码的数字及字母</param>       
        /// <param name="CodeCount">验证码长度</param>       
        /// <returns>返回所要生成的验证码</returns>       
        public static string GetRandomCode(string allChar, int CodeCount)
        {
            // allChar is split on commas, so each entry is one unit and may be longer than one
            // character; "a,b,c" yields three entries.
            string[] arr = allChar.Split(',');
            string randomCode = "";
            int temp = -1;
            Random rand = new Random();

            for (int i = 0; i < CodeCount; i++)
            {
                if (temp != -1)
                {
                    // From the second pick on, a new Random is seeded from the previous index, the
                    // loop counter and the clock ticks cast to int.
                    rand = new Random(temp * i * ((int)DateTime.Now.Ticks));
                }

                int t = rand.Next(arr.Length);
                // Only the immediately preceding index is rejected, so neighbouring entries differ
                // but an entry can recur later; with "a,b,c" and a count of 4, "abac" is possible.
                while (temp == t)
                {
                    t = rand.Next(arr.Length);
                }

                temp = t;
                randomCode += arr[t];
            }

            return randomCode;
        }

        /// <summary>       
        /// 获取下一个数据表的名称       
        ///   
        /// 生成规则：“T”+GetRandom的结果       
        /// </summary>       
        /// <returns>返回字符串格式的结果</returns>       
        public static string GetNextDataTableName()
        {
            // The result is "T" followed by GetRandom's value, such as "TR12345678", which is ten
            // characters.
            string strRandom = GetRandom();
            return "T" + strRandom;
        }

        /// <summary>  
        /// 生成一个32位的无符号字符串GUID  
        /// </summary>  
        /// <returns>32位无符号字符串</returns>  
        public static string GetGUID()
        {
            // Format "N" gives 32 lowercase hex digits, with no hyphens or braces.
            return Guid.NewGuid().ToString("N");
        }


        public static string UUID()
        {
            // The first eight bytes of a new GUID are read as a long and made non-negative, which
            // gives a decimal string of up to 19 digits.
            string uniqueID = Math.Abs(BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0)).ToString();
            byte[] bytes = new byte[uniqueID.Length];
            int num = 0;

            for (int i = 0; i < uniqueID.Length;)
            {
                // Convert.ToByte on a char gives its character code, so the digit '1' becomes 49,
                // not 1.
                byte temp = Convert.ToByte(uniqueID[i]);
                int shift = 1;

                // 两位数字

                if ((i + 1) < uniqueID.Length)
                {
                    // The two character codes are packed as (first << 4) + second and cut to one
                    // byte; for "12" that is 784 + 50 = 834, which is stored as 66.
                    byte temp1 = Convert.ToByte(uniqueID[i + 1]);

                    // 两位数字组成一个byte  

                    bytes[num] = (byte)((temp << 4) + temp1);

                    shift = 2;
                }

                else
                {
                    // 单独一位数字
                    bytes[num] = temp;
                }

                // 三位数字
                if ((i + 3) < uniqueID.Length && Convert.ToInt16(uniqueID.Substring(i, 3)) < 256)
                {
                    // When at least four characters remain and the next three digits form a number
                    // under 256, that number replaces the packed byte; for "123..." the byte
                    // becomes 123 and three characters are consumed.
                    bytes[num] = Convert.ToByte(uniqueID.Substring(i, 3));
                    shift = 3;
                }

                num++;
                i = i + shift;
            }

            // Only the first num bytes were filled, so they are copied out before encoding.
            byte[] realByte = new byte[num];
            for (int i = 0; i < num; i++)
                realByte[i] = bytes[i];
            string str = Convert.ToBase64String(realByte);
            str = str.ToLower();
            str = str.Replace("/", "");
            str = str.Replace("+", "");
            str = str.Replace("=", "");
            // The Base64 text is lowercased and stripped of '/', '+' and '='. The method then
            // calls itself with a fresh GUID until exactly twelve characters remain.
            if (str.Length == 12)
                return str;
            else
                return UUID();

        }

        /// <summary>
        /// 生成GUID ConvertTo16String UUID
        /// </summary>
        /// <returns></returns>
        public static string GuidTo16String()
        {
            long i = 1;
            // Each GUID byte plus one is multiplied into a long, and the current tick count is
            // subtracted; the result is written in lowercase hex, and a negative value prints in
            // its 16-digit two's-complement form.
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= (b + 1);
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }
        public static long GuidToLongID()
        {
            // The first eight GUID bytes are read as a signed long, so the ID can be negative.
            return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
        }

        /// <summary>  
        /// 获取随机数种子  
        /// </summary>  
        /// <returns></returns>  
        private static int getNewSeed()
        {
            // This seeds GetRandomString the same way GetRandomSeed seeds _random.
            byte[] bytes = new byte[4];
            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>  
        /// 生成随机字母加数字  
        /// </summary>  
        /// <param name="len">字符串长度</param>  
        /// <returns></returns>  
        public static string GetRandomString(int len)
        {
            // The pool has 59 characters: the digits 1 to 9 and both letter cases, with 0, o and O
            // left out.
            string strBase = "123456789abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ";


            string tempStr = string.Empty;
            Random rnd = new Random(getNewSeed());
            while (tempStr.Length < len)
            {
                string data = strBase[rnd.Next(0, strBase.Length)].ToString();
                // A character already in the result is drawn again, so each character appears at
                // most once; a len of zero or less returns an empty string.
                if (tempStr.IndexOf(data) == -1)
                    tempStr += data;
            }

            return tempStr;
        }
        public static Guid GenerateGuid()
        {
            byte[] guidArray = System.Guid.NewGuid().ToByteArray();

            // days counts whole days from the base date in the code, and msecs is the time since
            // midnight, later turned into units of about 3.33 ms; at noon that is 43200000 /
            // 3.333333, about 12960001.
            DateTime baseDate = new DateTime(1900, 1, 1);
            DateTime now = DateTime.Now;

            // Get the days and milliseconds which will be used to build the byte string   
            TimeSpan days = new TimeSpan(now.Ticks - baseDate.Ticks);
            TimeSpan msecs = now.TimeOfDay;

            // Convert to a byte array   
            // Note that SQL Server is accurate to 1/300th of a millisecond so we divide by 3.333333  
            byte[] daysArray = BitConverter.GetBytes(days.Days);
            byte[] msecsArray = BitConverter.GetBytes((long)(msecs.TotalMilliseconds / 3.333333));

            // Reverse the bytes to match SQL Servers ordering   
            Array.Reverse(daysArray);
            Array.Reverse(msecsArray);

            // Copy the bytes into the guid   
            Array.Copy(daysArray, daysArray.Length - 2, guidArray, guidArray.Length - 6, 2);
            // On a little-endian machine the reversal puts the low-order bytes last. The last two
            // day bytes therefore land in GUID bytes 10 and 11, and the last four time bytes land
            // in bytes 12 to 15, most significant first; bytes 0 to 9 stay random.
            Array.Copy(msecsArray, msecsArray.Length - 4, guidArray, guidArray.Length - 4, 4);

            return new System.Guid(guidArray);
        }
    }
}
