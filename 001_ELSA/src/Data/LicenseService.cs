using System;
using System.Security.Cryptography;


namespace ELSA.Data
{
    /// <summary>
    /// Static Helper class to create portable LicenseService
    /// </summary>
    public static class LicenseService
    {
        #region private Method to add special character after group of keys
        /// <summary>
        /// Private method to add special character after group of keys
        /// </summary>
        /// <param name="length">License length</param>
        /// <param name="str">Array character sequence</param>
        /// <param name="newKey">New license serial key holder</param>
        /// <returns></returns>
        private static string AppendSpecifiedStr(int length, string str, char[] newKey)
        {
            // Emits groups of four characters joined by str; for length 16 this gives
            // "ABCD-EFGH-IJKL-MNOP".
            string temp = "";
            int m = 0;
            for (int i = 0; i < length; i++)
            {
                m = i;
                for (; m < 4 + i; m++)
                {
                    temp += newKey[m].ToString();
                }

                // Stops before appending a separator after the last group, so length must be a
                // multiple of four.
                if (m == length) break;

                i = m - 1;
                temp += str;
            }
            return temp;
        }
        #endregion

        /// <summary>
        /// GetSerialKeyAlphaNumaric method is used to generate license serial key with alpha & numaric literal.
        /// </summary>
        /// <param name="keyLength">Numaric value based on license key length</param>
        /// <returns>Alpha Numaric license serial key</returns>
        public static string GetSerialKeyAlphaNumaric(LicenseLength keyLength)
        {
            
	        Guid g = Guid.NewGuid();
            // The "N" format yields 32 hex digits with no hyphens, so a key length above 32 throws
            // in Substring.
            char[] randomChars = g.ToString("N").Substring(0, (int)keyLength).ToUpper().ToCharArray();
           
            string newKey = "";
            switch (keyLength)
            {
                case LicenseLength.SN16:
                    newKey = AppendSpecifiedStr(16, "-", randomChars);
                    break;
                case LicenseLength.SN20:
                    newKey = AppendSpecifiedStr(20, "-", randomChars);
                    break;
                case LicenseLength.SN24:
                    newKey = AppendSpecifiedStr(24, "-", randomChars);
                    break;
                case LicenseLength.SN28:
                    newKey = AppendSpecifiedStr(28, "-", randomChars);
                    break;
                case LicenseLength.SN32:
                    newKey = AppendSpecifiedStr(32, "-", randomChars);
                    break;
                default:
                    break;
            }
            return newKey;
        }

        public static string GetSerialKeyNumaric(LicenseNumLength keyLength)
		{
			// The added 4 keeps the value from being zero; a result reaching 10^length gains a
			// digit and is cut back by Substring.
			var number = Math.Round(NextSecureDouble()*Math.Pow(10,(int)keyLength) + 4);

			// Padding restores leading zeros, for example 42 with length 6 becomes "000042".
			var str = number.ToString ().PadLeft ((int)keyLength, '0');

			return str.Substring (0, (int)keyLength);
		}

		private static double NextSecureDouble()
		{
			var bytes = new byte[8];
			using (var rng = RandomNumberGenerator.Create ())
				rng.GetBytes (bytes);
			// The top 53 bits fill a double mantissa exactly, giving a value in [0, 1).
			return (BitConverter.ToUInt64 (bytes, 0) >> 11) / (double)(1UL << 53);
		}
    }
}
