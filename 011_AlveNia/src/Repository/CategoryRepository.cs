/*
 * Reads and writes contract categories, meaning top-level contract types (no parent type,
 * IsCatalog null or false), through an Entity Framework context. Each method opens and disposes
 * its own context, so no state is shared between calls and they can be called in any order.
 * Localized names come from ContractTypesLNGs rows matched by culture. Child relationships between
 * categories come either from the CategoryChildMaps1 entries of a source category or from its
 * HasChildOfAllCategory flag, which makes every top-level category a child.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using CyleFen;
using AlveNia.Models.CategoryModels;
using AlveNia.RepositoryUtility;

namespace AlveNia.Repository
{
   public class CategoryRepository
   {
      public List<KeyValuePair<long, string>> GetCategoryNames()
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            // The stored CultureId is trimmed before comparison, so trailing padding in the column
            // does not hide a row from the current culture.
            IQueryable<ContractTypesLNG> query = context.ContractTypesLNGs
            .Where(x => x.ContractType.ParentContractTypeID == null && (x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false) && x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
            .OrderBy(x => x.ContractType.DisplayOrder);

            var result = from category in query
                         select new { ID = category.ContractTypeID, Name = category.NameInPlural };
            // The SQL query projects to an anonymous type, and the KeyValuePair is built in memory
            // after AsEnumerable, because LINQ to Entities cannot translate a constructor call
            // with arguments.
            return result.AsEnumerable().Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
         }
      }

      public CategoryViewModel GetCategoryModels(long categoryID)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            IQueryable<ContractTypesLNG> query = context.ContractTypesLNGs
            .Where(x => x.ContractTypeID == categoryID && x.ContractType.ParentContractTypeID == null && (x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false) && x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
            .OrderBy(x => x.ContractType.DisplayOrder);

            var result = from category in query
                         select new CategoryViewModel
                         {
                            CategoryID = category.ContractTypeID,
                            NameInSingle = category.DescShort,
                            NameInPlural = category.NameInPlural,
                            DescLong = category.DescLong,
                            DisplayOrder = category.ContractType.DisplayOrder,
                            ExternalID = category.ContractType.ExternalID,
                            Inactive = category.ContractType.Inactive,
                            HasChildOfAllCategory = category.ContractType.HasChildOfAllCategory
                         };
            // Returns null when the ID does not exist, is a child or catalog type, or has no text
            // row in the current culture.
            return result.ToList().FirstOrDefault();
         }
      }

      public long Import(CategoryExport model)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            // An ExternalID already in the table makes the import idempotent: the existing ID is
            // returned and none of the model's values are written.
            bool isExternalIDExit = context.ContractTypes.AsNoTracking().Any(x => x.ExternalID == model.ExternalID);
            if (isExternalIDExit)
            {
               return context.ContractTypes.AsNoTracking().Where(x => x.ExternalID == model.ExternalID).Select(x => x.ContractTypeID).First();
            }
            // The organization of the first AppSettings row is stamped on the category and on each
            // of its text rows; First throws if the table is empty.
            var orgID = context.AppSettings.AsNoTracking().Select(x => x.OrganizationIdentifier).First();
            var category = new ContractType { ExternalID = model.ExternalID, DisplayOrder = model.DisplayOrder, Inactive = model.Inactive, OrganizationIdentifier = orgID };
            // Each text entry is added to the new category's navigation collection, so SaveChanges
            // inserts them together with the category and fills in their ContractTypeID.
            model.ListCategoryText.ForEach(x => category.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = x.CultureID, DescLong = x.DescLong, DescShort = x.DescShort, NameInPlural = x.NameInPlural, OrganizationIdentifier = orgID }));

            try
            {
               context.ContractTypes.Add(category);
               context.SaveChanges();
               // SaveChanges has filled in the generated key by this point.
               return category.ContractTypeID;
            }
            catch (Exception)
            {
               // Any failure while saving returns 0 in place of an ID.
               return 0;
            }
         }
      }

      public List<KeyValuePair<long, string>> GetChildCategoryItems(long existContractCategoryID, string cultureID)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            var result = new List<KeyValuePair<long, string>>();
            IQueryable<ContractType> contractCatagory = context.ContractTypes.AsNoTracking().
                    Where(x => x.ParentContractTypeID == null && (x.IsCatalog == null || x.IsCatalog == false));
            // The category is searched for only among top-level, non-catalog types.
            var currentContractCategory = contractCatagory.FirstOrDefault(x => x.ContractTypeID == existContractCategoryID);
            var listChildCategoryID = new List<long>();
            if (currentContractCategory.HasChildOfAllCategory == true && currentContractCategory.HasChildOfAllCategory != null)
            {
               // With the all-categories flag set, every top-level category is listed, including
               // the current one.
               listChildCategoryID = contractCatagory.Select(x => x.ContractTypeID).ToList();
            }
            else if (currentContractCategory.CategoryChildMaps1.Count > 0)
            {
               // Otherwise the child IDs are those reached through the ContractType of each of
               // this category's map entries.
               listChildCategoryID = currentContractCategory.CategoryChildMaps1.Select(x => x.ContractType.ContractTypeID).ToList();
            }
            else
            {
               listChildCategoryID.Clear();
            }

            // The culture is compared without trimming here, and the list of IDs becomes a
            // membership test in SQL; an empty list yields an empty result.
            IQueryable<ContractTypesLNG> query = context.ContractTypesLNGs.AsNoTracking().Where(x => x.CultureId == cultureID && listChildCategoryID.Any(y => y == x.ContractTypeID));

            var result2 = from category in query
                          select new { ID = category.ContractTypeID, Name = category.DescShort };
            return result2.AsEnumerable().Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
         }
      }

      public List<AutoSuggestChildRelated> GetAutoSuggestChildRelatedItems(long contractID, long existContractCategoryID)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            var result = new List<AutoSuggestChildRelated>();
            var childCategoryID = new List<long>();
            CyleFen.Contract contract = context.Contracts.AsNoTracking().Where(x => x.ContractID == contractID).FirstOrDefault();
            // Collects the parent type IDs of the types of contracts whose parent is this
            // contract; the next line adds those of contracts related to it.
            childCategoryID.AddRange(context.Contracts.AsNoTracking().Where(cnt => cnt.ParentContractID == contract.ContractID).Select(x => x.ContractType.ParentContractTypeID.Value).ToList());
            childCategoryID.AddRange(context.ContractRelations.AsNoTracking().Where(cnt => cnt.RelatedContractID == contract.ContractID).Select(x => x.Contract.ContractType.ParentContractTypeID.Value).ToList());
            var currentContractCategory = context.ContractTypes.AsNoTracking().Where(x => x.ParentContractTypeID == null && (x.IsCatalog == null || x.IsCatalog == false) && x.ContractTypeID == existContractCategoryID).FirstOrDefault();
            // Suggests each auto-suggest child target that the contract does not already cover.
            // Example: map targets 5 and 7 both marked auto-suggest, and one child contract whose
            // type has parent type 5, so only 7 is returned.
            foreach (var CategoryChildMap in currentContractCategory.CategoryChildMaps1)
            {
               if (CategoryChildMap.IsAutoSuggestChildren)
               {
                  if (!childCategoryID.Any(x => x == CategoryChildMap.TargetCategoryID))
                  {
                     // The text row is taken without a culture filter, so whichever row is found
                     // first supplies the names.
                     var targetContractCategory = context.ContractTypesLNGs.FirstOrDefault(x => x.ContractTypeID == CategoryChildMap.TargetCategoryID);
                     result.Add(new AutoSuggestChildRelated { CategoryID = targetContractCategory.ContractTypeID, CategoryNameSingle = targetContractCategory.DescShort, CategoryNamePlural = targetContractCategory.NameInPlural });
                  }
               }
            }
            return result;
         }
      }

      public bool IsAutoDeleteCategoryChild(long sourceCategoryID, long targetCategoryID)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            var sourceCategory = context.ContractTypes.AsNoTracking().Where(x => x.ParentContractTypeID == null && (x.IsCatalog == null || x.IsCatalog == false) && x.ContractTypeID == sourceCategoryID).FirstOrDefault();

            // A category-wide auto-delete flag set to true wins over any per-target map setting.
            if (sourceCategory.IsAutoDeleteCategoryChild.HasValue)
            {
               if (sourceCategory.IsAutoDeleteCategoryChild.Value)
               {
                  return true;
               }
            }
            // Without the category-wide flag, true is returned only when a map entry for this
            // target has IsAutoDeleteChildren set.
            if (sourceCategory.CategoryChildMaps1 != null && sourceCategory.CategoryChildMaps1.Any(x => x.TargetCategoryID == targetCategoryID))
            {
               foreach (var CategoryChildMap in sourceCategory.CategoryChildMaps1)
               {
                  if (CategoryChildMap.TargetCategoryID == targetCategoryID && CategoryChildMap.IsAutoDeleteChildren)
                  {
                     return true;
                  }
               }
            }
            return false;
         }
      }

      public bool IsHasChildCategoryItems(long existContractCategoryID)
      {
         using (TopContractsV01Entities context = new TopContractsV01Entities())
         {
            var result = new List<KeyValuePair<long, string>>();

            var contractCatagory = context.ContractTypes.Where(x => x.ParentContractTypeID == null && (x.IsCatalog == null || x.IsCatalog == false) && x.ContractTypeID == existContractCategoryID).FirstOrDefault();

            // The loop visits every top-level category; when there are none, the body never runs
            // and the result is false.
            foreach (var ContractType in context.ContractTypes.Where(x => x.ParentContractTypeID == null && (x.IsCatalog == null || x.IsCatalog == false)))
            {
               // Map entries take precedence: with any entries present, true means at least one
               // entry targets a top-level, non-catalog category, and the all-categories flag is
               // not consulted.
               if (contractCatagory.CategoryChildMaps1 != null && contractCatagory.CategoryChildMaps1.Count > 0)
               {
                  if (contractCatagory.CategoryChildMaps1.Any(x => x.TargetCategoryID == ContractType.ContractTypeID))
                  {
                     return true;
                  }
               }
               else if (contractCatagory.HasChildOfAllCategory.HasValue)
               {
                  if (contractCatagory.HasChildOfAllCategory.Value)
                  {
                     return true;
                  }
               }
            }
            return false;
         }
      }
   }
}
