/*
 * Represents a user assigned to a contract with a role, and converts it from and to
 * AlveNia.ContractUser. Converting in copies the IDs and flags, then looks up the user's
 * ExternalID through UserService, so building a list makes one service call per record. Converting
 * out sends only the user ID, the role and the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRio;
using And = System.Xml.Serialization.XmlAttributeAttribute;
using AlveNia.Models;
using Ned = System.Xml.Serialization.XmlElementAttribute;
using Nee = System.Xml.Serialization.XmlIgnoreAttribute;
using YAXLib;
using System.Resources;

namespace DralaLix
{
    [Serializable]
    public class ContractUser : ContractTableBase
    {
        /// <summary>
        /// With YAXAttributeForClass, YAXLib writes UserId as an attribute of the ContractUser
        /// element instead of as a child element.
        /// </summary>
        [YAXAttributeForClass]
        public Int64 UserId { get; set; }

        [YAXSerializeAs("RoleID")]
        public Int64 RoleID { get; set; }

        public ContractUser()
        {

        }

        /// <summary>
        /// EntryId fills both UserId and, narrowed to int, the inherited ID.
        /// </summary>
        internal ContractUser(AlveNia.ContractUser contractUser)
        {
            this.ID = (int)contractUser.EntryId;
            this.Deleted = contractUser.Deleted;
            this.New = contractUser.New;

            this.UserId = contractUser.EntryId;
            this.RoleID = contractUser.RoleID;
            // If no user DTO has this ID, FirstOrDefault returns null and reading ExternalID
            // throws. The empty catch swallows that error and any service failure, and ExternalID
            // is left unset.
            try
            {
                this.ExternalID = new UserService().GetUserDtos().FirstOrDefault(x => x.ID == contractUser.EntryId).ExternalID;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns one user per data record, in order, and each one triggers a UserService lookup.
        /// </summary>
        public List<ContractUser> CreateContractUserList(List<AlveNia.ContractUser> records)
        {
            List<ContractUser> recordsList = new List<ContractUser>();
            foreach (AlveNia.ContractUser record in records)
            {
                recordsList.Add(new ContractUser(record));
            }

            return recordsList;
        }

        /// <summary>
        /// A null list gives an empty list. The user ID goes into both EntryId and EntryOriginalId,
        /// while ID and ExternalID are not sent.
        /// </summary>
        public static List<AlveNia.ContractUser> GetDtoList(List<ContractUser> records)
        {
            List<AlveNia.ContractUser> dtos = new List<AlveNia.ContractUser>();
            if (records != null)
            {
                foreach (ContractUser record in records)
                {           
                    AlveNia.ContractUser dto = new AlveNia.ContractUser();
                    dto.Deleted = record.Deleted;
                    dto.New = record.New;
                    dto.EntryId = record.UserId;
                    dto.EntryOriginalId = record.UserId;
                    dto.RoleID = record.RoleID;
                    dtos.Add(dto);
                }
            }
            return dtos;
        }

        public ContractUser PrepareContractUser(bool Deleted,
                                                bool New,
                                                string ExternalID,
                                                long UserId,
                                                long RoleID
            )
        {
            return new ContractUser
            {
                Deleted = Deleted,
                New = New,
                ExternalID = ExternalID,
                UserId= UserId,
                RoleID= RoleID
            };
        }

        /// <summary>
        /// Builds a new, not-deleted user with a GUID-based ExternalID that is different on every
        /// call.
        /// </summary>
        public ContractUser PrepareContractUserForTest(long UserId, long RoleID)
        {
            var record = new ContractUser();

            record.Deleted = false;
            record.New = true;
            record.ExternalID = "External ID " + Guid.NewGuid().ToString();
            record.UserId = UserId;
            record.RoleID = RoleID;

            return record;
        }

    }


}
