/*
 * Holds one dashboard chart element and builds it either from a transfer object or from its Entity
 * Framework row, bringing along its list of display values. GetListFromDto turns a list of
 * transfer objects into elements through the DTO constructor. ParseScaleandSeriesFormula sends
 * each formula string to ParseFormulaForPriority, which ranks every {~{...}~} token, looking up
 * field types where needed. It returns the highest-ranked FormulaPriorities found across all
 * formulas. IsKeyExist supports both ranking steps by checking whether a priority has already been
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using BelneVio;
using CyleFen;

namespace AlveNia.DasboardTables
{
    public partial class DashboardElement : SysTableEntryBaseWithID
    {
        #region property declaration

        public long? SearchId { get; set; }
        public long DashboardId { get; set; }
        public int DisplaySeriesType { get; set; }
        public int ElementType { get; set; }
        public int DisplaySizeHeight { get; set; }
        public int DisplaySizeWidth { get; set; }
        public int XAxis { get; set; }
        public int YAxis { get; set; }

        public string DisplayProperties { get; set; }

        /// <summary>
        /// Formula to Scale manipulation on Y - Axis
        /// Example : round(value/1000,3)/1000
        /// </summary>
        public string ScaleFormula { get; set; }

        /// <summary>
        /// Example : In1000s
        /// </summary>
        public string ScaleName { get; set; }
        public string ChartTitle { get; set; }

        public long UpdateUserId { get; set; }
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Starts as a non-null instance, so the EF constructor can assign Entries directly without
        /// first creating the wrapper.
        /// </summary>
        public DashboardElementDisplayValues DashboardElementDisplayValues { get; set; } = new DashboardElementDisplayValues();
        #endregion

        #region structor
        public DashboardElement() : base() { }
       
        #region Dashboard element structor

        /// <param name="item"></param>
        public DashboardElement(SysTableEntryBaseWithIDDto item) : base(item)
        {
            DashboardElementDisplayValues = new DashboardElementDisplayValues();
            // Only a DashboardElementDtos fills the element's own fields. Any other DTO leaves
            // them at their defaults, apart from what the base constructor copies, and keeps an
            // empty display-value wrapper.
            if (item is DashboardElementDtos)
            { 
                SearchId = ((DashboardElementDtos)item).SearchId;
                DashboardId = ((DashboardElementDtos)item).DashboardId;
                DisplaySeriesType = ((DashboardElementDtos)item).DisplaySeriesType;
                ElementType = ((DashboardElementDtos)item).ElementType;
                DisplaySizeHeight = ((DashboardElementDtos)item).DisplaySizeHeight;
                DisplaySizeWidth = ((DashboardElementDtos)item).DisplaySizeWidth;
                XAxis = ((DashboardElementDtos)item).XAxis;
                YAxis = ((DashboardElementDtos)item).YAxis;
                ScaleFormula = ((DashboardElementDtos)item).ScaleFormula;
                ScaleName = ((DashboardElementDtos)item).ScaleName;
                ChartTitle = ((DashboardElementDtos)item).ChartTitle;
                // UpdateDate is set to the local current time; it is not taken from the DTO.
                UpdateDate = DateTime.Now;
                UpdateUserId = ((DashboardElementDtos)item).UpdateUserId;
                // Display values go through their own DTO conversion. The Cast two lines below
                // requires every returned item to be a DashboardElementDisplayValue.
                List<SysTableEntryBaseOfBase> DashboardElementDisplayValueList = DashboardElementDisplayValue.GetListFromDto(((DashboardElementDtos)item).DashboardElementDisplayValues);
                DashboardElementDisplayValues.Entries = new List<DashboardElementDisplayValue>();
                DashboardElementDisplayValues.Entries.AddRange(DashboardElementDisplayValueList.ToList().Cast<DashboardElementDisplayValue>().ToList());
            }
        }
        /// <summary>
        /// Copies an EF row field by field, including its ID, and wraps each related display-value
        /// row in a DashboardElementDisplayValue.
        /// </summary>
        public DashboardElement(CyleFen.DashboardElement efDashboardElement) 
        {
            this.ID = efDashboardElement.DashboardElementId;
            this.SearchId = efDashboardElement.SearchId;
            this.DashboardId = efDashboardElement.DashboardId;
            this.DisplaySeriesType = efDashboardElement.DisplaySeriesType;
            this.ElementType = efDashboardElement.ElementType;
           this.DisplaySizeHeight = efDashboardElement.DisplaySizeHeight;
            this.DisplaySizeWidth = efDashboardElement.DisplaySizeWidth;
            this.XAxis = efDashboardElement.XAxis;
            this.YAxis = efDashboardElement.YAxis;
            this.ScaleFormula = efDashboardElement.ScaleFormula;
            this.ScaleName = efDashboardElement.ScaleName;
            this.ChartTitle = efDashboardElement.ChartTitle;
            this.UpdateDate = efDashboardElement.UpdateDate;
            this.UpdateUserId = efDashboardElement.UpdateUserID;
            this.DashboardElementDisplayValues.Entries = efDashboardElement.DashboardElementDisplayValues.Select(u => new DashboardElementDisplayValue(u)).ToList();
        }
        
        #endregion
        #endregion

        #region Methods 
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<DashboardElementDtos> list)
        {
            List<SysTableEntryBaseOfBase> elementList = new List<SysTableEntryBaseOfBase>();
            // A null list yields an empty list instead of an exception.
            if (list != null)
            {
                foreach (DashboardElementDtos dto in list)
                {
                    DashboardElement element = new DashboardElement(dto);
                    elementList.Add(element);
                }
            }
            return elementList;
        }

        /// <summary>
        /// Ranks each formula separately and keeps one entry per distinct priority. The priority
        /// with the largest numeric enum value wins. An empty list returns NoFormula.
        /// </summary>
        public FormulaPriorities ParseScaleandSeriesFormula(List<string> dashboardFormula, object contextOrConnectionString = null)
        {
            Dictionary<FormulaPriorities, short> cols = new Dictionary<FormulaPriorities, short>();
            foreach (string p in dashboardFormula)
            {
                FormulaPriorities priority = ParseFormulaForPriority(p, contextOrConnectionString);
                if (!IsKeyExist(cols, (short)priority))
                {
                    cols.Add(priority, (short)priority);
                }
            }

            if (cols.Count > 0)
                return cols.OrderByDescending(t => t.Value).FirstOrDefault().Key;
            else
                return FormulaPriorities.NoFormula;
        }

        /// <summary>
        /// Walks every {~{...}~} token from left to right and records a priority for each kind of
        /// token. It returns the largest recorded priority, or the enum's zero value when no token
        /// matched any kind. Example: for {~{Field.12.3}~}, start is 0, the closing marker is found
        /// at 14, end is 14+3-1=16, the control string is 17 characters long, and value is
        /// Field.12.3, so field 12 is looked up.
        /// </summary>
        private FormulaPriorities ParseFormulaForPriority(string parsedFormula, object contextOrConnectionString = null)
        {
            Dictionary<FormulaPriorities, short> cols = new Dictionary<FormulaPriorities, short>();
            string formula = parsedFormula.Trim();
            int start, end;
            string value, controlString = null;
            string column = null;
            long id;
            const string findString = "{~{";
            int index = 0;
            string replacementText1;
            while (formula.Contains(findString))
            {
                string enclosedString = "";
                start = formula.IndexOf(findString);
                // Each opening marker needs a closing }~} somewhere after it. end points at the
                // last character of that closing marker.
                end = formula.IndexOf("}~}", start) + "}~}".Length - 1;
                controlString = formula.Substring(start, end - start + 1);
                value = controlString.Remove(controlString.Length - "}~}".Length, "}~}".Length);
                value = value.Remove(0, findString.Length);
                // For Field tokens, the text after Field. is the field ID, which may be followed
                // by a dot and a second number.
                if (value.Contains("Field."))//Field.85.54
                {
                    column = value.Remove(0, "Field.".Length);
                    string[] columnArr;
                    if (column.Contains('.'))
                    {
                        // The second segment is parsed but not kept, so it still has to be a valid
                        // Int64, or parsing throws.
                        columnArr = column.Split('.');
                        id = Int64.Parse(columnArr[0]);
                        Int64.Parse(columnArr[1]);
                    }
                    else
                    {
                        id = Int64.Parse(column);
                    }
                    AlveNia.SystemTables.Field f = AlveNia.SystemTables.Field.GetFieldByID(id, contextOrConnectionString);

                    if (f != null)
                    {
                        // Real and Integer fields rank as AsValue. Any other field type ranks as
                        // Complex, and an ID with no matching field ranks as NoFormula.
                        if (f.FieldType == (short)FieldTypes.Real || f.FieldType == (short)FieldTypes.Integer)
                        {
                            if (!IsKeyExist(cols, (short)FormulaPriorities.AsValue))
                            {
                                cols.Add(FormulaPriorities.AsValue, (short)FormulaPriorities.AsValue);
                            }
                        }
                        else
                        {
                            if (!IsKeyExist(cols, (short)FormulaPriorities.Complex))
                            {
                                cols.Add(FormulaPriorities.Complex, (short)FormulaPriorities.Complex);
                            }
                        }
                    }
                    else
                    {
                        if (!IsKeyExist(cols, (short)FormulaPriorities.NoFormula))
                        {
                            cols.Add(FormulaPriorities.NoFormula, (short)FormulaPriorities.NoFormula);
                        }
                    }
                }
                else if (value.Contains("FieldValue.")) // FieldValue.56.7
                {
                    // A FieldValue token always ranks as NoFormula.
                    if (!IsKeyExist(cols, (short)FormulaPriorities.NoFormula))
                    {
                        cols.Add(FormulaPriorities.NoFormula, (short)FormulaPriorities.NoFormula);
                    }
                }
                else if (value == BelneVio.Constants.ProperyNames[0] || value == BelneVio.Constants.ProperyNames[1] || value == BelneVio.Constants.ProperyNames[2] || value == BelneVio.Constants.ProperyNames[3])
                {
                    // A token equal to one of the first four entries of Constants.ProperyNames
                    // ranks as AsAttribute. A token that matches none of the kinds records
                    // nothing.
                    if (!IsKeyExist(cols, (short)FormulaPriorities.AsAttribute))
                    {
                        cols.Add(FormulaPriorities.AsAttribute, (short)FormulaPriorities.AsAttribute);
                    }
                }
                if (!string.IsNullOrWhiteSpace(enclosedString) && index > 1)
                {
                    enclosedString = "├" + enclosedString + "┤";
                }
                // Removing the handled token is what lets the loop end. string.Replace removes
                // every occurrence of the same token text in one step.
                formula = formula.Replace(controlString, enclosedString).Trim();
                if (!formula.Contains(findString))
                {
                    if (formula.Trim() != enclosedString.Trim())
                    {
                        replacementText1 = formula.Trim();
                    }
                }
            }

            return cols.OrderByDescending(t => t.Value).FirstOrDefault().Key;

        }

        /// <summary>
        /// Checks stored values rather than keys. Each value is its key cast to short, so this
        /// gives the same answer as a key lookup.
        /// </summary>
        private bool IsKeyExist(Dictionary<FormulaPriorities, short> objDictonary, short value)
        {
            return objDictonary.Any(t => t.Value == value);
        }

        #endregion
    }

}
