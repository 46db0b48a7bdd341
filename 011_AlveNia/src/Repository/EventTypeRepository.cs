/*
 * Reads event types and their per-culture names through the Entity Framework context, and moves
 * them in and out as export models. Every method opens its own context and disposes it before
 * returning, so no state is kept between calls. Import checks which external IDs are already
 * stored, reports those, and then adds the remaining items one at a time, collecting a success or
 * error entry for each.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AlveNia.Models;
using AlveNia.Models.CommonModels;
using AlveNia.Models.EventTypeModels;
using AlveNia.RepositoryUtility;
using CyleFen;

namespace AlveNia.Repository
{
   public class EventTypeRepository
   {
        public List<KeyValuePair<long, string>> GetEventTypesNames() 
        {
            using (var context = new TopContractsV01Entities())
            { 
                // Only names whose trimmed CultureId equals the current culture are kept. The
                // anonymous projection runs in the database, and AsEnumerable moves the
                // KeyValuePair construction into memory, because LINQ to Entities cannot call a
                // constructor with parameters.
                return context.EventTypesLNGs.AsNoTracking().Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).  
                    Select(x => new { ID = x.EventTypeID, Name = x.DescShort }).AsEnumerable(). 
                    Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList(); 
            }
        }


       public List<EventTypeExportModel> GetAllExport()
       {
           using (var context = new TopContractsV01Entities())
           {
             
               // Include loads each event type's names in the same query, and ToList runs
               // ToExportModel in memory before the context is disposed.
               return context.EventTypes.Include(x => x.EventTypesLNGs).AsNoTracking().AsEnumerable().Select(x=> x.ToExportModel()).ToList();
           }
       }
       

       public List<KeyVal<bool, string>> Import(List<EventTypeExportModel> model)
       {
           List<KeyVal<bool, string>> results = new List<KeyVal<bool, string>>();
           using (var context = new TopContractsV01Entities())
           {
               var listExternalID = model.Select(x => x.ExternalID);

               List<string> listAlreadyExist = context.EventTypes.AsNoTracking().Where(x => listExternalID.Any(y => y == x.ExternalID)).Select(x => x.ExternalID).ToList();
               // Existing IDs are reported with Key true, so they are not counted as failures. For
               // example, with items A and B where A is stored, the results start with "A :
               // Already exist" and only B goes on to be inserted.
               results.AddRange(listAlreadyExist.Select(x => new KeyVal<bool, string> { Key = true, Value = x + " : Already exist" }));

               model = model.Where(x => !listAlreadyExist.Any(y => y == x.ExternalID)).ToList();
               // Every new event type and each of its names gets the organization identifier from
               // the first AppSettings row.
               System.Guid orgID = context.AppSettings.AsNoTracking().Select(x => x.OrganizationIdentifier).FirstOrDefault();
               foreach (var item in model)
               {
                   var eventType = new EventType
                   {
                       DisplayOrder = item.DisplayOrder,
                       ExternalID = item.ExternalID,
                       Inactive = item.Inactive,
                       DateCreated = System.DateTime.Now,
                       OrganizationIdentifier = orgID
                   };
                   // In each ListName entry, Key is the culture, Value.Key the short description
                   // and Value.Value the long one.
                   item.ListName.ForEach(x => eventType.EventTypesLNGs.Add(
                       new EventTypesLNG
                       {
                           CultureId = x.Key,
                           DescShort = x.Value.Key,
                           DescLong = x.Value.Value,
                           OrganizationIdentifier = orgID
                       }));

                   // Each item is saved on its own, so one failure does not stop the rest. A
                   // failed entity is detached from the context so later saves do not send it again.
                   try
                   {
                       context.EventTypes.Add(eventType);
                       context.SaveChanges();
                       results.Add(new KeyVal<bool, string> { Key = true, Value = item.ExternalID + "New Added " });
                   }
                   catch (System.Exception ex)
                   {
                       foreach (var entry in context.ChangeTracker.Entries().Where(e => e.State == EntityState.Added).ToList())
                           entry.State = EntityState.Detached;
                       // Key false marks a failed item, and the exception message is kept with its
                       // external ID.
                       results.Add(new KeyVal<bool, string> { Key = false, Value = item.ExternalID + " | error :" + ex.Message });
                   }
               }
           }

           return results;
       }

       public List<EventTypeViewModel> GetAllList()
       {

           using (var context = new TopContractsV01Entities())
           {

            // Event types with no name row in the current culture are left out, and the fields of
            // the parent event type are read through the navigation property within the same
            // query.
            return context.EventTypesLNGs.AsNoTracking()
                   .Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                   .Select(x => new EventTypeViewModel()
                   {
                       ID = x.EventTypeID,
                       ShortDescription = x.DescShort,
                       LongDescription = x.DescLong,
                       ExternalID = x.EventType.ExternalID,
                       DisplayOrder = x.EventType.DisplayOrder,
                       Inactive = x.EventType.Inactive
                   }).ToList();
           }

       }



    }
}
