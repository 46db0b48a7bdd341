using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AlveNia;
using BelneVio;

namespace DralaLix
{
    /// <summary>
    /// A base class for a record of a SystemTable.
    /// </summary>
    [Serializable]
    [XmlType("SystemTableRecord")]
    public class SystemTableRecord
    {

        public SystemTableRecord()
        {
        } // SystemTableRecord

        /// <summary>
        /// Constructor for the DB's 'full' records  
        /// </summary>
        /// <param name="BaseDtoRecord">A base record from the DB.</param>
        public SystemTableRecord(SysTableEntryBaseWithCommonFieldsDto BaseDtoRecord)
        {
            // The following fields are from SysTableEntryBase
            this.Deleted = BaseDtoRecord.Deleted;
            this.New = BaseDtoRecord.New;

            // The following fields are from SysTableEntryBaseWithID
            if (BaseDtoRecord != null)
            {
                // ID is nullable here, so a record that has not been saved yet keeps a null ID.
                this.ID = BaseDtoRecord.ID;
            }

            // The following fields are from SysTableEntryWithCommonFields
            if (BaseDtoRecord != null)
            {
                this.DisplayOrder = BaseDtoRecord.DisplayOrder;
                this.ExternalID = BaseDtoRecord.ExternalID;
                this.Inactive = BaseDtoRecord.Inactive;
                this.Locked = BaseDtoRecord.Locked;
            }

            // Only SysTableEntryBaseDto records carry entry texts, so the descriptions stay null
            // for other DTO types.
            if (BaseDtoRecord is SysTableEntryBaseDto)
            {
                // Only the first entry text is read, so the DTO must carry at least one text; any
                // further culture texts are not copied into this record.
                this.ShortDescription = (BaseDtoRecord as SysTableEntryBaseDto).EntryTexts[0].DescShort;
                this.LongDescription = (BaseDtoRecord as SysTableEntryBaseDto).EntryTexts[0].DescLong;
            }

         } // SystemTableRecord.Constructor(SysTableEntryBaseWithCommonFieldsDto BaseDtoRecord)

        /// <summary>
        /// Prepares this instance of SystemTableRecord for the Save to DB ("store") process.
        /// <para></para>
        /// The 'Deleted' flag is used. 
        /// </summary>
        /// <param name="ShortDesc"></param>
        /// <param name="LongDesc"></param>
        /// <param name="Deleted"></param>
        /// <param name="New"></param>
        /// <param name="DisplayOrder"></param>
        /// <param name="ExternalID"></param>
        /// <param name="Inactive"></param>
        /// <param name="Locked"></param>
        /// <returns></returns>
        /// <remarks>
        /// Usually only used in the intermediary tests
        /// </remarks>
        public SystemTableRecord PrepareSystemTable(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID, bool Inactive = false, bool Locked = false)
        {
            // Builds a new record and leaves the instance it is called on unchanged; ID stays null
            // until the record is saved.
            return new SystemTableRecord()
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder = DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc
            };

        } // SystemTableRecord.PrepareSystemTable

        /// <summary>
        /// Prepares a SystemTableRecord for test. More parameters are available for more demanding tests
        /// </summary>
        /// <param name="Locked">Sets if the locked flag will be raised or not. Default = false.</param>
        /// <param name="Inactive">Sets if the inactive flag will be raised or not. Default = false.</param>
        /// <returns>A SystemTableRecord. ID musth be assigned after saving this object to the db, short description contains the calling method,
        /// long description the current time and external id a new unique random string, deleted flag is down, new flag is up and random display order.</returns>
        public SystemTableRecord PrepareSystemTableForTest(bool Locked = false, bool Inactive = false)
        {
            // The caller identity goes into ShortDescription so a test can find the rows it
            // created.
            string CallerIdent = Tests.GetCallerIdentity();
            SystemTableRecord Temp = new SystemTableRecord();
            // Milliseconds are kept so that records made in quick succession get different
            // descriptions, for example "2000-01-02 03:04:05.678".
            string timeNow = System.DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss.fff");
            // A new Random per call is seeded from the clock, so calls made very close together
            // may get the same DisplayOrder.
            Random R = new Random();

            //Prepare the record

            Temp.Deleted = false;
            Temp.New = true;
            // Next(1, 1000) excludes the upper bound, so DisplayOrder falls in 1 to 999.
            Temp.DisplayOrder = R.Next(1, 1000);
            // A new Guid keeps ExternalID unique across test runs.
            Temp.ExternalID = @"External ID " + Guid.NewGuid();
            Temp.Inactive = Inactive;
            Temp.Locked = Locked;
            Temp.LongDescription = @"Long Description " + timeNow;
            Temp.ShortDescription = @"SystemTableRecord from " + CallerIdent + " created at " + timeNow;

            return Temp;

        } // SystemTableRecord.PrepareSystemTableForTest

        /// <summary>
        /// IsNullable lets a null ID be written as an element marked nil instead of being dropped,
        /// which keeps unsaved records distinct from saved ones in the XML.
        /// </summary>
        [XmlElement("ID", IsNullable = true)]
        public int? ID
        {
            get;
            set;
        }

        [XmlElement("DisplayOrder", IsNullable = true)]
        public int? DisplayOrder
        {
            get;
            set;
        }

        /// <summary>
        /// XmlIgnore wins over the attribute, so Inactive is never written to or read from XML and
        /// comes back false after a round trip.
        /// </summary>
        [XmlAttribute(@"Inactive", DataType = @"Boolean")]
        [XmlIgnore]
        public bool Inactive
        {
            get;
            set;
        }

        [XmlAttribute(@"Locked")]
        public bool Locked
        {
            get;
            set;
        }

        [XmlAttribute(@"Deleted")]
        public bool Deleted
        {
            get;
            set;
        }

        [XmlAttribute(@"New")]
        public bool New
        {
            get;
            set;
        }

        /// <summary>
        /// The element is named FieldExternalID, not ExternalID, so XML files must use that name.
        /// </summary>
        [XmlElement("FieldExternalID", DataType = @"string")]
        public string ExternalID
        {
            get;
            set;
        }

        [XmlElement("ShortDescription", DataType = @"string")]
        public string ShortDescription
        {
            get;
            set;
        }

        [XmlElement("LongDescription", DataType = @"string")]
        public string LongDescription
        {
            get;
            set;
        }

    } // SystemTableRecord

    /// <summary>
    /// A description of the system tables containing catalog records
    /// </summary>
    public class Catalog : SystemTableRecord
    {
        public Catalog()
            : base()
        {
            EntityFields = new List<FieldDto>();
            DefaultEntityFields = new List<ContractTypesFieldsToCreateDefault>();
        } // Catalog

        /// <summary>
        /// Constructor for the DB's 'full' records  
        /// </summary>
        /// <param name="BaseDtoRecord">A base record from the DB.</param>
        public Catalog(EntitiesDto BaseDtoRecord)
            : base(BaseDtoRecord)
        {
            // The field list is shared with the DTO rather than copied, so changes to either list
            // show in both.
            this.EntityFields = BaseDtoRecord.EntityFields;
            // Default fields are converted into their XML-friendly form; GetDtoList converts them
            // back on export.
            this.DefaultEntityFields = new ContractTypesFieldsToCreateDefault().CreateContractTypesFieldsToCreateDefaultList(BaseDtoRecord.DefaultEntityFields);
            this.SelectorField = BaseDtoRecord.SelectorField;
        }

        /// <summary>
        /// Prepares this instance of Catalog for the Save to DB ("store") process.
        /// <para></para>
        /// The 'Deleted' flag is used. 
        /// </summary>
        /// <param name="ShortDesc"></param>
        /// <param name="LongDesc"></param>
        /// <param name="Deleted"></param>
        /// <param name="New"></param>
        /// <param name="DisplayOrder"></param>
        /// <param name="ExternalID"></param>
        /// <param name="Inactive"></param>
        /// <param name="Locked"></param>
        /// <returns></returns>
        /// <remarks>
        /// Usually only used in the intermediary tests
        /// </remarks>
        public Catalog PrepareCatalog(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID, float Rate, bool Inactive = false, bool Locked = false)
        {
            // As with PrepareSystemTable, a new Catalog is returned and the receiver is not
            // changed; Rate is not stored on the result.
            return new Catalog()
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder = DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc
            };

        } // Catalog.PrepareCatalog

        /// <summary>
        /// Prepares a Catalog for test. More parameters are available for more demanding tests
        /// </summary>
        /// <param name="Locked">Sets if the locked flag will be raised or not. Default = false.</param>
        /// <param name="Inactive">Sets if the inactive flag will be raised or not. Default = false.</param>
        /// <returns>A Catalog. ID musth be assigned after saving this object to the db, short description contains the calling method,
        /// long description the current time and external id a new unique random string, deleted flag is down, new flag is up and random display order.</returns>
        public Catalog PrepareCatalogForTest(bool Locked = false, bool Inactive = false)
        {
            string CallerIdent = Tests.GetCallerIdentity();
            Catalog Temp = new Catalog();
            string timeNow = System.DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss.fff");
            Random R = new Random();

            //Prepare the record

            Temp.Deleted = false;
            Temp.New = true;
            Temp.DisplayOrder = R.Next(1, 1000);
            Temp.ExternalID = @"External ID " + Guid.NewGuid();
            Temp.Inactive = Inactive;
            Temp.Locked = Locked;
            Temp.LongDescription = @"Catalog Description " + timeNow;
            Temp.ShortDescription = @"Catalog from " + CallerIdent + " created at " + timeNow;
            // Both lists are set to empty rather than null so a test can add to them directly.
            Temp.DefaultEntityFields = new List<ContractTypesFieldsToCreateDefault>();
            Temp.EntityFields = new List<FieldDto>();

            return Temp;

        } // Catalog.PrepareCatalogForTest

        public List<FieldDto> EntityFields { get; set; }

        public List<ContractTypesFieldsToCreateDefault> DefaultEntityFields { get; set; }

        public long SelectorField { get; set; }

    } // Catalog

    [Serializable]
    [XmlRoot("SystemTable")]
    public class SystemTableBase
    {
        /// <summary>
        /// Empty constructor for XML Serialization
        /// </summary>
        public SystemTableBase()
        {
        }

        /// <summary>
        /// The culture is set here; the XML serializer sets it when it reads a table back.
        /// </summary>
        public SystemTableBase(string CultureIdentifier)
        {
            this.CultureIdentifier = CultureIdentifier;
        }

        [XmlAttribute("CultureIdentifier")]
        public string CultureIdentifier
        {
            get;
            set;
        } // CultureIdentifier

        public SysTableEntryBaseDto getSysTableEntryBaseDto(SystemTableRecord record)
        {
            // The common fields are copied first, then the entry text list is replaced with a
            // single text built from the record's descriptions.
            SysTableEntryBaseDto tmpDto = getSysTableEntryBaseWithCommonFieldsDto(record);

            // Exactly one text is produced, which matches the constructor reading only
            // EntryTexts[0].
            tmpDto.EntryTexts = new List<SysTableEntryText>()
            {
                new BelneVio.SysTableEntryText()
                {
                    DescLong = record.LongDescription,
                    DescShort = record.ShortDescription
                }
            };

            return tmpDto;
        }

        /// <summary>
        /// EntryTexts is not set here, so the returned DTO has no texts unless the caller adds
        /// them.
        /// </summary>
        public SysTableEntryBaseDto getSysTableEntryBaseWithCommonFieldsDto(SystemTableRecord record)
        {
            SysTableEntryBaseDto tmpDto = new SysTableEntryBaseDto();

            tmpDto.Deleted = record.Deleted;
            tmpDto.DisplayOrder = record.DisplayOrder;
            tmpDto.ExternalID = record.ExternalID;
            tmpDto.ID = record.ID;
            // Inactive is already a bool, so the comparison only yields the same value.
            tmpDto.Inactive = record.Inactive == true;
            tmpDto.Locked = record.Locked;
            tmpDto.New = record.New;

            return tmpDto;
        }

    } // SystemTableBase

    /// <summary>
    /// Abstracts the XML schema of the catalogs sysTableS.
    /// </summary>
    [Serializable]
    [XmlRoot("Catalogs")]
    public class Catalogs : SystemTableBase
    {

        /// <summary>
        /// A record collection of Catalog records mapped to the XML element <Records>
        /// </summary>
        /// <remarks>
        /// The name of the embedded type Catalog must remain for XML serialization to work.
        /// </remarks>
        public List<Catalog> Records;

        /// <summary>
        /// Constructor to be used when serializing a bunch of records at once.
        /// </summary>
        /// <param name="CultureIdentifier">The culture of the records' texts</param>
        /// <param name="records">The DTO records to be serialized</param>
        public Catalogs(string CultureIdentifier, List<EntitiesDto> records = null) : base(CultureIdentifier)
        {
            // Records is always a list, never null, so GetDtoList can loop over it without a
            // check.
            this.Records = new List<Catalog>();

            // A null or empty list of records gives an empty catalog set with only the culture
            // set.
            if (records != null)
            {
                foreach (var record in records)
                {
                    this.Records.Add(new Catalog(record));
                }
            }
        
        }

        /// <summary>
        /// The empty constructor is required by XmlSerializer; CultureIdentifier stays null until
        /// it is read from the XML attribute.
        /// </summary>
        public Catalogs()
            : base()
        {
            this.Records = new List<Catalog>();
        }

        /// <summary>
        /// This is the reverse of the EntitiesDto constructor: each Catalog becomes one DTO with a
        /// single entry text, and the order of Records is kept.
        /// </summary>
        public List<EntitiesDto> GetDtoList()
        {
            List<EntitiesDto> tmpDtoList = new List<EntitiesDto>();

            foreach (var catalog in Records)
            {
                EntitiesDto tmpDto = new EntitiesDto();

                tmpDto.Deleted = catalog.Deleted;
                tmpDto.DisplayOrder = catalog.DisplayOrder;
                tmpDto.ExternalID = catalog.ExternalID;
                tmpDto.ID = catalog.ID;
                tmpDto.Inactive = catalog.Inactive == true;
                tmpDto.Locked = catalog.Locked;
                tmpDto.New = catalog.New;
                tmpDto.EntryTexts = new List<SysTableEntryText>()
                {
                    new BelneVio.SysTableEntryText()
                    {
                        DescLong = catalog.LongDescription,
                        DescShort = catalog.ShortDescription
                    }
                };

                // The field list is passed on as the same list, not copied.
                tmpDto.EntityFields = catalog.EntityFields;
                tmpDto.DefaultEntityFields = new ContractTypesFieldsToCreateDefault().GetDtoList(catalog.DefaultEntityFields);
                tmpDto.SelectorField = catalog.SelectorField;
                tmpDtoList.Add(tmpDto);

            }

            return tmpDtoList;
        } // Catalogs.GetDtoList

    } // Catalogs

    [Serializable]
    public class ChildContract
    {
        public long ContractID { get; set; }

        public string ContractName { get; set; }

        public bool Deleted { get; set; }

        public ChildContract()
        {
        } // ChildContract - Empty Constructor

        /// <summary>
        /// Copies the three DAL fields one by one, so this record does not hold a reference to the
        /// DAL object.
        /// </summary>
        public ChildContract(AlveNia.ChildContract childContract) : base()
        {
            ContractID = childContract.ContractID;
            ContractName = childContract.ContractName;
            Deleted = childContract.Deleted;
        } // ChildContract - Constructor

        /// <summary>
        /// This does not use the instance it is called on. A null input gives an empty list, never
        /// null, and the order of the input is kept.
        /// </summary>
        public List<AlveNia.ChildContract> GetDALChildContracts(List<ChildContract> childContracts)
        {
            List<AlveNia.ChildContract> dalChildContracts = new List<AlveNia.ChildContract>();

            if (childContracts != null)
            {
                foreach (var childContract in childContracts)
                {
                    AlveNia.ChildContract dalChildContract = new AlveNia.ChildContract();

                    dalChildContract.ContractID = childContract.ContractID;
                    dalChildContract.ContractName = childContract.ContractName;
                    dalChildContract.Deleted = childContract.Deleted;
                    dalChildContracts.Add(dalChildContract);
                }
            }

            return dalChildContracts;
        } // ChildContract.GetDALChildContracts

    } // ChildContract
}
