/*
 * Gathers one category, its item types, the field groups linked to them, and the status and
 * event-type lists into one object that round-trips through JSON. Load fills it in a fixed order:
 * category row and texts, then item-type IDs for the category, then field-group IDs from those
 * item types, then statuses and event types, which are fetched without a category argument. Import
 * goes the other way. It needs a non-blank ExternalID and hands the object to CategoryRepository.
 * It then imports statuses only when every one is valid, and event types in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using System.IO;
using Newtonsoft.Json;
using AlveNia;
using AlveNia.Repository;
using AlveNia.Models.CommonModels;
using CyleFen;
using AlveNia.Models.EventTypeModels;
using AlveNia.SystemTables;
using AlveNia.Models.StatusModels;

namespace AlveNia
{
    public class CategoryExport
    {

        /// <summary>
        /// Lists start empty so the Fill methods can Add at once. An object built by JsonConvert
        /// from text that lacks a list keeps the empty one.
        /// </summary>
        public CategoryExport()
        {
            ListCategoryText = new List<CategoryText>();
            ListItemType = new List<ContractTypesXML>();
            ListFieldGroup = new List<FieldGroupsXML>();
            ListStatus = new List<StatusExportModel>();
            ListEventType = new List<EventTypeExportModel>();
        }

        public long ID { get; set; }
        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }


        public List<CategoryText> ListCategoryText { get; set; }
        public List<ContractTypesXML> ListItemType { get; set; }
        public List<FieldGroupsXML> ListFieldGroup { get; set; }
        public List<StatusExportModel> ListStatus { get; set; }
        public List<EventTypeExportModel> ListEventType { get; set; }

        /// <summary>
        /// FillStatus and FillEventType replace their lists while the other Fill methods append.
        /// Calling Load twice therefore doubles the texts, item types and field groups but not the
        /// statuses or event types.
        /// </summary>
        public void Load(long categoryID)
        {
            var category = SystemTables.ContractType.GetEfContractTypeByID(categoryID);
            FillCategory(category);

            var listItemTypeID = Utilities.GetContractTypeIDsByCategoryID(categoryID);
            FillItemType(listItemTypeID);

            var listFieldGroupID = Utilities.GetLinkedFieldGroupID(listItemTypeID);
            FillFieldGroup(listFieldGroupID);

            FillStatus();
            FillEventType();
        }

        /// <summary>
        /// Builds and returns a new object and leaves this instance unchanged, so Import must be
        /// called on the returned object.
        /// </summary>
        public CategoryExport LoadByJSON(string jsonText)
        {
            var category = JsonConvert.DeserializeObject<CategoryExport>(jsonText);
            return category;
        }

        /// <summary>
        /// Returns the id from CategoryRepository.Import, or 0 without writing anything when
        /// ExternalID is blank.
        /// </summary>
        public long Import()
        {
            var result = new List<ImportResultModel>();
            if (IsValid())
            {
                var id = new CategoryRepository().Import(this);

                // One invalid status stops all statuses from being imported, yet the category and
                // the event types are still imported.
                if (ListStatus.Any(x => !x.IsValid()))
                {
                    ListStatus.Where(x => !x.IsValid()).ToList().ForEach(x =>
                    {
                        result.Add(new ImportResultModel
                        {
                            IsSuccess = false,
                            Message = "Status is not valid",
                            Data = x
                        });
                    });
                }
                else
                {
                    result.AddRange(ImportStatus());
                }
                ImportEventType();
                return id;
            }
            return 0;
        }

        /// <summary>
        /// Returns the Newtonsoft JSON of the public properties, the form LoadByJSON reads back.
        /// </summary>
        public string ToJSON()
        {
            StringWriter stringWriter = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(CategoryExport));
            serializer.Serialize(stringWriter, this);

            var json = JsonConvert.SerializeObject(this);
            return json;
        }

        private void FillCategory(CyleFen.ContractType o)
        {
            ID = o.ContractTypeID;
            ExternalID = o.ExternalID;
            DisplayOrder = o.DisplayOrder;
            Inactive = o.Inactive;

            foreach (var item in o.ContractTypesLNGs)
            {
                // Culture IDs are trimmed on export, just as AppPrefs trims them before comparing.
                ListCategoryText.Add(
                        new CategoryText
                        {
                            CultureID = item.CultureId.Trim(),
                            DescLong = item.DescLong,
                            DescShort = item.DescShort,
                            NameInPlural = item.NameInPlural
                        });
            }
        }

        private void FillItemType(List<long> listItemTypeID)
        {
            foreach (var item in listItemTypeID)
            {
                ListItemType.Add(ContractTypesXML.PrepareContractTypeXMLData(item));
            }
        }

        private void FillFieldGroup(List<long> listFieldGroupID)
        {
            foreach (var item in listFieldGroupID)
            {
                ListFieldGroup.Add(FieldGroupsXML.PrepareFieldGroupXMLData(item));
            }
        }

        /// <summary>
        /// GetAllExport takes no category argument, and its result replaces the list.
        /// </summary>
        private void FillStatus()
        {
            var statusRepository = new StatusRepository();
            ListStatus = statusRepository.GetAllExport();
        }

        /// <summary>
        /// Maps each Key and Value pair from StatusRepository.Import to one result, Key as
        /// IsSuccess and Value as Message; StatusCode and Data keep their defaults.
        /// </summary>
        private List<ImportResultModel> ImportStatus()
        {
            var result = new List<ImportResultModel>();
            var statusRepository = new StatusRepository();
            statusRepository.Import(ListStatus).ForEach(i =>
            {
                result.Add(
                    new ImportResultModel
                    {
                        IsSuccess = i.Key,
                        Message = i.Value
                    });
            });

            return result;
        }

        private List<ImportResultModel> ImportEventType()
        {
            var result = new List<ImportResultModel>();
            var eventTypeRepository = new EventTypeRepository();
            eventTypeRepository.Import(ListEventType).ForEach(i =>
            {
                result.Add(new ImportResultModel { IsSuccess = i.Key, Message = i.Value });
            });

            return result;
        }

        //events
        private void FillEventType()
        {
            var eventTypeRepository = new EventTypeRepository();
            ListEventType = eventTypeRepository.GetAllExport();
        }

        /// <summary>
        /// Only ExternalID is checked. Null, empty or whitespace such as "  " fails.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(ExternalID))
            {
                return false;
            }

            return true;
        }
    }

    public class CategoryText
    {
        public string CultureID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public string NameInPlural { get; set; }
    }

    /// <summary>
    /// Import results fill IsSuccess and Message, and the entries for invalid statuses also carry
    /// the status object in Data.
    /// </summary>
    public class ImportResultModel
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
