/*
 * Builds a display model for one contract field from its entity, the localized field-group and
 * field entries, and a culture ID. The constructor copies the field's settings, using fixed
 * fallbacks where a value is null, and derives RelationType from the field type. It takes names
 * from the localized entries when they are present and looks up a localized field type name in the
 * main resource set for the culture. Log lines record which inputs were given and which field type
 * is being resolved.
 */
using System.Linq;
using BelneVio;
using BelneVio.Diagnostics;

namespace AlveNia.Models.ContractFieldGroupModels
{
    public class ContractFieldViewModel
    {

        #region Public Properties

        public bool HideFromContractSummaryTable { get; set; }
        public bool HideFromContractFullTable { get; set; }

        public long LinkedEntityID { get; set; }
        public long EntryId { get; set; }
        public bool IsEditable { get; set; }
        public long AssociatedToFieldID { get; set; }
        public int? DisplayOrder { get; set; }

        public bool IsSelectorField { get; set; }
        public bool IsFieldGroup { get; set; }
        /// <summary>
        /// Holds the int value of ContractFieldRelationType: 1 for entity link fields, otherwise 0.
        /// </summary>
        public int RelationType { get; set; }

        public enum ContractFieldRelationType
        {
            None = 0,
            RelationWithCatalog = 1
        }
        public bool IsDefaultEntityField { get; set; }

        public string CatalogFieldName { get; set; }
        public string CatalogFieldGroupName { get; set; }

        public string FieldName { get; internal set; }
        /// <summary>
        /// Computed on every read from FieldName through Utilities.FlipRTLCharAndUnify; nothing is
        /// stored.
        /// </summary>
        public string FieldNameRTLForFormula { get { return Utilities.FlipRTLCharAndUnify(FieldName); } }
        public string FieldDescription { get; internal set; }

        /// <summary>
        /// ScriptIgnore keeps the raw byte out of JavaScriptSerializer output, while FieldTypeName
        /// carries the readable text.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public byte FieldType { get; set; }
        public string FieldTypeName { get; internal set; }

        public string FieldGroupName { get; internal set; }
        public string FieldGroupDescription { get; internal set; }
        [System.Web.Script.Serialization.ScriptIgnore]
        public byte CatalogFieldType { get; set; }
        public string ExternalID { get; internal set; }

        public bool Mandatory { get; internal set; }
        public string DisplayFormat { get; internal set; }
        public string DefaultValue { get; internal set; }

        public bool IsWholeNumber { get; internal set; }
        public float? MinimumNumericValue { get; internal set; }
        public float? MaximumNumericValue { get; internal set; }

        public bool ShowInSearchResults { get; internal set; }
        public bool Hidden { get; internal set; }

        #endregion

        #region ctor & init
        public ContractFieldViewModel()
        {
        }

        /// <summary>
        /// field must not be null: the first log call tolerates a null field, but the reads that
        /// follow dereference it.
        /// </summary>
        public ContractFieldViewModel(CyleFen.Field field, string cultureID, CyleFen.FieldGroupsLNG lngFieldGroupEntry
            , CyleFen.FieldsLNG lngFieldEntry)
        {
            Logger.WriteGeneralVerbose(Logger.ClassNameForLogging<ContractFieldViewModel>()
                , "Initializing ContractFieldViewModel with fieldID={0} Culture={1} lngFieldGroupEntry={2} and lngFieldEntry={3}"
                , field == null ? "null" : field.FieldID.ToString()
                , cultureID
                , lngFieldGroupEntry == null ? "null" : lngFieldGroupEntry.FieldGroupID.ToString()
                , lngFieldEntry == null ? "null" : lngFieldEntry.FieldID.ToString()
            );

            this.IsEditable = true;

            this.IsDefaultEntityField = false;
            this.AssociatedToFieldID = 0;

            this.ExternalID = field.ExternalID;

            // Null settings fall back to not mandatory, not whole-number, shown in search results,
            // not hidden, and LinkedEntityID 0.
            this.Mandatory = field.Mandatory ?? false;
            this.DisplayFormat = field.DisplayFormat;
            this.DefaultValue = field.DefaultValue;

            this.IsWholeNumber = field.IsWholeNumber ?? false;
            this.MinimumNumericValue = field.MinimumNumericValue;
            this.MaximumNumericValue = field.MaximumNumericValue;

            this.ShowInSearchResults = field.ShowInSearchResults ?? true;
            this.Hidden = field.Hidden ?? false;

            this.LinkedEntityID = field.LinkedEntityID ?? 0;
            this.RelationType = (int)(field.FieldType == (byte)BelneVio.FieldTypes.EntityLink ? ContractFieldRelationType.RelationWithCatalog : ContractFieldRelationType.None);

            this.EntryId = field.FieldID;

            // A null localized entry throws here and the exception is swallowed, leaving the group
            // name and description null; the same holds for the field entry below.
            try
            {
                this.FieldGroupName = lngFieldGroupEntry.DescShort;
                this.FieldGroupDescription = lngFieldGroupEntry.DescLong;
            }
            catch { }

            try
            {
                this.FieldName = lngFieldEntry.DescShort;
                this.FieldDescription = lngFieldEntry.DescLong;
            }
            catch { }

            Logger.WriteGeneralVerbose(Logger.ClassNameForLogging<FieldGroupViewModel>()
                    , "Getting field-type-name of type {0} from resource..."
                    , field.FieldType
                );

            // cultureID must name a culture that CultureInfo accepts. The resource set is created
            // if needed and falls back to parent cultures.
            var rsc = ValriBex.RscMain.ResourceManager.GetResourceSet(new System.Globalization.CultureInfo(cultureID), true, true);
            // For example, a field of type EntityLink looks up the key "FieldTypeEntityLink"; a
            // missing key gives null.
            this.FieldTypeName = rsc.GetString("FieldType" + ((FieldTypes)field.FieldType).ToString());

            this.FieldType = field.FieldType;

            this.DisplayOrder = field.DisplayOrder;
        }
        #endregion

    }
}
