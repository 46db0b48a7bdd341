/*
 * Turns a Field system-table entry into a transfer object for one field definition. The entry
 * constructor first lets the base class copy shared data, then resets defaults and empty lists
 * through initLists, copies the field's settings while turning null foreign IDs into 0, and
 * finally fills child lists depending on FieldType. Nested default fields are built by calling the
 * same constructor recursively, so one entry can produce a whole tree of FieldDto objects.
 * FieldNameRTLForFormula reads the he-IL short description from the base's EntryTexts each time it
 * is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class FieldDto : SysTableEntryBaseDto
    {
        #region properties
        /// <summary>
        /// Finds the position of "he-IL" in Languages after trimming each code, then reads
        /// EntryTexts at that same position, so it relies on both lists being in the same order;
        /// for Languages ["en-US", " he-IL "] it uses EntryTexts[1]. Returns null when he-IL is
        /// absent.
        /// </summary>
        public string FieldNameRTLForFormula 
        { 
            get 
            {
                var langs = Languages.Select(x => x.Trim()).ToList();
                var index = langs.IndexOf("he-IL");
                if (index >= 0)
                {
                    var fldName = this.EntryTexts[index].DescShort;
                    fldName = Utilities.FlipRTLCharAndUnify(fldName);
                    return fldName;
                }
                return null;
            } 
        } 
        public long FieldGroupID { get; set; }

        /// <summary>
        /// 10 = listbox
        /// </summary>
        public byte FieldType { get; set; }

        public int? FieldLength { get; set; }

        public bool? UseFirstAsDefault { get; set; }


        public bool? Mandatory { get; set; }

        public bool? AllowMultipleSelection { get; set; }

        public long MandatoryCurrencyID { get; set; }

        public string DisplayFormat { get; set; }

        public long MandatoryEventTypeID { get; set; }

        public string Formula { get; set; }

        public string FormulaRTL { get; set; }

        public bool? IsCalculatedCurrency { get; set; }

        public long FieldIDForCurrency { get; set; }

        public bool? AllowUnauthorizedUsers { get; set; }

        public long LinkedFieldID { get; set; }

        public long LinkedEntityID { get; set; }

        public string DefaultValue { get; set; }

        public bool? IsWholeNumber { get; set; }

        public float? MinimumNumericValue { get; set; }

        public float? MaximumNumericValue { get; set; }

        public List<FieldListItemDto> FieldListItems { get; set; }

        public List<FieldDto> DefaultEntityFieldItems { get; set; }
        #endregion properties

        #region constructors
        /// <summary>
        /// Runs in both constructors so the two lists are never null, even when the entry is not a
        /// Field and nothing else is copied.
        /// </summary>
        private void initLists()
        {
            FieldGroupID = 0;
            FieldType = 0;

            FieldListItems = new List<FieldListItemDto>();
            DefaultEntityFieldItems = new List<FieldDto>();
        }

        public FieldDto()
            : base()
        {
            initLists();
        }

        public FieldDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            initLists();
            if (baseEntry is AlveNia.SystemTables.Field)
            {
                AlveNia.SystemTables.Field entry = (AlveNia.SystemTables.Field)baseEntry;

                this.FieldGroupID = entry.FieldGroupID;
                this.FieldType = entry.FieldType;
                this.FieldLength = entry.FieldLength;

                this.UseFirstAsDefault = entry.UseFirstAsDefault;


                this.Mandatory = entry.Mandatory;

                this.AllowMultipleSelection = entry.AllowMultipleSelection;

                // Nullable IDs on the entry collapse to 0 here, so 0 stands for no value: null
                // becomes 0 and 7 stays 7. The event type, currency field, linked field and linked
                // entity IDs below follow the same rule.
                if(entry.MandatoryCurrencyID == null)
                    this.MandatoryCurrencyID = 0;
                else
                    this.MandatoryCurrencyID = (long)entry.MandatoryCurrencyID;

                this.DisplayFormat = entry.DisplayFormat;

                if(entry.MandatoryEventTypeID == null)
                    this.MandatoryEventTypeID = 0;
                else
                    this.MandatoryEventTypeID = (long)entry.MandatoryEventTypeID;

                this.Formula = entry.Formula;
                this.FormulaRTL = entry.FormulaRTL;

                this.IsCalculatedCurrency = entry.IsCalculatedCurrency;

                if(entry.FieldIDForCurrency == null)
                    this.FieldIDForCurrency = 0;
                else
                    this.FieldIDForCurrency = (long)entry.FieldIDForCurrency;

                this.AllowUnauthorizedUsers = entry.AllowUnauthorizedUsers;

                if(entry.LinkedFieldID == null)
                    this.LinkedFieldID = 0;
                else
                    this.LinkedFieldID = (long)entry.LinkedFieldID;

                if(entry.LinkedEntityID == null)
                    this.LinkedEntityID = 0;
                else
                    this.LinkedEntityID = (long)entry.LinkedEntityID;
                this.DefaultValue = entry.DefaultValue;

                this.IsWholeNumber = entry.IsWholeNumber;
                this.MinimumNumericValue = entry.MinimumNumericValue;
                this.MaximumNumericValue = entry.MaximumNumericValue;

                //customize list of field items
                if (this.FieldType == (byte)FieldTypes.ListSingle && entry.FieldListItems != null)
                {
                    // List items are copied only for single-select list fields whose entry has a
                    // FieldListItems collection; other field types keep the empty list from
                    // initLists.
                    foreach (FieldListItem item in entry.FieldListItems.Entries)
                    {
                        FieldListItems.Add(new FieldListItemDto(item));
                    }
                }

                if (this.FieldType == 40 && entry.DefaultEntityFieldItems != null)
                {
                    foreach (AlveNia.SystemTables.Field item in entry.DefaultEntityFieldItems)
                    {
                        // Each default entity field goes through this same constructor, so its own
                        // list items and nested defaults are converted as well.
                        DefaultEntityFieldItems.Add(new FieldDto(item));
                    }
                }
            }
        }

        /// <summary>
        /// Builds one FieldDto per entry in input order; an empty list gives an empty result and a
        /// null list throws from Cast.
        /// </summary>
        public static List<FieldDto> CreateListFromFields(List<AlveNia.SystemTables.Field> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<FieldDto>();
            FieldDto entry;
            foreach (AlveNia.SystemTables.Field entryOrg in list)
            {
                entry = new FieldDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors


    }
}
