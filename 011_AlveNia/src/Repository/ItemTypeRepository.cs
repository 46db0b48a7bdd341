/*
 * Builds the contract-type lists for the current culture: the non-catalog types here, plus
 * GetNames and GetModels, which CatalogItemTypeRepository shares for the catalog types. Both
 * shared readers take a query of text rows that is already filtered, keep the rows in the current
 * culture and sort them by the type's DisplayOrder. GetModels then adds each type's field layout
 * from field and map rows read in bulk. The public methods own and dispose their contexts;
 * GetModels works on the one it is given.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AlveNia.Models.ItemTypeModels;
using AlveNia.RepositoryUtility;
using CyleFen;

namespace AlveNia.Repository
{
    /// <summary>
    /// Reads the contract types that are not catalogs: categories (no parent) and their item types.
    /// </summary>
    public class ItemTypeRepository
    {
        /// <summary>
        /// IsCatalog is nullable, so the filter names both null and false; with the IsCatalog ==
        /// true filter in CatalogItemTypeRepository, every type falls in exactly one of the two
        /// lists.
        /// </summary>
        public List<KeyValuePair<long, string>> GetItemTypeAndCategoryNames()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                return GetNames(context.ContractTypesLNGs.Where(x => x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false));
            }
        }

        /// <summary>
        /// (ID, name in the current culture) of each type that has one, in display order.
        /// </summary>
        internal static List<KeyValuePair<long, string>> GetNames(IQueryable<ContractTypesLNG> query)
        {
            // Filtering, ordering and the anonymous projection run on the server; AsEnumerable
            // moves to memory before KeyValuePair is built, because LINQ to Entities cannot
            // translate a constructor with arguments. CultureId is trimmed before the comparison,
            // so a stored value with trailing blanks still matches. A type with no text in the
            // current culture yields no pair, and AsNoTracking keeps the read rows out of the
            // change tracker.
            return query.AsNoTracking()
                .Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                .OrderBy(x => x.ContractType.DisplayOrder)
                .Select(x => new { ID = x.ContractTypeID, Name = x.DescShort }).AsEnumerable()
                .Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
        }

        public List<ItemTypeViewModel> GetItemTypeAndCategoryModels()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                return GetModels(context, context.ContractTypesLNGs.Where(x => x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false));
            }
        }

        /// <summary>
        /// One model per type with a text in the current culture. FieldsStructure lists
        /// (FieldGroupID, FieldID, LinkedEntityID) of every field in the groups the type shows:
        /// groups mapped to it and, for item types, groups visible to all types.
        /// </summary>
        internal static List<ItemTypeViewModel> GetModels(TopContractsV01Entities context, IQueryable<ContractTypesLNG> query)
        {
            // A member-initialized projection with a parameterless constructor is translatable, so
            // this runs inside the query. The == true comparisons turn null flags into false: a
            // type whose IsCatalog is null becomes IsCatalog false here, which also sends it down
            // the item-type branch of the field filter below.
            List<ItemTypeViewModel> models = query.AsNoTracking()
                .Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                .OrderBy(x => x.ContractType.DisplayOrder)
                .Select(x => new ItemTypeViewModel
                {
                    ContractTypeID = x.ContractTypeID,
                    DescShort = x.DescShort,
                    NameInPlural = x.NameInPlural,
                    DescLong = x.DescLong,
                    ExternalID = x.ContractType.ExternalID,
                    Inactive = x.ContractType.Inactive,
                    DisplayOrder = x.ContractType.DisplayOrder,
                    IsCatalog = x.ContractType.IsCatalog == true,
                    SelectorFieldID = x.ContractType.SelectorFieldID,
                    HasChildOfAllCategory = x.ContractType.HasChildOfAllCategory == true,
                    IsVisibleViewSummary = x.ContractType.IsVisibleViewSummary,
                    IsVisibleEditSummary = x.ContractType.IsVisibleEditSummary,
                    IsVisibleViewProperty = x.ContractType.IsVisibleViewProperty,
                    IsVisibleEditProperty = x.ContractType.IsVisibleEditProperty,
                    IsVisibleSummaryProperty = x.ContractType.IsVisibleSummaryProperty,
                    IsVisibleViewEvent = x.ContractType.IsVisibleViewEvent,
                    IsVisibleEditEvent = x.ContractType.IsVisibleEditEvent,
                    IsVisibleSummaryEvent = x.ContractType.IsVisibleSummaryEvent,
                    IsVisibleViewAlert = x.ContractType.IsVisibleViewAlert,
                    IsVisibleEditAlert = x.ContractType.IsVisibleEditAlert,
                    IsVisibleSummaryAlert = x.ContractType.IsVisibleSummaryAlert,
                    IsVisibleViewAuthorization = x.ContractType.IsVisibleViewAuthorization,
                    IsVisibleEditAuthorization = x.ContractType.IsVisibleEditAuthorization,
                    IsVisibleSummaryAuthorization = x.ContractType.IsVisibleSummaryAuthorization,
                    IsVisibleViewDocument = x.ContractType.IsVisibleViewDocument,
                    IsVisibleEditDocument = x.ContractType.IsVisibleEditDocument,
                    IsVisibleSummaryDocument = x.ContractType.IsVisibleSummaryDocument,
                    IsVisibleViewSpecialField = x.ContractType.IsVisibleViewSpecialField,
                    IsVisibleEditSpecialField = x.ContractType.IsVisibleEditSpecialField,
                    IsVisibleSummarySpecialField = x.ContractType.IsVisibleSummarySpecialField,
                    IsVisibleViewGallery = x.ContractType.IsVisibleViewGallery,
                    IsVisibleEditGallery = x.ContractType.IsVisibleEditGallery,
                    IsVisibleSummaryGallery = x.ContractType.IsVisibleSummaryGallery,
                    IsVisibleViewApplication = x.ContractType.IsVisibleViewApplication,
                    IsVisibleEditApplication = x.ContractType.IsVisibleEditApplication,
                    IsVisibleSummaryApplication = x.ContractType.IsVisibleSummaryApplication,
                    ParentContractTypeID = x.ContractType.ParentContractTypeID
                }).ToList();

            // All fields and all group-to-type maps are read into memory once, not once per model,
            // so the loop issues no further queries but compares each model against every field
            // and every map. AllTypes is true when the field's group has ContractTypeVisibility 1.
            var fields = context.Fields.AsNoTracking()
                .Select(x => new { x.FieldGroupID, x.FieldID, x.LinkedEntityID, AllTypes = x.FieldGroup.ContractTypeVisibility == 1 }).ToList();
            // Only the two IDs are kept; the membership test below needs nothing else.
            var maps = context.FieldGroupsContractTypesMAPs.AsNoTracking()
                .Select(x => new { x.ContractTypeID, x.FieldGroupID }).ToList();
            foreach (ItemTypeViewModel model in models)
            {
                // A field belongs to the model when its group is visible to all types and the
                // model is not a catalog, or when a map row pairs the model's type with the
                // field's group. Example: field 12 in group 7 with visibility 1 goes into every
                // non-catalog model, while catalog type 40 gets it only if a map row (40, 7)
                // exists. A field that passes both tests still appears once.
                model.FieldsStructure = fields
                    .Where(f => (f.AllTypes && !model.IsCatalog) || maps.Any(mp => mp.ContractTypeID == model.ContractTypeID && mp.FieldGroupID == f.FieldGroupID))
                    .Select(f => new Tuple<long, long, long?>(f.FieldGroupID, f.FieldID, f.LinkedEntityID)).ToList();
            }
            // The context is left open; the caller owns it and disposes it after this returns.
            return models;
        }
    }
}
