/*
 * Checks that AddressRange turns a last-octet range such as "a.b.c.d-e" into every address from d
 * to e inclusive, and that Helpers.IsIPAddressValid refuses a short address and a descending range
 * when messages are off.
 */
using System.Linq;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The search range that Search scans: parsing and enumeration of "a.b.c.d-e".
    /// </summary>
    public class SearchRangeTests
    {
        [Fact]
        public void RangeEnumeratesEveryAddressInclusive()
        {
            // "2-4" gives three addresses, both ends included.
            var addresses = AddressRange.Enumerate(AddressRange.ParseRange("127.0.0.2-4")).Select(a => a.ToString()).ToArray();

            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4" }, addresses);
        }

        [Fact]
        public void UpperBound255StopsAfter255()
        {
            // 1 to 255 yields 255 addresses, so enumeration ends at octet 255 without wrapping to
            // 0.
            Assert.Equal(255, AddressRange.Enumerate(AddressRange.ParseRange("192.168.128.1-255")).Count());
        }

        [Fact]
        public void InvalidAddressIsRefusedWithoutMessage()
        {
            Assert.False(Helpers.IsIPAddressValid("10.0.0", false));
            // The range 5-2 runs downward, so it is refused.
            Assert.False(Helpers.IsIPAddressValid("10.0.0.5-2", false));
        }
    }
}
