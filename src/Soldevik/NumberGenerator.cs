/*
 * Builds ids as prefix + 14-digit zero-padded millisecond timestamp + one counter digit + two
 * random characters from A-Z and 0-9. The timestamp is refreshed on the first call and whenever
 * the counter reaches 9, and it is bumped by one if the clock has not moved past it.
 */
using System;
using System.Text;
namespace Soldevik
{
    class NumberGenerator
    {
        private static int counter = 0;
        private static long minTimestamp = 0;
        private static readonly Random random = new Random();

        public static string GenerateId(string prefix)
        {
            var localCounter = counter++;
            // Trace: the first call uses digit 0, while calls two to nine use digits 1 to 8 with
            // the same timestamp. The tenth call uses digit 9, takes a new timestamp and wraps the
            // counter to 0.
            if (localCounter == 9 || minTimestamp == 0)
            {
                counter = (localCounter + 1) % 10;
                var timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                if (timestamp <= minTimestamp)
                {
                    minTimestamp = minTimestamp + 1;
                }
                else
                {
                    minTimestamp = timestamp;
                }
            }
            return prefix + ZeroPad(minTimestamp, 14) + localCounter + GenerateRandomString();
        }

        private static string ZeroPad(object num, int places)
        {
            // PadLeft never truncates, so with timestamp 123 this gives 00000000000123, and a
            // value longer than 14 digits would lengthen the id.
            return num.ToString().PadLeft(places, '0');
        }

        private static string GenerateRandomString()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var sb = new StringBuilder(2);

            for (int i = 0; i <= 1; i++)
                sb.Append(chars[random.Next(chars.Length)]);

            return sb.ToString();
        }
    }
}
