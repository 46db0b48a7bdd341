using System.Linq;
using System.Collections.Generic;
using CyleFen;
using System.Data.Entity;

namespace AlveNia.Repository
{
    public class CatalogRepository
    {
        public List<KeyValuePair<long, CatalogValueForCache>> GetSelectorFieldList(long CatalogContractTypeID)
        {
            var dt = new List<KeyValuePair<long, CatalogValueForCache>>();
            using (var ctx = new TopContractsV01Entities())
            {
                // If no contract type has this ID, selectorFieldID takes its default value and the
                // later filter matches no row that has a real field ID.
                var selectorFieldID = ctx.ContractTypes.Where(x => x.ContractTypeID == CatalogContractTypeID)
                    .Select(x => x.SelectorFieldID)
                    .FirstOrDefault();

                // Grouping by contract keeps one row per contract, so a contract with several
                // values for the selector field still yields a single entry. The rows are grouped
                // once read: the SQLite provider cannot translate the grouped FirstOrDefault.
                var _tmp = ctx.ContractFields
                    .OrderBy(y => y.ContractID)
                    .Where(x => x.FieldID == selectorFieldID)
                    .AsNoTracking()
                    .ToList()
                    .GroupBy(x => x.ContractID)
                    .Select(x => x.FirstOrDefault(y => y.FieldID == selectorFieldID));

                // CatalogValueForCache is built only after ToList.
                var _dt = _tmp.Select(r => new { ContractID = r.ContractID, FieldValue = r.FieldValue, FieldCurrencyID = r.FieldCurrencyID, FieldID = r.FieldID, FieldGroupID = r.FieldGroupID })
                    .ToList();

                dt = _dt.Select(x => new KeyValuePair<long, CatalogValueForCache>(x.ContractID, new CatalogValueForCache
                    {
                        Value = x.FieldValue,
                        CurrencyID = x.FieldCurrencyID,
                        FieldGroupID = x.FieldGroupID,
                        ID = x.FieldID
                    }))
                    .ToList();

            }

            return dt;
        }

        public List<long> GetCatalogIDs()
        {
            using (var ctx = new TopContractsV01Entities())
            {
                // Only types flagged IsCatalog are returned; the list is empty when none are
                // flagged.
                return ctx.ContractTypes.Where(x => x.IsCatalog == true).Select(x => x.ContractTypeID).ToList();
            }
        }
    }
}
