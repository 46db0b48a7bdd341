/*
 * Reads short message type descriptions for the current culture and returns them as ID and name
 * pairs, taking the culture from a CultureRepository made per instance.
 */
using System.Linq;
using System.Collections.Generic;
using CyleFen;

namespace AlveNia.Repository
{
    public class MessageTypeRepository
    {
        private readonly CultureRepository _cultureRepository;

        public MessageTypeRepository()
        {
            _cultureRepository = new CultureRepository();
        }

        public List<KeyValuePair<long, string>> GetMessageTypeNames()
        {
            var dt = new List<KeyValuePair<long, string>>();
            using (var ctx = new TopContractsV01Entities())
            {
                // CultureId is trimmed before comparing, so padded stored values still match;
                // AsEnumerable builds the pairs in memory after the query.
                dt = ctx.MsgTypesLNGs.Where(x => x.CultureId.Trim() == _cultureRepository.CurrentCultureID).Select(x => new { ID = x.MsgTypeID, Name = x.DescShort })
                        .AsEnumerable()
                        .Select(x => new KeyValuePair<long, string>(x.ID, x.Name))
                        .ToList();
            }
            return dt;
        }
    }
}
