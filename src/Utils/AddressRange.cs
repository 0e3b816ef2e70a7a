/*
 * Turns a dotted IPv4 pattern, whose parts may be single values or low-high ranges, into a 4x2
 * table of bounds, then lazily yields every address within them. ParseRange validates the text
 * through Helpers.IsIPAddressValid, which may show message boxes, and returns null when that check
 * fails.
 */
namespace BelbeZo.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    internal static class AddressRange
    {
        public static byte[,] ParseRange(string str)
        {
            if (string.IsNullOrEmpty(str))
                throw new ArgumentException("str");

            var tokens = str.Split('.');

            if (!Helpers.IsIPAddressValid(str, true))
            {
                return null;
            }

            var range = new byte[4, 2];

            for (var i = 0; i < 4; i++)
            {
                var octets = tokens[i].Split('-');
                if (octets.Length > 2)
                    throw new FormatException();

                range[i, 0] = Byte.Parse(octets[0]);
                range[i, 1] = Byte.Parse(octets[Math.Min(octets.Length - 1, 1)]);
                if (range[i, 1] < range[i, 0])
                    throw new FormatException();
            }

            return range;
        }

        public static IEnumerable<IPAddress> Enumerate(byte[,] range)
        {
            if (range.GetLength(0) != 4)
                throw new ArgumentException("range");

            if (range.GetLength(1) != 2)
                throw new ArgumentException("range");

            // Comparing with (byte)(high + 1) lets a high of 255 wrap to 0, so the loop still ends
            // after 255. The last octet varies fastest, so {5,7} yields .5, .6 and .7. The
            // dimension checks above run only once enumeration starts.
            for (var octet1 = range[0, 0]; octet1 != (byte)(range[0, 1] + 1); octet1++)
                for (var octet2 = range[1, 0]; octet2 != (byte)(range[1, 1] + 1); octet2++)
                    for (var octet3 = range[2, 0]; octet3 != (byte)(range[2, 1] + 1); octet3++)
                        for (var octet4 = range[3, 0]; octet4 != (byte)(range[3, 1] + 1); octet4++)
                            yield return new IPAddress(new[] { octet1, octet2, octet3, octet4 });
        }
    }
}
