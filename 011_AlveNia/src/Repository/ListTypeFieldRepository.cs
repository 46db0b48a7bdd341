using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using System.Data.Entity;
using System.Data.Entity.Core;
using BelneVio;
using AlveNia.SystemTables;
using System.Data.SqlClient;

namespace AlveNia.Repository
{
    /// <summary>
    /// Reads the options of list-type fields, each call on its own short-lived context.
    /// </summary>
    public class ListTypeFieldRepository
    {
        public List<KeyValuePair<long, string>> GetFieldValueList(long FieldID, string cultureID)
        {
            List<KeyValuePair<long, string>> list = new List<KeyValuePair<long, string>>();
            using (TopContractsV01Entities dbContext = new TopContractsV01Entities())
            {
                var listFields = dbContext.FieldListItems.Where(x => x.FieldID == FieldID).AsNoTracking().AsEnumerable();
                if (listFields != null)
                {
                    // Each option is paired with its short text in the given culture, with both
                    // culture IDs trimmed before comparing. An option with no text in that culture
                    // is paired with a null text.
                    list = listFields.Select(x =>
                        new KeyValuePair<long, string>(x.FieldListItemID,
                            x.FieldListItemsLNGs.Where(y => y.CultureId.Trim() == cultureID.Trim()).Select(y => y.DescShort).FirstOrDefault())).ToList();
                }
            }
            return list;
        } 

        public List<long> GetAllListTypeField()
        {
            using (TopContractsV01Entities dbContext = new TopContractsV01Entities())
            {
                // Returns only the IDs of fields whose stored type byte equals the List enum
                // value.
                return dbContext.Fields.Where(x => x.FieldType == (byte)FieldTypes.ListSingle).Select(x=>x.FieldID).ToList();
            }    
        }
    }

}
