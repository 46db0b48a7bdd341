/*
 * Holds a list of User objects for XML serialization under a Users root element and converts
 * between them and UserDto lists. The constructor wraps each DTO through User(UserDto), and
 * GetDtoList copies each User back field by field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;

namespace DralaLix
{
    [Serializable]
    [XmlRoot("Users")]
    public class Users : SystemTableBase
    {
        /// <summary>
        /// A public field rather than a property; XmlSerializer still serializes it, and both
        /// constructors set it to a new list.
        /// </summary>
        public List<User> Records;

        public Users(string CultureIdentifier, List<UserDto> records = null) : base(CultureIdentifier)
        {
            this.Records = new List<User>();
            // A null records argument yields an empty Records list, but a null element inside the
            // list makes the User constructor throw.
            if (records != null)
                foreach (var r in records)
                {
                    Records.Add(new User(r));
                }
        }

        public Users()
        {
            this.Records = new List<User>();
        }

        public List<UserDto> GetDtoList()
        {
            var result = new List<UserDto>();

            UserDto tmpUserDto;
            // One DTO per user, in list order. The initializer copies exactly the fields that the
            // User(UserDto) constructor reads, so a DTO-to-User-to-DTO round trip keeps those
            // values.
            foreach (User item in Records)
            {
                tmpUserDto = new UserDto
                {
                    Deleted = item.Deleted,
                    ID = item.ID,
                    New = item.New,

                    AccessIdentifier = item.AccessIdentifier,
                    eMail1 = item.eMail1,
                    eMail2 = item.eMail2,
                    FirstName = item.FirstName,
                    LastName = item.LastName,
                    MiddleName = item.MiddleName,
                    Phone1 = item.Phone1,
                    Phone2 = item.Phone2,
                    Title = item.Title,
                    SysAdmin = item.SysAdmin,
                    SuperAdmin = item.SuperAdmin,
                    Unrestricted = item.Unrestricted,
                    DefaultCultureIdentifier = item.DefaultCultureIdentifier,
                    UnitID = item.UnitID,
                    AddContracts = item.AddContracts,
                    DeleteContracts = item.DeleteContracts,
                    DefaultRoleID = item.DefaultRoleID,
                };
                result.Add(tmpUserDto);
            }

            return result;
        }
    }
}
