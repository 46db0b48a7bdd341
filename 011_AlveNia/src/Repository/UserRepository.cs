/*
 * Reads the users that are not robots, where a null IsRobot also counts as not a robot, and
 * returns them in one of two shapes. GetUserNames builds key/value pairs with ToModel on each
 * entity, and GetUserDtos builds UserDto objects in the current culture.
 */
using System.Linq;
using System.Collections.Generic;
using CyleFen;
using AlveNia.RepositoryUtility;
using AlveNia.SystemTables;
using BelneVio;
using System.Data.Entity;

namespace AlveNia.Repository
{
    public class UserRepository
    {
        private readonly CultureRepository _cultureRepository;

        public UserRepository()
        {
            _cultureRepository = new CultureRepository();
        }
        public List<KeyValuePair<long, string>> GetUserNames()
        {
            using (var context = new TopContractsV01Entities())
            {
                // AsNoTracking skips change tracking for these read-only rows. The robot filter
                // runs in the query, and AsEnumerable moves the ToModel call into memory.
                return context.Users.AsNoTracking().Where(x => x.IsRobot == false || x.IsRobot == null).AsEnumerable().Select(x => x.ToModel()).ToList();
            }
        }

        public List<UserDto> GetUserDtos()
        {
            var resultList = new List<UserDto>();

            using (var context = new TopContractsV01Entities())
            {
                // Only the IDs are read in this query. Each user is then fetched separately
                // through User.GetUserById below, once per ID, using the culture ID from the
                // culture repository.
                var userIds = context.Users
                    .Where(x => x.IsRobot == false || x.IsRobot == null)
                    .Select(x => x.UserID).ToList().AsEnumerable();

                foreach (var userId in userIds)
                {
                    var user = SystemTables.User.GetUserById(userId, ForcedLanguageIdentifier: _cultureRepository.CurrentCultureID);
                    resultList.Add(new UserDto(user, null));
                }
            }

            return resultList;
        }
    }
}
