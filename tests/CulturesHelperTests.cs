/*
 * Checks that CulturesHelper.ToFileName turns a culture name into the panels' locale and the path
 * of its string dictionary. zh-CHT and zh-CHS become zh-TW and zh-CN, and ja-JP keeps its own
 * file. en-US, de-de, an empty name and null all give en-US and the dictionary without a culture
 * suffix.
 */
using MB.CPNT.Internal.Languages;
using Xunit;

namespace MB.CPNT.Internal.Tests
{
    public class CulturesHelperTests
    {
        [Theory]
        [InlineData("zh-CHT", "zh-TW", "/MB.CPNT.Internal;component/Languages/StringResources.zh-TW.xaml")]
        [InlineData("zh-CHS", "zh-CN", "/MB.CPNT.Internal;component/Languages/StringResources.zh-CN.xaml")]
        [InlineData("ja-JP", "ja-JP", "/MB.CPNT.Internal;component/Languages/StringResources.ja-JP.xaml")]
        [InlineData("en-US", "en-US", "/MB.CPNT.Internal;component/Languages/StringResources.xaml")]
        [InlineData("de-de", "en-US", "/MB.CPNT.Internal;component/Languages/StringResources.xaml")]
        [InlineData("", "en-US", "/MB.CPNT.Internal;component/Languages/StringResources.xaml")]
        [InlineData(null, "en-US", "/MB.CPNT.Internal;component/Languages/StringResources.xaml")]
        public void ToFileName_MapsLocaleToDictionary(string source, string locale, string file)
        {
            // ToFileName returns both results through out parameters, so each case checks the
            // locale and the path together.
            new CulturesHelper().ToFileName(source, out string localeName, out string fileName);
            Assert.Equal(locale, localeName);
            Assert.Equal(file, fileName);
        }
    }
}
