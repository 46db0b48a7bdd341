/*
 * Prepares the shared state and cell-value conversion used when contract data is written to an
 * Excel template with ClosedXML. The constructors take the user's culture and ID, and optionally
 * the application root URL, from an InfoPipe. Derived classes set the worksheet, the nullable
 * column indexes and the flags through protected setters. getCommonItemTypesAndGroups gathers the
 * item types and field groups that the given contracts use. buildRelatedItemsTree flattens nested
 * related items into a level-tagged list, and ExcelFieldValue turns one contract field into a cell
 * value, data type and number format using the container's culture, root URL and lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using AlbeRio;
using TopContractsBLBase;
using BelneVio;
using AlveNia;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Models.ContractFieldGroupModels;

using ValriBex;

using ClosedXML.Excel;
using AlveNia.Models.CurrencyModels;

namespace ObreVia
{
    internal class ExcelTemplateWrapperBase : CachedDataWrapper
    {
        #region Fields
        /// <summary>
        /// Only the public constructor sets this, so it stays null with the protected one;
        /// ExcelFieldValue puts it directly in front of document download paths.
        /// </summary>
        private string _AppRootUrl;
        private string _CultureIdentifier;
        private long _UserID;
        #endregion

        #region Api
        /// <summary>
        /// Returns the distinct field groups (Item1) and item types (Item2) used by the given
        /// contracts, each list in order of first appearance across the contracts.
        /// </summary>
        protected Tuple<List<FieldGroupViewModel>, List<ItemTypeViewModel>> getCommonItemTypesAndGroups(List<long> listContractID)
        {
            var FG = new List<FieldGroupViewModel>();
            var IT = new List<ItemTypeViewModel>();
            var ITserv = new ItemTypeService();
            var lItemTypes = ITserv.GetItemTypeModels();
            var FGServ = new FieldGroupsOfItemsService();
            var lFieldGroups = FGServ.GetFieldGroupModels();
            foreach (var contractInfo in (new Contract()).GetContractsInfo(listContractID, null).ToList())
            {
                // First throws InvalidOperationException if no item type has the contract's
                // ContractTypeID, so every contract type needs a matching model.
                var l = lItemTypes.First(itm => itm.ContractTypeID == contractInfo.ContractTypeID);
                // Skips an item type already collected, so contracts that share a type add its
                // field groups only once; the match uses == on ItemTypeViewModel.
                if (!IT.Any(it => it == l))
                {
                    IT.Add(l);
                    // Item1 of each FieldsStructure entry is a field group ID. Distinct and the
                    // EntryId check keep each group once across all types; for example, types with
                    // groups {1,2} and {2,3} give 1, 2, 3.
                    foreach (var fieldGroupId in l.FieldsStructure.Select(x => x.Item1).Distinct())
                    {
                        if (!FG.Any(r => r.EntryId == fieldGroupId))
                            FG.Add(lFieldGroups.First(x => x.EntryId == fieldGroupId));
                    }
                }
            }
            return new Tuple<List<FieldGroupViewModel>, List<ItemTypeViewModel>>(FG, IT);
        }

        /// <summary>
        /// Derived-class constructor: sets TemplateVersion to 1 and leaves AppRootUrl null, so
        /// document hyperlinks built from it carry only the relative path.
        /// </summary>
        protected ExcelTemplateWrapperBase(InfoPipe infoPipe)
        {
            ProcessException = null;
            TemplateVersion = 1;
            _CultureIdentifier = infoPipe.User.DefaultCultureIdentifier;
            _UserID = infoPipe.User.ID.Value;
        }

        /// <summary>
        /// Unlike the protected constructor, this leaves TemplateVersion at its default of 0 and
        /// does not assign ProcessException.
        /// </summary>
        public ExcelTemplateWrapperBase(string appRootUrl, InfoPipe infoPipe)
        {
            _AppRootUrl = appRootUrl; 
            _CultureIdentifier = infoPipe.User.DefaultCultureIdentifier;
            _UserID = infoPipe.User.ID.Value;
        }

        /// <summary>
        /// Column indexes for each section of the template; only this class and derived classes can
        /// assign them, and they stay null until assigned.
        /// </summary>
        public int? DocumentsFileColumn { get; protected set; }
        public int? DocumentsDecriptionColumn { get; protected set; }
        public int? DocumentsNameColumn { get; protected set; }

        public int? UserRoleColumn { get; protected set; }
        public int? UserFullnameColumn { get; protected set; }

        public int? AlertRecipientsColumn { get; protected set; }
        public int? AlertDateColumn { get; protected set; }
        public int? MessageTypeColumn { get; protected set; }
        public int? AlertDescriptionColumn { get; protected set; }
        public int? AlertEventColumn { get; protected set; }

        public int? EventDateColumn { get; protected set; }
        public int? EventDescriptionColumn { get; protected set; }
        public int? EventNameColumn { get; protected set; }
        public int? EventTypeColumn { get; protected set; }

        public int? RelatedCategoryColumn { get; protected set; }
        public int? RelatedLinkTypeColumn { get; protected set; }
        public int? RelatedIdColumn { get; protected set; }
        public int? RelatedNameColumn { get; protected set; }
        public int? RelatedDescriptionColumn { get; protected set; }
        public int? RelatedItemTypeColumn { get; protected set; }
        public int? RelatedStatusColumn { get; protected set; }


        public string AppRootUrl
        {
            get { return _AppRootUrl; }
        }
        public string CultureIdentifier
        {
            get { return _CultureIdentifier; }
        }
        public long UserID
        {
            get { return _UserID; }
        }

        public enum RelatedItemsStructureType
        {
            FirstLevelOnly = 1, AllLevels = 2
        }


        #region API

        public RelatedItemsStructureType RelatedItemsStructure { get; protected set; }
        #endregion

        public Exception ProcessException { get; protected set; }


        public bool keysAvailable { get; protected set; }

        public int TemplateVersion { get; protected set; }

        public IXLWorksheet TemplateWorksheet { get; protected set; }

        /// <summary>
        /// Flattens related items depth-first in pre-order, pairing each item with its nesting
        /// level; children follow their parent directly. Example: A (children B, C) then D at level
        /// 1 gives (1,A), (2,B), (2,C), (1,D).
        /// </summary>
        protected void buildRelatedItemsTree(ref List<Tuple<int, RelatedItemBase>> relatedItemsWithLevel, List<RelatedItemBase> listRelatedItems,  int nextItemLevel )
        {
            foreach (var relatedItem in listRelatedItems)
            {
                var internalRelatedItems = new List<RelatedItemBase>();
                // Creates the list lazily through ref so the caller sees it; if listRelatedItems
                // is empty, a null list stays null.
                if (relatedItemsWithLevel == null)
                    relatedItemsWithLevel = new List<Tuple<int, RelatedItemBase>>();


                var containsChildren = false;
                // ChildContracts are added before ContractRelations, so for an item carrying both,
                // its child contracts come first at the next level.
                if (relatedItem is ChildContract && (relatedItem as ChildContract).ChildContracts != null &&
                    (relatedItem as ChildContract).ChildContracts.Count() > 0)
                {
                    internalRelatedItems.AddRange((relatedItem as ChildContract).ChildContracts.ToList());
                    containsChildren = true;
                }
                if (relatedItem is ContractRelation && (relatedItem as ContractRelation).ContractRelations != null &&
                    (relatedItem as ContractRelation).ContractRelations.Count() > 0)
                {
                    internalRelatedItems.AddRange((relatedItem as ContractRelation).ContractRelations.ToList());
                    containsChildren = true;
                }

                var iteml = new Tuple<int, RelatedItemBase>(nextItemLevel, relatedItem);
                relatedItemsWithLevel.Add(iteml);
                if (containsChildren)
                    this.buildRelatedItemsTree(ref relatedItemsWithLevel, internalRelatedItems, nextItemLevel+1);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Builds a quoted literal for an Excel number format: letters and digits are kept in
        /// order, then the first currency symbol is appended. "US$" gives "US$" quoted, "€ EUR"
        /// gives "EUR€" quoted, and an empty name gives two quotes.
        /// </summary>
        public static string getValidCurrency(string currencyName)
        {
            var validCurrency = "";
            foreach (var ch in currencyName)
            {
                if (char.IsLetterOrDigit(ch))
                    validCurrency += ch;
            }
            // \p{Sc} is the Unicode currency-symbol category; the first loop drops these symbols,
            // so only the first one found is added back, at the end.
            var currencySymbolRegex = new Regex(@"\p{Sc}");
            validCurrency += currencySymbolRegex.Match(currencyName).Value;
            // Quotes make Excel show the text literally, so letters in the code are not read as
            // format codes.
            return "\"" + validCurrency + "\"";
        }

        public class ExcelFieldValue
        {
            public XLHyperlink Hyperlink { get; private set; }
            public double? ValueNumeric { get; private set; }
            public string ValueText { get; private set; }
            public DateTime? ValueDate { get; private set;}
            public XLDataType CellDataType { get; private set; }
            public string NumberFormat { get; private set; }
            /// <summary>
            /// Each matching branch sets isOK, and only if none matched is the raw FieldValue used.
            /// CellDataType stays Text unless a numeric or date value is parsed.
            /// </summary>
            public ExcelFieldValue(ExcelTemplateWrapperBase container, Contract objContract, ContractField field)
            {
                this.CellDataType = XLDataType.Text;
                var isOK = false;
                if (field.FieldType == FieldTypes.ListSingle)
                {
                    // Option IDs and display values are parallel lists; a null value is looked up
                    // as "", and an ID not found leaves ValueText null.
                    int index = field.FieldOptionIDs.IndexOf(field.FieldValue ?? "");
                    if (index > -1)
                    {
                        var v = field.FieldOptionValues[index];
                        this.ValueText = v;
                    }
                    isOK = true;
                }
                if (field.FieldType == FieldTypes.UserLink)
                {
                    if (field.LinkedUserID > 0)
                        this.ValueText = (field.LinkedUserID > 0 ? container.userFullNames.FirstOrDefault(u => u.Key == field.LinkedUserID).Value : "");

                    isOK = true;
                }

                if (field.FieldType == FieldTypes.Boolean)
                {
                    // Only "0" and "1" map to the resource strings; any other stored value leaves
                    // ValueText null.
                    if (field.FieldValue == "0")
                        this.ValueText = RscFieldNames.FalseValue;
                    if (field.FieldValue == "1")
                        this.ValueText = RscFieldNames.TrueValue;
                    isOK = true;
                }
                if (field.FieldType == FieldTypes.EntityLink)
                {
                    if (field.CatalogFieldType == FieldTypes.Text || field.CatalogFieldType == FieldTypes.TextArea)
                    {
                        // Text-like catalog fields prefer IsSelectorFieldValue when it is not null
                        // and otherwise show the stored value.
                        this.ValueText = field.IsSelectorFieldValue == null ? field.FieldValue : field.IsSelectorFieldValue; 
                    }
                    else if (field.CatalogFieldType == FieldTypes.ListSingle)
                    {
                        int index = field.CatalogFieldOptionIDs.IndexOf(field.FieldValue ?? "");
                        if (index > -1)
                        {
                            var v = field.CatalogFieldOptionValues[index];
                            this.ValueText = v;
                        }
                    }
                    isOK = true;
                }


                if (field.FieldType == FieldTypes.EventLink)
                {
                    if (objContract.ContractActivities != null)
                    {
                        // The activity name is used only when an activity with the linked EntryId
                        // exists; otherwise ValueText stays null.
                        if (objContract.ContractActivities.Any(x => x.EntryId == field.LinkedEventID))
                        {
                            this.ValueText = field.LinkedEventID > 0 ? objContract.ContractActivities.First(x => x.EntryId == field.LinkedEventID).ActivityName : "";
                        }
                    }
                    isOK = true;
                }

                if (field.FieldType == FieldTypes.DocumentLink)
                {
                    if (field.LinkedDocumentID > 0)
                    {
                        if (objContract.ContractDocs.FirstOrDefault(x => x.EntryId == field.LinkedDocumentID) != null)
                        {
                            this.ValueText = objContract.ContractDocs.FirstOrDefault(x => x.EntryId == field.LinkedDocumentID).DocName;
                        }
                    }

                    // The hyperlink is set even when no document matched or LinkedDocumentID is 0;
                    // AppRootUrl is joined without a separator, so it needs a trailing slash.
                    this.Hyperlink = new XLHyperlink(container.AppRootUrl + "Contract/DownloadFile?docID=" + field.LinkedDocumentID);

                    isOK = true;
                }

                if (field.FieldType == FieldTypes.Real || field.FieldType == FieldTypes.Integer)
                {
                    if (!string.IsNullOrWhiteSpace(field.FieldValue) && !string.IsNullOrWhiteSpace(field.FieldValue))
                    {
                        // double.Parse uses the current thread culture, not CultureIdentifier.
                        this.ValueNumeric = double.Parse(field.FieldValue);
                        this.CellDataType = XLDataType.Number;
                        // Thousands separators with up to four optional decimals: 1234.5 displays
                        // as 1,234.5, and 7 displays as 7.
                        this.NumberFormat = "#,##0.####";
                    }
                    isOK = true;
                }

                if (field.FieldType == FieldTypes.Currency)
                {
                    if (!string.IsNullOrWhiteSpace(field.FieldValue) && !string.IsNullOrWhiteSpace(field.FieldValue))
                    {
                        this.ValueNumeric = double.Parse(field.FieldValue);
                        this.CellDataType = XLDataType.Number;
                        this.NumberFormat = "#,##0.00";
                        // With a currency, the format gets a quoted suffix: ShortDescription "USD"
                        // gives #,##0.00 "USD", so 1234.5 shows as 1,234.50 USD.
                        if (field.FieldCurrencyID > 0)
                        {
                            var curr = container.currencyModels.FirstOrDefault(c => c.ID == field.FieldCurrencyID).ShortDescription;
                            NumberFormat += " " + getValidCurrency(curr);
                            
                        }
                    }
                    isOK = true;
                }

                if (field.FieldType == FieldTypes.Date)
                {
                    if (!string.IsNullOrWhiteSpace(field.FieldValue) && !string.IsNullOrWhiteSpace(field.FieldValue))
                    {
                        // Dates are parsed with the user's CultureIdentifier, unlike numbers, so
                        // day and month order follows that culture.
                        this.ValueDate = DateTime.Parse(field.FieldValue, new CultureInfo(container.CultureIdentifier));
                        this.CellDataType = XLDataType.DateTime;
                    }
                    isOK = true;
                }


                // Field types not handled above are written as their raw stored string.
                if (!isOK)
                {
                    this.ValueText = field.FieldValue;
                }
            }
        }
        #endregion
    }
}
