/*
 * Holds a contract's editable properties as an XML-serializable object and builds it from
 * AlveNia.ContractProperties data records, one at a time or as a list. Most references are stored
 * as numeric IDs. ContractTypeExternalID and StatusExternalID are worked out on every read by
 * querying the item type, catalog item type or status services, so reading them queries those
 * services, and that includes serialization. Members marked with both YAXDontSerialize and
 * XmlIgnore are left out of the XML written by YAXLib and by XmlSerializer. The Prepare methods
 * build new instances for callers and tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeRio;
using And = System.Xml.Serialization.XmlAttributeAttribute;
using AlveNia.Models;
using YAXLib;

namespace DralaLix
{
    [Serializable]
    public class ContractProperties
    {
        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        private string ContractTypeExtID = string.Empty;

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        private string StatusExtID = string.Empty;

        private string _Name;

        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "Description"
        )]
        public string Description { get; set; }

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public Int64 ParentContractID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "ContractTypeID"
        )]
        public long ContractTypeID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "StatusID"
        )]
        public int? StatusID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "RoleID"
        )]
        public int? RoleID { get; set; }

        /// <summary>
        /// The converting constructor copies this value, but it never appears in the XML.
        /// </summary>
        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public int? DisplayCurrencyID { get; set; }

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public string ExternalID { get; set; }

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public Guid OrganizationIdentifier { get; set; }

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public DateTime UpdateDate { get; set; }

        [YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// The getter works out the value from ContractTypeID on every read. A ContractTypeID of 0
        /// or below gives an empty string. Otherwise the item type models are searched first and
        /// the catalog category type models second. For example, ContractTypeID 5 with no matching
        /// item type model falls through to the catalog service, and if that also has no match the
        /// result is null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "ContractTypeExternalID"
        )]
        public string ContractTypeExternalID
        {
            get
            {
                if (ContractTypeID > 0)
                {
                    ItemTypeService _ItemTypeService = new ItemTypeService();
                    // Any and FirstOrDefault each call GetItemTypeAndCategoryModels on their own
                    // service instance, so the models are fetched twice. The Any check makes sure
                    // FirstOrDefault finds a match before ExternalID is read from it.
                    if (_ItemTypeService.GetItemTypeAndCategoryModels().Any(x => x.ContractTypeID == ContractTypeID))
                        return new ItemTypeService().GetItemTypeAndCategoryModels().FirstOrDefault(x => x.ContractTypeID == ContractTypeID).ExternalID;
                    else
                    {
                        CatalogItemTypeService _CatalogItemTypeService = new CatalogItemTypeService();
                        // The null-conditional operator returns null when no catalog category type
                        // has this ContractTypeID.
                        return _CatalogItemTypeService.GetCategoryTypeModels().FirstOrDefault(x => x.ContractTypeID == ContractTypeID)?.ExternalID;
                    }

                }
                else
                    return string.Empty;
            }

            set
            {
                ContractTypeExtID = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName =
            "StatusExternalID"
        )]
        public string StatusExternalID
        {
            get
            {
                // A null StatusID already fails the comparison with 0, so null, zero and negative
                // IDs all return null without calling the service.
                if (StatusID > 0 && StatusID != null)
                {
                    StatusService _StatusService = new StatusService();
                    // A status with the same ID supplies its ExternalID, and no match gives null.
                    var status = _StatusService.GetStatusModels().FirstOrDefault(x => x.ID == StatusID);
                    if (status != null)
                    {
                        return status.ExternalID;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }

            set
            {
                ContractTypeExtID = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [YAXDontSerialize]
        public string ParentContractName { get; set; }

        public ContractProperties() { }

        /// <summary>
        /// Copies the data record's values into this object. ParentContractName is not set here,
        /// and the two external-ID properties still come from the services.
        /// </summary>
        public ContractProperties(AlveNia.ContractProperties contractProperties)
        {
            _Name = contractProperties.Name;
            Description = contractProperties.Description;
            ParentContractID = contractProperties.ParentContractID;
            ContractTypeID = contractProperties.ContractTypeID;
            StatusID = contractProperties.StatusID;
            RoleID = contractProperties.RoleID;
            DisplayCurrencyID = contractProperties.DisplayCurrencyID;
            OrganizationIdentifier = contractProperties.OrganizationIdentifier;
            UpdateDate = contractProperties.UpdateDate;
            DateCreated = contractProperties.DateCreated;
            ExternalID = contractProperties.ExternalID;
        }

        /// <summary>
        /// RoleID on the right-hand side is not a parameter, so the new object takes the RoleID of
        /// the instance this method is called on. Members not listed keep their defaults.
        /// </summary>
        public ContractProperties PrepareContractProperties(string Name, string ExternalID, long ContractTypeID, int StatusID)
        {
            return new ContractProperties
            {
                ExternalID = ExternalID,
                _Name = Name,
                ContractTypeID = ContractTypeID,
                StatusID = StatusID,
                RoleID=RoleID
            };
        }

        /// <summary>
        /// Builds a test record with an ExternalID that contains a new GUID and a Name that
        /// contains the local time, formatted to milliseconds as yyyy-MM-dd HH:mm:ss.fff. RoleID
        /// again comes from the instance this is called on.
        /// </summary>
        public ContractProperties PrepareContractPropertiesForTest(long ContractTypeID, int StatusID)
        {
            var contractProperties = new ContractProperties();
            string CurrentDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            contractProperties.ExternalID = "External ID " + Guid.NewGuid().ToString();
            contractProperties._Name = "Name - " + CurrentDate;
            contractProperties.ContractTypeID = ContractTypeID;
            contractProperties.StatusID = StatusID;
            contractProperties.RoleID = RoleID;
            return contractProperties;
        }

        /// <summary>
        /// Returns one converted object per record, in the same order. A null list throws when the
        /// loop enumerates it.
        /// </summary>
        public List<ContractProperties> CreateContractPropertiesList(List<AlveNia.ContractProperties> records)
        {
            List<ContractProperties> recordsList = new List<ContractProperties>();
            foreach (AlveNia.ContractProperties record in records)
            {
                recordsList.Add(new ContractProperties(record));
            }

            return recordsList;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: value members are copied, and reference members
        /// such as the strings are shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
