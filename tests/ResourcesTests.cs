/*
 * Checks that the resource classes resolve English strings and that each stored field type gets a
 * display name.
 */
using System;
using System.Globalization;
using AlveNia.Models.ContractFieldGroupModels;
using BelneVio;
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

        [Fact]
        public void EveryStoredFieldTypeShowsTheTextItsNameSelects()
        {
            // Every FieldTypes value except Other and CatalogSingleSelect must yield a non-null
            // FieldTypeName.
            foreach (FieldTypes type in Enum.GetValues(typeof(FieldTypes)))
                if (type != FieldTypes.Other && type != FieldTypes.CatalogSingleSelect)
                    Assert.NotNull(new ContractFieldViewModel(new CyleFen.Field { FieldType = (byte)type }, "en-US", null, null).FieldTypeName);
        }
    }
}
