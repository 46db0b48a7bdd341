/*
 * Serves selector, field-group, saved-search and dashboard data, mostly by handing work to
 * DataHandler, ContractTypes and ContractField, with licence checks in front of several reads.
 * Dashboard formulas exist in two forms: a stored form such as {~{Field.12}~} and a display form
 * such as {F.12.Amount}. GetDashboard turns stored into display form through GetFormulaForDisplay,
 * and SaveDashboard turns them back through GetFormulaforDashBoard. GetDashboard,
 * GetSaveSearchTable and SaveDashboard share the instance field systemTableData, so SaveDashboard
 * merges into whatever table was loaded last on the same instance. Several static helpers read
 * InfoPipe from the ASP.NET session and so need a current HTTP request.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BelneVio;
using AlveNia;
using AlveNia.SystemTables;
using AlveNia.DasboardTables;
using BelneVio.Diagnostics;
using CyviTo.Licence;
using System.Text.RegularExpressions;
using TopContractsBLBase;
using System.Data;
using TopContractsStorage;
using ValriBex;
using System.Web.Caching;
using System.Web;
using ClosedXML.Excel;
using LandaTra;
namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {

        #region old methods


        public static List<EntityRecordValues> GetSelectorEntityFieldValues(long ContractID, long FieldGroupID)
        {
            // Passes both IDs straight to the data layer; this method adds no licence or session
            // check.
            return DataHandler.GetSelectorEntityFieldValues(ContractID, FieldGroupID);
        }
        public static List<EntityRecordValues> GetSelectorFieldValuesForFormula(long FieldId, InfoPipe infoPipe)
        {
            // The ContractTypeManagement licence is checked before any lookup, so an unlicensed
            // caller gets the exception and no data is read.
            if (!infoPipe.AppLicense.IsVaildModule(enmLicenceModule.ContractTypeManagement))
            {
                throw new ExceptionDataContractReadLicenseExpired();
            }  
            long selectorFid=0;
            // The ID passed in is a linked field; the values are read for the selector field it
            // links to, resolved here first.
            selectorFid = AlveNia.SystemTables.Field.GetSelectorFieldIDByLinkedID(FieldId);
            return DataHandler.GetSelectorFieldValues(selectorFid, infoPipe.CultureIdentifier);
        }

        public static List<UserUiPref> GetUserUiPrefs(long userId, int type, string Name )
        {
            // The UserUiPrefs object built from the user, type and name is what the caller
            // receives as the list.
            return new UserUiPrefs(userId, type, Name);
        }

        /// <summary>
        /// Returns one entry per input ID, in input order, so a repeated ID gives a repeated entry
        /// and an empty array gives an empty list.
        /// </summary>
        public static List<EntityTypeField> GetFieldNameByIDs(long[] FieldIDs)
        {
            List<EntityTypeField> entityTypeFieldsList = new List<EntityTypeField>();
            foreach(var fieldID in FieldIDs)
            {
                EntityTypeField entityTypeField = new EntityTypeField();
                var field = AlveNia.SystemTables.Field.GetFieldByID(fieldID);
                // The session InfoPipe supplies the culture, so this needs a current HTTP request
                // with InfoPipe stored in its session.
                InfoPipe infoPipe = (InfoPipe) HttpContext.Current.Session["InfoPipe"];
                entityTypeField.FieldID = fieldID;
                if (field != null){
                    // SingleOrDefault picks the text whose key equals the session culture; with no
                    // such key the default pair has no Value, and the name falls back to an empty
                    // string.
                    entityTypeField.FieldName = field.EntryTexts.SingleOrDefault(e => e.Key == infoPipe.CultureIdentifier).Value?.DescShort.ToString() ?? "";
                    }
                else{
                    // An unknown field ID still produces an entry, with its ID kept and an empty
                    // name.
                    entityTypeField.FieldName = "";
                }
                entityTypeFieldsList.Add(entityTypeField);
            }
            return entityTypeFieldsList;
        }
        public static List<ContractField> GetEntityRecordsByContractID(long ContractID)
        {
            // The culture comes from the session InfoPipe, so a current HTTP request is required.
            InfoPipe infoPipe = (InfoPipe)HttpContext.Current.Session["InfoPipe"];
            return DataHandler.GetEntityRecordsByContractID(ContractID, infoPipe.CultureIdentifier);
        }
        public static AlveNia.SystemTables.FieldGroup GetCatalogWithFields(long FieldID)
        {
            // The culture for the returned group comes from the session InfoPipe.
            InfoPipe infoPipe = (InfoPipe)HttpContext.Current.Session["InfoPipe"];
            return DataHandler.GetCatalogWithFields(FieldID, infoPipe.CultureIdentifier);
        }
        public static List<EntityRecordValues> GetSelectorFieldRecords(long FieldID, long FieldGroupID)
        {
            // A fresh ContractField instance is created only to run the record lookup.
            ContractField contractField = new AlveNia.ContractField();
            return contractField.GetSelectorFieldRecords(FieldID, FieldGroupID);
        }
        public static List<ContractType> GetAllEntities(bool IncludeInactiveEntries, string CultureIdentifier = null)
        {
            // Only contract types with no parent type are returned, as the Entries list of the
            // loaded set.
            return ContractTypes.GetWithoutParentContractTypeID(IncludeInactiveEntries, true, true, CultureIdentifier).Entries;
        }

        #endregion

        #region Dashboard
        /// <summary>
        /// Loads the user's dashboards, turns their formulas into display form, and keeps the
        /// loaded set in systemTableData so that a later SaveDashboard on this instance can merge
        /// into it.
        /// </summary>
        public List<SysTableEntryBaseOfBase> GetDashboard(long UserID, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            List<SysTableEntryBaseOfBase> resultTable = new List<SysTableEntryBaseOfBase>();
            List<DashboardDtos> dashboardDtos = new List<DashboardDtos>();
            try
            {
                DashboardCs dashBoards = DashboardCs.Get(UserID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                // Formulas must be in display form before the entries are handed out;
                // SaveDashboard later reverses this for all non-action-button elements.
                TransformCalcDashBoardFieldFormula(ref dashBoards, CultureID);
                // This assignment is the state SaveDashboard relies on; without a prior load it
                // finds systemTableData null and refuses to save.
                systemTableData = dashBoards;
                var resultTabletemp = ((DashboardCs) systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                resultTable =  ((DashboardCs) systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                return resultTable;
            }
            catch (Exception exception)
            {

                // Any failure, including one during formula conversion, is rethrown wrapped as an
                // admin read error with the original as inner exception.
                throw new ExceptionUnknownAdminRead("Initializing table " + "DashBoard", exception);
            }
        }
        /// <summary>
        /// Same as the overload above, with the load narrowed by a root entity type ID.
        /// </summary>
        public List<SysTableEntryBaseOfBase> GetDashboard(long UserID,long rootEntityTypeID, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            List<SysTableEntryBaseOfBase> resultTable = new List<SysTableEntryBaseOfBase>();
            List<DashboardDtos> dashboardDtos = new List<DashboardDtos>();
            try
            {
                // The root entity type ID is passed through to the load, and every later step
                // matches the other overload.
                DashboardCs dashBoards = DashboardCs.Get(UserID,rootEntityTypeID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                TransformCalcDashBoardFieldFormula(ref dashBoards, CultureID);
                systemTableData = dashBoards;
                var resultTabletemp = ((DashboardCs)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                resultTable = ((DashboardCs)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                return resultTable;
            }
            catch (Exception exception)
            {

                throw new ExceptionUnknownAdminRead("Initializing table " + "DashBoard", exception);
            }
        }
        /// <summary>
        /// Wraps GetDashboard and converts its entries to DTOs, so it also sets systemTableData as
        /// a side effect.
        /// </summary>
        public List<DashboardDtos> GetDashboardTable(long UserID, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            List<SysTableEntryBaseOfBase> resultTable = new List<SysTableEntryBaseOfBase>();
            List<DashboardDtos> convertedList = new List<DashboardDtos>(); ;
            try
            {
                resultTable = GetDashboard(UserID, CultureID, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
                // Every entry is cast to DashboardC; a failure here or in GetDashboard is
                // swallowed and gives an empty list.
                convertedList = DashboardDtos.CreateListFromDashboard(resultTable.Cast<DashboardC>().ToList());
            }
            catch (Exception exception)
            {

            }
            return convertedList;
        }
        /// <summary>
        /// Root-entity-type form of the method above, with the same swallowing of errors into an
        /// empty list.
        /// </summary>
        public List<DashboardDtos> GetDashboardTable(long UserID, long rootEntityTypeID, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            List<SysTableEntryBaseOfBase> resultTable = new List<SysTableEntryBaseOfBase>();
            List<DashboardDtos> convertedList = new List<DashboardDtos>(); ;
            try
            {
                resultTable = GetDashboard(UserID, rootEntityTypeID, CultureID, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
                // Errors from the load or the DTO conversion are caught below, and the caller gets
                // an empty list.
                convertedList = DashboardDtos.CreateListFromDashboard(resultTable.Cast<DashboardC>().ToList());
            }
            catch (Exception exception)
            {

            }
            return convertedList;
        }

        #endregion
        #region SaveSearch

        /// <summary>
        /// Both licence checks sit outside the try, so a missing licence throws to the caller while
        /// any later failure returns an empty list.
        /// </summary>
        public List<SaveSearchDtos> GetSaveSearchTable(User user,long rootEntityTypeID,  InfoPipe InfoPipe, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false, bool IncludeSharedSearches = false)
        {
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ContractTypeManagement))
            {
                throw new ExceptionDataContractReadLicenseExpired();
            }
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Dashboards))
            {
                throw new ExceptionDataContractReadLicenseExpired();
            }
            List<SysTableEntryBaseOfBase> resultTable = new List<SysTableEntryBaseOfBase>();
            List<SaveSearchDtos> saveSearchDtos = new List<SaveSearchDtos>();
            try
            {
                // This overwrites systemTableData with saved searches; SaveDashboard casts that
                // field to DashboardCs, so a dashboard must be loaded again before saving on this
                // instance.
                systemTableData = SaveSearchs.Get(user, rootEntityTypeID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, InfoPipe.CultureIdentifier, IncludeSharedSearches);
                resultTable = ((SaveSearchs)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
             
                // Each entry is cast to SaveSearch before conversion to DTOs.
                saveSearchDtos = SaveSearchDtos.CreateListFromSearchResult(resultTable.Cast<SaveSearch>().ToList());
            }
            catch (Exception exception)
            {

            }
            return saveSearchDtos;
        }


        #endregion
        #region FieldGroup

        /// <summary>
        /// Reads the Fields system table and converts its entries, which are cast to FieldGroup,
        /// into DTOs.
        /// </summary>
        public List<FieldGroupDto> GetFieldGroupTable(InfoPipe InfoPipe, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ContractTypeManagement))
            {
                throw new ExceptionDataContractReadLicenseExpired();
            }
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Dashboards))
            {
                throw new ExceptionDataContractReadLicenseExpired();
            }
            List<SysTableEntryBaseOfBase> sysTable = new List<SysTableEntryBaseOfBase>();
            List<FieldGroupDto> convertedList = new List<FieldGroupDto>(); ;
            // Parsing the name "Fields" yields the SysTables.Fields member; an enum without that
            // name would throw here, outside the try.
            SysTables sysTables = (SysTables)Enum.Parse(typeof(SysTables), "Fields");
            try
            {
                // Errors from the read or the conversion are swallowed below, so the caller gets
                // an empty list.
                sysTable = GetSystemTable(sysTables, InfoPipe.CultureIdentifier, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
                convertedList = FieldGroupDto.CreateListFromFieldGroups(sysTable.Cast<AlveNia.SystemTables.FieldGroup>().ToList());
            }
            catch (Exception exception)
            {

            }
            return convertedList;
        }
        #endregion
        #region SaveDashBoard
        /// <summary>
        /// Checks the caller and licence, merges the given entries into the dashboards loaded by
        /// GetDashboard, converts formulas back to stored form, saves, and returns the handler's
        /// result.
        /// </summary>
        public int SaveDashboard(InfoPipe InfoPipe, List<SysTableEntryBaseOfBase> EntriesToSave)
        {

            // InfoPipe is stored on the instance before validation, so it is replaced even when a
            // later check fails.
            this.InfoPipe = InfoPipe;

            if (InfoPipe == null)
            {
                // Each failed check hands a log context, message and exception type to
                // Utils.LogWarningAndThrowException.
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "InfoPipe is null", typeof(ExceptionSecurityAdminIdentifyChannel), "Saving table");
            }
            if (InfoPipe.User == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "InfoPipe UserID is null", typeof(ExceptionSecurityAdminIdentifyUser), "Saving table");
            }
            // Only system administrators may save dashboards.
            if (!InfoPipe.User.SysAdmin)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "No Sys Admin", typeof(ExceptionSecurityAdminSaveUserNotSysAdmin), "System table: " + SystemTableType);
            }

            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ContractTypeManagement))
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "Dashboard module not licensed", typeof(ExceptionDataContractReadLicenseExpired));
            }

            if (EntriesToSave == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "EntriesToSave are missing", typeof(ExceptionDataAdminSaveData));
            }
            // A null systemTableData means no table was loaded on this instance, so there is
            // nothing to merge into.
            if (systemTableData == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveDashboard", "System table type unknown", typeof(ExceptionDataAdminSaveData));
            }

            // An entry that is both new and deleted was added and removed before any save, so it
            // is dropped here and never reaches the store.
            if (EntriesToSave.Any(ent => ent.New && ent.Deleted))
            {
                EntriesToSave.RemoveAll(ent => ent.New && ent.Deleted);
            }

            Logger.WriteGeneralInformation("SysTableCommonManager - SaveDashboard", "User {0}(#{1}) has requested to save the dashboard. ", InfoPipe.User.FullName, InfoPipe.User.ID);
            addOrganizationIdentifierToRecords(EntriesToSave);
            var SaveDashboardResult = 0;
            var sqlDataHandler = new DataHandler(InfoPipe.AppPrefs.OrganizationIdentifier);
            int entryIndex = -1;
            // Every entry is cast to DashboardC, so an entry of another type throws here.
            foreach (DashboardC entry in EntriesToSave)
            {
                // An entry with a non-null ID matching a loaded one replaces it at that index; any
                // other entry is appended. For example, with loaded IDs 5 and 7, an entry with ID
                // 7 replaces index 1 and an entry with a null ID is added at the end.
                if ((entryIndex = ((DashboardCs)systemTableData).Entries.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                {
                    ((DashboardCs)systemTableData).Entries[entryIndex] = (DashboardC)entry;
                }
                else
                {
                    ((DashboardCs)systemTableData).Entries.Add((DashboardC)entry);
                }
            }
            #region Remove deleted
            // Dashboards marked deleted are skipped, so their elements keep their formulas as they
            // are.
            foreach (var item in ((DashboardCs)systemTableData).Entries.Where(ent => !ent.Deleted))
            {
                if (item.DashboardElement.Entries != null && item.DashboardElement.Entries.Count > 0)
                {
                    // Elements that are both new and deleted are removed before their formulas are
                    // converted.
                    if (item.DashboardElement.Entries.Any(ent => ent.New && ent.Deleted))
                    {
                        item.DashboardElement.Entries.RemoveAll(ent => ent.New && ent.Deleted);
                    }
                    foreach (var de in item.DashboardElement.Entries)
                    {
                        // Action buttons keep their formulas as they are. All
                        // other elements have their scale and dimension formulas converted back to
                        // stored form.
                        if (de.DisplaySeriesType != (int)DisplaySeriesType.ActionButton)
                        {
                            de.ScaleFormula = GetFormulaforDashBoard(de.ScaleFormula);

                            foreach (var dimensions in de.DashboardElementDisplayValues.Entries)
                            {
                                dimensions.Formula = GetFormulaforDashBoard(dimensions.Formula);
                            }
                        }
                    }
                }
            }
            #endregion
            // The whole merged set is saved, with the user ID narrowed to int.
            SaveDashboardResult = sqlDataHandler.Save((DashboardCs)systemTableData, (int)InfoPipe.User.ID);

            // A positive result means something was saved, so the dashboard button cache is
            // refreshed.
            if (SaveDashboardResult > 0)
            {
                DashboardButtonService dashboardButtonService = new DashboardButtonService();
                dashboardButtonService.RefreshCache();
            }
            return SaveDashboardResult;
        }
        /// <summary>
        /// Turns display-form tokens back into stored form, for example {F.12.Amount} into
        /// {~{Field.12}~}. Null gives null.
        /// </summary>
        public String GetFormulaforDashBoard(String formula)
        {
            if (formula == null)
            {
                return null;
            }
            List<int> posStart = new List<int>();

            // Positions of every opening brace are collected, then the closing braces in a second
            // pass.
            for (int i = 0; i < formula.Length; i++)
            {
                if (formula[i] == '{')
                {
                    posStart.Add(i);
                }
            }
            int[] openBraces = posStart.ToArray();
            posStart.Clear();
            for (int j = 0; j < formula.Length; j++)
            {
                if (formula[j] == '}')
                {
                    posStart.Add(j);
                }
            }
            int[] closingBraces = posStart.ToArray(); ;
            string formulaText = formula;
            // Tokens are rewritten only when both kinds of brace occur and their counts match;
            // otherwise the formula comes back unchanged.
            if (openBraces.Length > 0 && closingBraces.Length > 0 && openBraces.Length == closingBraces.Length)
            {
                string returnFormula = formula;
                for (int i = 0; i < openBraces.Length; i++)
                {
                    // The i-th opening brace is paired with the i-th closing brace; positions come
                    // from the original text, so rewriting returnFormula cannot shift them.
                    string tempFormula = formulaText.Substring(openBraces[i], closingBraces[i] - openBraces[i] + 1);
                    string[] formulaArray = tempFormula.Split('.');
                    if (formulaArray.Length > 0)
                    {

                        // The first dot-separated segment picks the kind, tested in the order F,
                        // V, E. For {F.12.Amount} the segments are {F, 12 and Amount}, so the
                        // result is {~{Field.12}~}; with four segments, as in {F.12.3.Amount}, it
                        // is {~{Field.12.3}~}.
                        if (formulaArray[0].Contains('F'))
                        {
                            // String.Replace rewrites every occurrence of this token in the
                            // formula, not only the one at this position.
                            returnFormula = returnFormula.Replace(tempFormula, "{~{Field." + formulaArray[1] + (formulaArray.Length == 4 ? "." + formulaArray[2] : "") + "}~}");
                        }
                        else if (formulaArray[0].Contains('V'))
                        {
                            // For {V.12.40.Name.Item} the two IDs are kept, giving
                            // {~{FieldValue.12.40}~}.
                            returnFormula = returnFormula.Replace(tempFormula, "{~{FieldValue." + formulaArray[1].ToString() + "." + formulaArray[2].ToString() + "}~}");
                        }
                        else if (formulaArray[0].Contains('E'))
                        {
                            // For {E.5.8.12.Group.Record.Field} the three IDs are kept, giving
                            // {~{Entity.5.8.12}~}.
                            returnFormula = returnFormula.Replace(tempFormula, "{~{Entity." + formulaArray[1].ToString() + "." + formulaArray[2].ToString() + "." + formulaArray[3].ToString() + "}~}");
                        }
                        else
                        {
                            String oldString = tempFormula;
                            // Any other token keeps its text and has its braces widened to the
                            // stored markers.
                            tempFormula = tempFormula.Replace("{", "{~{").Replace("}", "}~}");

                            // The replacement is skipped when the widened form is already present
                            // in the formula.
                            if (!returnFormula.Contains(tempFormula))
                                returnFormula = returnFormula.Replace(oldString, tempFormula);
                        }
                    }


                }


                formula = returnFormula;

            }

            return formula;
        }
        /// <summary>
        /// Rewrites every scale and dimension formula of the loaded dashboards into display form in
        /// place; dashboards with no element list are skipped.
        /// </summary>
        public void TransformCalcDashBoardFieldFormula(ref DashboardCs dashboard, string CultureIdentifier)
        {
            string tempformula;
            foreach (var de in dashboard.Entries)
            {
                if (de.DashboardElement != null)
                {
                    // Unlike SaveDashboard, this pass does not skip action buttons, so their
                    // formulas are converted for display too.
                    foreach (var dElem in de.DashboardElement.Entries)
                    {
                        tempformula = dElem.ScaleFormula;
                        dElem.ScaleFormula = GetFormulaForDisplay(tempformula, CultureIdentifier);

                        foreach (var deDimension in dElem.DashboardElementDisplayValues.Entries)
                        {

                                tempformula = deDimension.Formula;
                                deDimension.Formula = GetFormulaForDisplay(tempformula, CultureIdentifier);
                        }
                    }
                }
            }
        }
        public string GetFormulaForDisplay(string parsedFormulaText, string CultureIdentifier)
        {
            // Each match runs from an opening brace to the first following }~}, so a stored token
            // such as {~{Field.12}~} is matched whole.
            Regex formulaExpression = new Regex(Regex.Escape("{")+"(.*?)"+ Regex.Escape("}~}"));
            string returnFormulaText = "";
            // Null or empty input gives an empty string.
            if (!string.IsNullOrEmpty(parsedFormulaText))
            {
                returnFormulaText = parsedFormulaText;
                MatchCollection formulaMatches = formulaExpression.Matches(parsedFormulaText);

                foreach (Match _m in formulaMatches)
                {
                    string currentFormulaField = _m.ToString();
                    string tobeReplaced = string.Empty;
                    string strPropertyName = string.Empty;
                    // Everything but digits and dots is stripped; {~{Field.12}~} leaves .12, which
                    // the split and filter below reduce to the single ID 12.
                    String numericStringcurrentFormulaField = Regex.Replace(currentFormulaField, @"[^0-9.]", "");
                    if (numericStringcurrentFormulaField == "")
                    {
                        // A token with no digits or dots only loses its markers, so {~{Total}~}
                        // becomes {Total}.
                        tobeReplaced = currentFormulaField.Replace("{~{", "{");
                        tobeReplaced = tobeReplaced.Replace("}~}", "}");
                    }
                    else
                    {
                        String[] formulaNumericArray = numericStringcurrentFormulaField.Split('.');
                         var filterFormulaNumericArray = formulaNumericArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        long fieldid = 0;
                        // FieldValue tokens also contain F, so they are excluded here and handled
                        // by the V branch.
                        if (currentFormulaField.Contains('F') && !currentFormulaField.Contains("{~{FieldValue."))
                        {
                            // A value that fails to parse leaves the ID at 0.
                            long.TryParse(filterFormulaNumericArray[0], out fieldid);
                            strPropertyName = new ContractField().getNameOfField(fieldid, CultureIdentifier);
                            // {~{Field.12}~} becomes {F.12.Amount} when field 12 is named Amount
                            // in this culture.
                            tobeReplaced = currentFormulaField.Replace("{~{Field.", "{F.").Replace("}~}", "." + strPropertyName + "}");
                        }
                        else if (currentFormulaField.Contains('V'))
                        {
                            long fieldlistitemid = 0;
                            string fieldListItemname = string.Empty;
                            long.TryParse(filterFormulaNumericArray[0], out fieldid);
                            strPropertyName = new ContractField().getNameOfField(fieldid, CultureIdentifier);
                            long.TryParse(filterFormulaNumericArray[1], out fieldlistitemid);
                            fieldListItemname = new ContractField().getNameOfFieldList(fieldlistitemid, CultureIdentifier);
                            // {~{FieldValue.12.40}~} becomes {V.12.<field name>.<list item name>},
                            // using the field and list item names for this culture.
                            tobeReplaced = currentFormulaField.Replace("{~{FieldValue.", "{V.").Replace("}~}", "." + strPropertyName + "." + fieldListItemname + "}");
                        }
                        else if (currentFormulaField.Contains('E'))
                        {
                            long contractid = 0;
                            string contractname = string.Empty;
                            long contractfieldid = 0;
                            string contractfieldname = string.Empty;
                            // The three numbers of an Entity token are read as group ID, record ID
                            // and field ID, in that order.
                            long.TryParse(filterFormulaNumericArray[0], out contractid);
                            CyleFen.FieldGroup fg= new ContractField().GetFieldGroupById(contractid);
                            // The group name is looked up by its culture ID after trimming; a
                            // group with no text for this culture gives no name.
                            contractname = fg.FieldGroupsLNGs.FirstOrDefault(t => t.CultureId.Trim()== CultureIdentifier)?.DescShort;
                            long.TryParse(filterFormulaNumericArray[1], out contractfieldid);
                            long.TryParse(filterFormulaNumericArray[2], out fieldid);
                            // The record name is looked up from the field ID together with the
                            // record ID.
                            contractfieldname = new ContractField().getNameOfEntityFieldRecord(fieldid, contractfieldid);
                            strPropertyName = new ContractField().getNameOfField(fieldid, CultureIdentifier);
                            // {~{Entity.5.8.12}~} becomes {E.5.8.12.<group>.<record>.<field>},
                            // which GetFormulaforDashBoard turns back into the same stored token.
                            tobeReplaced = currentFormulaField.Replace("{~{Entity.", "{E.").Replace("}~}", "." + contractname +"."+ contractfieldname + "." + strPropertyName + "}");
                        }
                    }
                    // Replace rewrites every copy of this match in the text, so a repeated token
                    // is resolved once.
                    returnFormulaText = returnFormulaText.Replace(currentFormulaField, tobeReplaced);
                }
            }
            return returnFormulaText;
        }
        #endregion

        #region Validation
        /// <summary>
        /// This function validates the entire database
        /// </summary>
        public string ValidateDatabase(InfoPipe InfoPipe)
        {
            // System tables are included in the check only when the SystemTablesManagement licence
            // is valid; otherwise the rest is still validated.
            bool ProcessSystemTables = true;
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.SystemTablesManagement))
            {
                ProcessSystemTables = false;
            }
            return DataHandler.ValidateDatabase(InfoPipe.CultureIdentifier, ProcessSystemTables);
        }
        #endregion

        /// <summary>
        /// Saves every record in every DTO, first creating a record for any row that has not been
        /// stored yet.
        /// </summary>
        public void EntityRecordSave(List<EntityRecordDtos> entityRecordsTableDto, InfoPipe infoPipe)
        {
            foreach (var RecordsTableDto in entityRecordsTableDto)
            {
               
                // Each record is cast to AlveNia.Contract, so a record of another type throws
                // here.
                foreach (AlveNia.Contract datarow in RecordsTableDto.Records)
                {
                    
                    // A negative ID marks a row that does not exist yet; it is created with the
                    // row's contract type and status, and the returned ID is written back.
                    if (datarow.ID < 0)
                    {
                        datarow.ID = ContractManager.CreateEntityRecord(infoPipe, "", (int)datarow.Properties.ContractTypeID, (long)datarow.Properties.StatusID);
                        // The row is marked as not new once it has a real ID, before the catalog
                        // save below.
                        datarow.New = false;
                    }
                    // Every row is saved here, whether it was just created or already existed.
                    ContractManager.SaveCatalogRecord(datarow, infoPipe);
                }

            }
        }
    }
}
