using System.Globalization;
using ValriBex;
using Xunit;

namespace Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EachResourceClassFindsItsStrings()
        {
            var en = CultureInfo.GetCultureInfo("en-US");
            RscActions.Culture = en;
            Assert.Equal("Add Contract", RscActions.AddContract);
            Assert.Equal("Action rejected by action extension", RscErrorMessages.ResourceManager.GetString("ActionRejectedByActionExtension", en));
            Assert.NotNull(RscSysTables.ResourceManager.GetResourceSet(en, true, true).GetString("Currencies_Name"));
        }
    }
}
