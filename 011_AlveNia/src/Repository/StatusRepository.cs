/*
 * Reads and writes contract statuses through an Entity Framework context that each method opens
 * and disposes itself, so no state is shared between calls. Lookups return status IDs paired with
 * short descriptions in the current culture, optionally limited to one category. Export loads
 * statuses with their localized texts and category links and converts each through a utility
 * method. Import takes that exported shape back, skips statuses whose external ID already exists,
 * and saves each remaining status on its own, returning a flag and message per item.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using AlveNia.Models.CommonModels;
using AlveNia.Models.StatusModels;
using AlveNia.RepositoryUtility;
using CyleFen;
using TopContractsStorage;
using System.Resources;

#endregion

namespace AlveNia.Repository
{
    public class StatusRepository
    {
        #region Finders

        /// <summary>
        /// A categoryID above zero filters the list; zero or a negative value falls back to
        /// GetStatusNames, so every status in the current culture is returned. A status qualifies
        /// when IsMappedToAll is true or it has a category map row for the ID.
        /// </summary>
        public List<KeyValuePair<long, string>> GetStatusNamesWithParams(long categoryID)
        {
            if (categoryID > 0)
            {
                using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
                {
                    // The stored CultureId is trimmed before comparison, so padded values still
                    // match. The anonymous projection runs in the database; AsEnumerable moves the
                    // KeyValuePair construction into memory, since LINQ to Entities cannot
                    // translate a constructor with parameters.
                    var result = context.StatusesLNGs.Where(
                        x => (x.Status.IsMappedToAll == true || x.Status.StatusesCategoryMaps.Any(z => z.CategoryID == categoryID))
                            && (x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID))
                        .AsNoTracking()
                        .Select(x => new { ID = x.StatusID, Name = x.DescShort }).AsEnumerable()
                        .Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
                    return result;
                }
            }
            else
                return GetStatusNames();
        }

        public List<KeyValuePair<long, string>> GetStatusNames()
        {
            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {
                var result = context.StatusesLNGs.Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .AsNoTracking()
                    .Select(x => new { ID = x.StatusID, Name = x.DescShort }).AsEnumerable()
                    .Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
                return result;
            }
        }

        public List<StatusExportModel> GetAllExport()
        {
            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {
                // Localized names and category maps are loaded eagerly so the converter can read
                // them, and AsEnumerable makes the conversion run in memory rather than in the
                // query.
                var result = context.Statuses.Include(x => x.StatusesLNGs).Include(x => x.StatusesCategoryMaps)
                    .AsNoTracking().AsEnumerable().Select(x => StatusRepositoryUtility.ToExportModel(x)).ToList();
                return result;
            }
        }


        public List<KeyVal<bool, string>> Import(List<StatusExportModel> model)
        {
            var result = new List<KeyVal<bool, string>>();

            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {

                var listExternalID = model.Select(x => x.ExternalID);
                //Get Already Exist
                var listAlreadyExist = context.Statuses.AsNoTracking().Where(x => listExternalID.Any(y => y == x.ExternalID)).Select(x => x.ExternalID).ToList();
                // Skipped items are reported with Key true, the same flag as newly added ones;
                // only Key false marks an item that failed to save.
                result.AddRange(listAlreadyExist.Select(x => new KeyVal<bool, string>() { Key = true, Value = x + " : Already exist" }));

                model = model.Where(x => !listAlreadyExist.Any(y => y == x.ExternalID)).ToList();



                // The organization identifier comes from the first AppSettings row and is stamped
                // on both the status and each of its localized rows.
                var orgID =
                    context.AppSettings.AsNoTracking().Select(x => x.OrganizationIdentifier).FirstOrDefault();

                foreach (var item in model)
                {
                    var status = new Status()
                    {
                        DisplayOrder = item.DisplayOrder,
                        ExternalID = item.ExternalID,
                        Inactive = item.Inactive,
                        IsMappedToAll = item.IsMappedToAll,
                        DateCreated = DateTime.Now,
                        OrganizationIdentifier = orgID
                    };

                    // Category external IDs are resolved against ContractTypes, so CategoryID
                    // holds a ContractTypeID; external IDs with no match add no map row.
                    var listCatID =
                        context.ContractTypes.AsNoTracking()
                            .Where(x => item.ListCategoryExternalID.Any(y => y == x.ExternalID))
                            .Select(x => x.ContractTypeID).ToList();
                    listCatID.ForEach(x =>
                    {

                        status.StatusesCategoryMaps.Add(
                              new CyleFen.StatusesCategoryMap()
                              {
                                  CategoryID = x
                              }
                          );
                    });


                    //ListName
                    item.ListName.ForEach(x =>
                    {

                        // Each ListName entry maps a culture ID to a pair whose key is the short
                        // description and whose value is the long one.
                        status.StatusesLNGs.Add(
                              new CyleFen.StatusesLNG()
                              {
                                  CultureId = x.Key,
                                  DescShort = x.Value.Key,
                                  DescLong = x.Value.Value,
                                  OrganizationIdentifier = orgID
                              });
                    });



                    try
                    {
                        context.Statuses.Add(status);
                        // Saving per item means a failure does not roll back statuses already
                        // saved earlier in the loop.
                        context.SaveChanges();
                        result.Add(new KeyVal<bool, string> { Key = true, Value = item.ExternalID + "New Added " });

                    }
                    catch (System.Exception ex)
                    {
                        result.Add(new KeyVal<bool, string> { Key = false, Value = item.ExternalID + " | error :" + ex.Message });
                        // Every entity still in the Added state is detached, so the failed status
                        // and its child rows are not sent again by the next item's SaveChanges.
                        foreach (var entry in context.ChangeTracker.Entries().Where(e => e.State == EntityState.Added).ToList())
                            entry.State = EntityState.Detached;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Produces one view model per localized row in the current culture, reading the parent
        /// status fields through the navigation property inside the database query.
        /// </summary>
        public List<StatusViewModel> GetStatusModels()
        {
            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {
                var result = context.StatusesLNGs.Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .AsNoTracking()
                    .Select(x => new StatusViewModel
                    {
                        ID = x.StatusID,
                        ShortDescription = x.DescShort,
                        LongDescription = x.DescLong,
                        ExternalID = x.Status.ExternalID,
                        DisplayOrder = x.Status.DisplayOrder,
                        Inactive = x.Status.Inactive
                    }).ToList();
                return result;
            }
        }

        #endregion

    }
}
