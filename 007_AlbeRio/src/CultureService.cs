/*
 * Passes the current culture ID and the list of all cultures through from CultureRepository; the
 * cached services append that ID to their keys.
 */
using System.Collections.Generic;
using AlveNia.Repository;

namespace AlbeRio
{
    public class CultureService
    {
        private readonly CultureRepository _cultureRepository;

        public CultureService()
        {
            _cultureRepository = new CultureRepository();
        }

        public string CurrentCultureID
        {
            get
            {
                return _cultureRepository.CurrentCultureID;
            }
        }

        public List<string> GetAll()
        {
            return _cultureRepository.GetAll();
        }
    }
}
