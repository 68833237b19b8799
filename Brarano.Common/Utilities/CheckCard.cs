/*
 * Checks a resident identity number of 18 or 15 digits and derives a gender label and an age from
 * it. Reg_IdentityCard runs the checks, sets Valid and, on success, sets Xb; the age it leaves
 * comes from GetAge as a year difference. getCardBaseInfo skips the checks and recomputes Xb and
 * Age from the embedded birth date. Results live in instance fields, so each call overwrites what
 * the previous call left.
 */
using System;

namespace Brarano.Common.Utilities
{
    public class CheckCard
    {
        /// <summary>
        /// CheckACode looks up region prefixes as substrings of this list.
        /// </summary>
        private string address = "11x22x35x44x53x12x23x36x45x54x13x31x37x46x61x14x32x41x50x62x15x33x42x51x63x21x34x43x52x64x65x71x81x82x91";
        private bool valid;
        /// <summary>
        /// CheckValidCode pairs these weights with the first 17 digits by position. vCode maps the
        /// weighted sum modulo 11 to the expected last character.
        /// </summary>
        private static int[] weight = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        private static char[] vCode = { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };


        private int age = 0;
        public int Age
        {
            get { return age; }
            set { age = value; }
        }

        private string xb = string.Empty;
        public string Xb
        {
            get { return xb; }
            set { xb = value; }
        }

        ///<summary>
        /// 构造函数
        ///</summary>
        public CheckCard() { }

        /// <summary>
        /// 验证身份证的有效性
        /// </summary>
        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }

        public void getCardBaseInfo(string num)
        {

            // Other lengths leave Xb and Age as they were; a null num throws.
            if (num.Length == 18)
            {
                // Digits 15 to 17 form the sequence code; an even code sets 女 and an odd one sets
                // 男.
                int code = Convert.ToInt32(num.Substring(14, 3));
                if (code % 2 == 0)
                    this.Xb = "女";
                else
                    this.Xb = "男";

                DateTime now = DateTime.Now;
                // The birth date comes from digits 7 to 14; an impossible date makes
                // DateTime.Parse throw.
                DateTime birthDate = DateTime.Parse(num.Substring(6, 4) + "-" + num.Substring(10, 2) + "-" + num.Substring(12, 2) + " 00:00:00");
                TimeSpan sinceBirth = now - birthDate;

                // Age counts whole 365-day spans, so 3650 days since birth gives 10.
                this.age = sinceBirth.Days / 365;

            }
            else if (num.Length == 15)
            {
                int code = Convert.ToInt32(num.Substring(12, 3));
                if (code % 2 == 0)
                    this.Xb = "女";
                else
                    this.Xb = "男";

                DateTime now = DateTime.Now;
                // The 15-digit form carries a two-digit year, which is read as 19xx.
                DateTime birthDate = DateTime.Parse("19" + num.Substring(6, 2) + "-" + num.Substring(8, 2) + "-" + num.Substring(10, 2) + " 00:00:00");
                TimeSpan sinceBirth = now - birthDate;

                this.age = sinceBirth.Days / 365;


            }


        }

        /// <summary>
        /// 验证身份证的有效性
        /// </summary>
        public bool Reg_IdentityCard(string num)
        {
            if (num.Length == 18)
            {
                // The checks run in the order checksum, region, birth year, and the first failure
                // decides. GetAge also stores the age as a side effect.
                if (!CheckValidCode(num.Substring(0, 17), num[17])) valid = false;
                else if (!CheckACode(num.Substring(0, 2))) valid = false;
                else if (!GetAge(num.Substring(6, 4))) valid = false;
                else valid = true;

                if (valid)
                {
                    int code = Convert.ToInt32(num.Substring(14, 3));
                    if (code % 2 == 0)
                        this.Xb = "女";
                    else
                        this.Xb = "男";
                    this.Age = this.age;
                    return true;
                }
                else
                {
                    valid = false;
                    return false;
                }
            }
            else if (num.Length == 15)
            {
                // The 15-digit form has no check character, so only the region and the year are
                // tested.
                if (!CheckACode(num.Substring(0, 2))) valid = false;
                else if (!GetAge("19" + num.Substring(6, 2))) valid = false;
                else valid = true;

                if (valid)
                {
                    int code = Convert.ToInt32(num.Substring(12, 3));
                    if (code % 2 == 0)
                        this.Xb = "女";
                    else
                        this.Xb = "男";
                    return true;
                }
                else
                {
                    valid = false;
                    return false;
                }
            }
            else
            {
                valid = false;
                return false;
            }
        }

        /// <summary>
        /// 检验身份证号最后一位校验位
        /// </summary>
        /// <param name="input17">身份证号前17位</param>
        /// <param name="last">身份证号最后一位</param>
        /// <returns></returns>
        private bool CheckValidCode(string input17, char last)
        {
            // The comparison is exact, so a lowercase x as the last character does not match 'X'.
            if (last == CheckValidCode(input17)) return true;
            else return false;
        }

        /// <summary>
        ///　获得身份证最后一位校验位
        /// </summary>
        /// <param name="input17">身份证前17位</param>
        /// <returns></returns>
        private char CheckValidCode(string input17)
        {
            int sum = 0;
            int current;
            for (int i = 0; i < 17; i++)
            {
                // Subtracting 48 turns a digit character into its value. For example, 17 ones sum
                // to 100 (the total of the weights); 100 % 11 is 1, and vCode[1] is '0'.
                current = Convert.ToInt32(input17[i]) - 48;//把char型转化为int型
                sum += (current * weight[i]);
            }
            return vCode[sum % 11];
        }

        /// <summary>
        /// 出生年份检验并计算年龄
        /// </summary>
        /// <param name="input4"></param>
        /// <returns></returns>
        private bool GetAge(string input4)
        {
            try
            {
                // Age is the current year minus the birth year, ignoring month and day. A
                // non-numeric year throws inside the try, and the method returns false.
                age = System.DateTime.Now.Year - Convert.ToInt32(input4);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 地区代码检验
        /// </summary>
        /// <param name="input2"></param>
        /// <returns></returns>
        private bool CheckACode(string input2)
        {
            if (address.IndexOf(input2) != -1)
                return true;
            else
                return false;
        }
    }
}
