/*
 * Tests the date-time formatter, where a non-empty format string overrides the options and an
 * empty or null one falls back to them. Also tests the file name built from a prefix, a timestamp
 * and an extension.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Core.Shared.Utilities.FileAndDisk;
using Core.Shared.Utilities.Formatters;
using Xunit;

namespace Core.Shared.Tests
{
    public class FormattersTests
    {
        [Fact]
        public void DateTimeFormatter_FormatStringWins_OptionsOtherwise()
        {
            var dateTime = new DateTime(2026, 12, 14, 5, 6, 7);

            // The quoted slashes are literal, so this result does not depend on the culture's date
            // separator.
            Assert.Equal("2026/12/14 05", DateTimeFormatter.Format(dateTime, "yyyy'/'MM'/'dd HH", DateTimeFormatOptions.ShortDate));
            Assert.Equal(dateTime.ToString("d", CultureInfo.CurrentCulture), DateTimeFormatter.Format(dateTime, string.Empty, DateTimeFormatOptions.ShortDate));
            Assert.Equal(dateTime.ToString("d", CultureInfo.CurrentCulture), DateTimeFormatter.Format(dateTime, null, DateTimeFormatOptions.ShortDate));
        }

        [Fact]
        public void GetFileNameWithTimeStamp_PutsTheTimeBetweenPrefixAndExtension()
        {
            var first = IOUtils.GetFileNameWithTimeStamp("snapshot", "jpg");

            // The pattern expects digit groups of 8, 6 and 3, joined by underscores, between the
            // prefix and the extension.
            Assert.Matches(new Regex(@"^snapshot_\d{8}_\d{6}_\d{3}\.jpg$"), first);
        }
    }
}
