using CalcEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Web;
using BelneVio;
using BelneVio.Diagnostics;
using AlveNia.DasboardTables;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Models.StatusModels;
using AlveNia.Repository;
using AlveNia.RepositoryUtility;
using AlveNia.SystemTables;
using CyleFen;
using ValriBex;

namespace AlveNia
{
    /// <summary>
    /// This class is responsible to parse the formula and results extracted contracts in formatted manner in order to display the dashboard widget on view.
    /// </summary>
    public class DashboardDisplay
    {

        #region properties

        /// <summary>
        /// string type variable keeps the saved search query in json format.
        /// </summary>
        private string SearchQuery { get; set; }

        /// <summary>
        /// List of type long to have IDs of contracts.
        /// </summary>
        private List<long> contractIDs { get; set; }

        /// <summary>
        /// variable to store Contracts which can fullfil the requirement of Dashboard Formula.
        /// </summary>
        private List<Contract> contracts { get; set; }

        /// <summary>
        /// DashBoard type object
        /// </summary>
        private DashboardCs dashboard { get; set; }

        /// <summary>
        /// variable to store Contracts which can fullfil the requirement of Dashboard Formula and returned by entity model.
        /// </summary>
        private List<CyleFen.Contract> entityContracts { get; set; }

        /// <summary>
        /// List of type ScaleElement holds the information retrieved by scale formula.
        /// </summary>
        public List<ScaleElement> Scale { get; private set; }

        /// <summary>
        /// List of the List of type long to have all contract IDs as per their relation with the values of formula.
        /// </summary>
        public List<List<long>> ContractsIds { get; private set; }

        /// <summary>
        /// List of type single series which can hold the values and informations extracted by series formulas.
        /// </summary>
        public List<SingleSeries> Series { get; private set; }

        #endregion

        #region constructor

        public DashboardDisplay()
        {
        }

        /// <summary>
        /// Constructor to pre set variables and object based upon the values parsed by Dash board elements.
        /// </summary>
        /// <param name="UserId"> UserId is used to get the dashboard details based upon the UserId.</param>
        /// <param name="rootEntityTypeID"> This Id is used as per the root contract type while getting the dashboard details.</param>
        /// <param name="DashboardElementID">DashboardElementID returns the dashboard details while it is passed to the data handler. These details are then parsed to return widget.</param>
        /// <param name="contextOrConnectionString">Optional. This parameter containts the string connection parameter.</param>
        public DashboardDisplay(long UserId, long rootEntityTypeID, long DashboardElementID,Object contextOrConnectionString=null)
        {
            FormulaPriorities priorityLevel = default(FormulaPriorities);

            var formulas = new List<string>();

            // Only Entries[0] is searched below, so the element must belong to the first dashboard
            // returned for this user and root type.
            dashboard = DasboardTables.DashboardCs.Get(UserId, rootEntityTypeID, true,true,true, null, contextOrConnectionString);
            if (dashboard==null)
            {
                Exception ex = new Exception("Dashboard not found");
                Logger.WriteExceptionError("DashboardDisplay - DashboardDisplay()", ex, "Dashboard not found for User #{0} and ElementId#{1}", UserId, DashboardElementID);
                return;
            }

            // Entity model is prepared to get the database context for the further operations.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
                
            // filtered object is found out based upon the DashboardElementId.
            var filteredDashboardEntity = dashboard.Entries[0].DashboardElement.Entries.FirstOrDefault(de => de.ID == DashboardElementID);

            // if filteredObject is not null then scale and series formulas are moved into the list of type string.
            if (filteredDashboardEntity != null)
            {
                formulas = new List<string>();
                if (filteredDashboardEntity.ScaleFormula != null)
                {
                    formulas.Add(Convert.ToString(filteredDashboardEntity.ScaleFormula));
                }
                if (filteredDashboardEntity.DashboardElementDisplayValues != null)
                {
                    foreach (var series in filteredDashboardEntity.DashboardElementDisplayValues.Entries)
                    {
                        formulas.Add(Convert.ToString(series.Formula));
                    }
                }
                Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "Total # of {0} scale and series formulas are added into the list for checking their priority", formulas.Count);
            }

            // elements from the list of formulas are checked for priority and list of contracts are retrieved through the priority formulas.
            if (formulas.Count > 0)
            {
                // The priority decides the contract form: Low loads business Contracts with
                // general data, Medium loads entity Contracts cached in the session, and High
                // loads Contracts with properties cached in the session. A missing element
                // returns before the SearchId read below.
                priorityLevel = filteredDashboardEntity.ParseScaleandSeriesFormula(formulas, context);
                Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "Formula priority for Dashboard Element #{0} is {1}", DashboardElementID, priorityLevel.ToString());
                
            }
            if (filteredDashboardEntity == null)
            {
                Logger.WriteGeneralWarning("DashboardDisplay - DashboardDisplay()", "Dashboard Element #{0} not found for user #{1}.", DashboardElementID, UserId);
                return;
            }
            long? SearchId;
            SearchId = filteredDashboardEntity.SearchId;
            
            // saved search of the dashboard element is retrieved.
            CyleFen.SaveSearch objSaveSearch = (CyleFen.SaveSearch)context.SaveSearches.Where(u => u.SearchId == SearchId).SingleOrDefault();
            if (objSaveSearch == null)
            {
                Logger.WriteGeneralWarning("DashboardDisplay - DashboardDisplay()", "Dashboard Element #{0} can not be configured for user #{1} as there is no saved search.", DashboardElementID, UserId);
                return;
            }

            // if contract ids are not stored in RelSearchResultsContract table then user advance search for those ids from contract versions table.  
            bool IsPresentContractIds = false;
            // Stored search results take precedence. Only when none exist is the saved query JSON
            // re-run as an advanced search.
            if (objSaveSearch.SearchResultsContracts != null && objSaveSearch.SearchResultsContracts.Count > 0)
            {
                IsPresentContractIds = true;
            }

            if (IsPresentContractIds)
            {
                contractIDs = new List<long>();
                foreach (var item in objSaveSearch.SearchResultsContracts)
                {
                    contractIDs.Add(item.ContractId);
                }
            }
            else
            {
                SearchQuery = objSaveSearch.SearchQuery;

                Contracts objContracts = new Contracts();

                // Dashboard serach fields are eprepared with the help of json.
                AdvanceSearchPhrase searchResult = BelneVio.Utilities.ReflectSearchPhraseJsonToObject(SearchQuery);
                
                // Method is called to ovoid any issue with staticIDs. from severaal diffrent places.
                BelneVio.Utilities.MoveStaticIDToMultipleIDs(ref searchResult);

                // Search result are extracted from advance serach.
                var result = objContracts.AdvancedFindContractsAnd(searchResult, false, new AdvancedSearchPagingModel(), "", UserId, null);

                // List of contract IDs are extracted 
                contractIDs = result.Key;

                Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "Saved search json is properly deserialized for dashboard Element #{0}", DashboardElementID);
            }


            // Total count of the contracts received from the prority formula are extracted.
            // This information is later on used to provide the text information on the for series value.
            var message = "Total of " + contractIDs.Count + " contract found in the saved search with " + priorityLevel.ToString() + " Priority Level.";
            int newValueFound = 0, recentlyUpdated = 0;

            // Contract which are filtered in context of user context and entity context
            entityContracts = new List<CyleFen.Contract>();
            contracts = new List<Contract>();
            var highContracts = new List<Contract>();
            var mediumContracts = new List<CyleFen.Contract>();
            // For Medium and High, the session list keeps contracts across requests. New IDs are
            // added, and entries whose database update date is newer are replaced. Contracts no
            // longer in the search stay cached but are filtered out below.
            foreach (var item in contractIDs)
            {
                if (priorityLevel == FormulaPriorities.Low)
                {
                    var contractPaging = new ContractSectionPaging();
                    contracts.Add(new Contract(item, contractPaging, UserId, ContractSections.General | ContractSections.BasicInformation, null, context));
                }
                else if (priorityLevel == FormulaPriorities.Medium)
                {
                    // For medium priority the entity data are extracted from the sessions.
                    bool IsSessionExist = true;
                    if (HttpContext.Current == null)
                    {
                        IsSessionExist = false;
                    }
                    else if (HttpContext.Current.Session["medium_contracts"] == null)
                    {
                        IsSessionExist = false;
                    }

                    // This is the first time we are saving contract info in user session
                    if (!IsSessionExist)
                    {
                        // With no session, such as outside a web request, one query per contract
                        // builds a fresh local list.
                        var mDataItem = context.Contracts.Where(u => u.ContractID == item).FirstOrDefault();
                        if (mDataItem != null)
                        {
                            mediumContracts.Add(mDataItem);
                            if (HttpContext.Current != null)
                            {
                                HttpContext.Current.Session["medium_contracts"] = mediumContracts;
                            }
                        }
                    }

                    // This is the second time we are saving contract info in user session. Session is being refreshed

                    else
                    {
                        mediumContracts = (List<CyleFen.Contract>)HttpContext.Current.Session["medium_contracts"];
                        // An empty cached list is not refilled, so an empty session list stays
                        // empty until the session entry is cleared.
                        if (mediumContracts.Count > 0)
                        {
                            var checkExistingMediumContract = mediumContracts.Where(t => t.ContractID == item).FirstOrDefault();
                            if (checkExistingMediumContract == null)
                            {
                                var mDataItem = context.Contracts.Where(u => u.ContractID == item).FirstOrDefault();
                                if (mDataItem != null)
                                {
                                    newValueFound++;
                                    mediumContracts.Add(mDataItem);
                                    HttpContext.Current.Session["medium_contracts"] = mediumContracts;
                                }
                            }


                            else
                            {
                                bool timeStampDiff =false;
                                DateTime saveDatePropert=checkExistingMediumContract.ContractUpdateDetail.UpdateDate;

                                // FirstOrDefault().UpdateDate throws if the contract has no update
                                // detail row.
                                var trueDate = context.ContractUpdateDetails.Where(t => t.ContractID == item).FirstOrDefault().UpdateDate;
                                var diffTime = trueDate - saveDatePropert;
                                if (diffTime.TotalSeconds > 0)
                                {
                                    timeStampDiff = true;
                                }

                                //contract updated

                                if (timeStampDiff)
                                {

                                    var mDataItem = context.Contracts.Where(u => u.ContractID == item).FirstOrDefault();
                                    if (mDataItem != null)
                                    {
                                        recentlyUpdated++;
                                        mediumContracts.Remove(checkExistingMediumContract);
                                        mediumContracts.Add(mDataItem);
                                        HttpContext.Current.Session["medium_contracts"] = mediumContracts;
                                    }
                                }
                            }
                        }
                    }

                }
                else if (priorityLevel == FormulaPriorities.High)
                {
                    // For High priority the entity data are extracted from the sessions.
                    bool IsSessionExist = true;
                    if (HttpContext.Current == null)
                    {
                        IsSessionExist = false;
                    }
                    else if (HttpContext.Current.Session["high_contracts"] == null)
                    {
                        IsSessionExist = false;
                    }


                    // This is the first time we are saving contract info in user session
                    if (!IsSessionExist)
                    {
                        var contractAlLPaging = new ContractSectionPaging().SetDontPage();
                        // The paging is disabled so all properties and their details load, which
                        // the property and field lookups need.
                        highContracts.Add(new Contract(item, contractAlLPaging, UserId, ContractSections.Properties | ContractSections.PropertiesDetails, null, context));
                        if (HttpContext.Current != null)
                        {
                            HttpContext.Current.Session["high_contracts"] = highContracts;
                        }
                    }
                    // This is the second time we are saving contract info in user session. Session is being refreshed
                    else
                    {
                        highContracts = (List<Contract>)HttpContext.Current.Session["high_contracts"];
                        if (highContracts.Count > 0)
                        {
                            var checkExistingHighContract = highContracts.Where(t => t.ID == item).FirstOrDefault();
                            if (checkExistingHighContract == null)
                            {
                                newValueFound++;
                                var contractAlLPaging = new ContractSectionPaging().SetDontPage();
                                highContracts.Add(new Contract(item, contractAlLPaging, UserId, ContractSections.Properties | ContractSections.PropertiesDetails, null, context));
                                HttpContext.Current.Session["high_contracts"] = highContracts;
                            }
                            else
                            {
                                bool timeStampDiff = false;
                                DateTime saveDatePropert = checkExistingHighContract.Properties.UpdateDate;

                                var trueDate = context.ContractUpdateDetails.Where(t => t.ContractID == item).FirstOrDefault().UpdateDate;
                                var diffTime = trueDate - saveDatePropert;
                                if (diffTime.TotalSeconds > 0)
                                {
                                    timeStampDiff = true;
                                }

                                if (timeStampDiff)
                                {
                                    recentlyUpdated++;
                                    highContracts.Remove(checkExistingHighContract);

                                    var contractAlLPaging = new ContractSectionPaging().SetDontPage();
                                    highContracts.Add(new Contract(item, contractAlLPaging, UserId, ContractSections.Properties | ContractSections.PropertiesDetails, null, context));

                                    HttpContext.Current.Session["high_contracts"] = highContracts;
                                }
                            }
                        }
                    }
                }
            }

            if (newValueFound > 0 || recentlyUpdated > 0)
            {
                // The "5" is fixed text and is not a computed count.
                message = message + " Out of 5 contracts " + newValueFound + " are new in saved session and " + recentlyUpdated + " are recently updated by User.";
            }

            Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "{0}", message);

            // Contracts are then filtered with the contract ids extracted from the saved search.
            if (priorityLevel == FormulaPriorities.Medium)
            {
                // Filtering by the current IDs drops cached contracts that the saved search no
                // longer returns.
                entityContracts = mediumContracts.Where(t => contractIDs.Contains(t.ContractID)).ToList();
            }
            else if (priorityLevel == FormulaPriorities.High)
            {
                contracts = highContracts.Where(t => contractIDs.Contains(t.ID)).ToList();
            }

            // values are pared from the scale formula. Messages are set into the Scale object.
            var parseFormulaStatus = formulaParseError.OK;
            string newScaleFormula = null;
            if (filteredDashboardEntity.ScaleFormula != null)
            {
                newScaleFormula = filteredDashboardEntity.ScaleFormula.ToString();
            }
            // The scale must be built first. The series evaluation indexes ContractsIds by scale
            // position.
            parseFormulaStatus = scaleFromFormula(newScaleFormula, priorityLevel, context);

            Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "Scale formula is parsed");

            // if scaleFromFormula does not have any errors then the series object is populated with the values extracted form the series formulas.
            if (Scale != null && filteredDashboardEntity.DashboardElementDisplayValues != null)
            {
                if (parseFormulaStatus == formulaParseError.OK)
                {
                    Series = new List<SingleSeries>();
                    for (int i = 0; i < filteredDashboardEntity.DashboardElementDisplayValues.Entries.Count; i++)
                    {
                        var seriesItem = filteredDashboardEntity.DashboardElementDisplayValues.Entries[i];
                        var singleSeries = new SingleSeries { Description = seriesItem.Description, Name = seriesItem.Name, Elements = new List<SeriesElement>() };
                        Series.Add(singleSeries);
                        // Each series formula is evaluated once per scale element, so every series
                        // has exactly Scale.Count points. The status is overwritten on each pass,
                        // so only the last result is kept.
                        for (int idx = 0; idx < Scale.Count; idx++)
                        {
                            if (singleSeries.Elements == null)
                                singleSeries.Elements = new List<SeriesElement>();
                            parseFormulaStatus = seriesFromFormula(seriesItem.Formula, idx, i, priorityLevel, context);
                        }
                    }
                    Logger.WriteGeneralVerbose("DashboardDisplay - DashboardDisplay()", "Series formulas are parsed");
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// It gets the value of the contract based upon the ContractId and Field ID passed to its.
        /// </summary>
        /// <param name="dynContract">This parameter contains a contract data to extract value of a contract field.</param>
        /// <param name="fieldID">This parameter indicates a field Id to extarct the value of a contract field.</param>
        /// <param name="catalogFieldID">This field keeps the ID that to use for filtering multiple group fields.</param>
        /// <param name="groupValuesCounter">This parameter is reference parameter used to manage the value in string.</param>
        /// <param name="valueOfField">Parameter gets value based upon the fiollowing criteria of contract and fied ids.</param>
        /// <param name="contextOrConnectionString">Optional. This parameter containts the string connection parameter.</param>
        private void ValueForField(object dynContract, long fieldID, long catalogFieldID, ref int groupValuesCounter, ref string valueOfField, object contextOrConnectionString=null)
        {
            // resources are retrieved from the global resources file for NoValue message.
            System.Resources.ResourceSet global = RscMain.ResourceManager.GetResourceSet(new System.Globalization.CultureInfo(CultureRepositoryUtility.CurrentCultureID), true, true);
            // NoValue is the localized text used when a formula or list field has no stored value.
            string NoValue = global.GetString("NoValue").ToString();

            
            string contractIDString = "Undefined";

            // Comparing type names selects the business Contract type. Any other object is cast to
            // the entity Contract in the else branch, which throws InvalidCastException if it is
            // neither.
            if (dynContract.GetType().ToString() == typeof(Contract).ToString())
            {
                // checks for the dynContract to get the contract ID and store it into the string variable to display the information in the log.
                contractIDString = ((Contract)dynContract).ID.ToString();

                // collect all contract field groups having the FieldID passed to this method.
                IEnumerable<ContractField> contractFields = null;

                // SingleOrDefault throws if more than one field group holds a field matching these
                // IDs.
                var contractFieldGroup = ((Contract)dynContract).ContractFieldGroups.SingleOrDefault(cfg => cfg.ContractFields.Any(flds => flds.EntryId == fieldID && (catalogFieldID > 0 ? flds.CatalogFieldID == catalogFieldID : true)));
                if (contractFieldGroup != null)
                {
                    // collect all the contract fields having the FieldID and catalogFieldID if they are more than zero.
                    contractFields = contractFieldGroup.ContractFields.Where(flds => flds.EntryId == fieldID && (catalogFieldID > 0 ? flds.CatalogFieldID == catalogFieldID : true));
                    // groupValuesCounter is reset for each contract, so after a loop over
                    // contracts it reflects only the last contract's matches. A count above 1
                    // marks a repeated-group field.
                    groupValuesCounter = 0;
                    foreach (var field in contractFields)
                    {
                        // formates the value in the sting format.
                        valueOfField = BelneVio.Utilities.getCSValue(valueOfField, field.FieldValue, field.FieldType);
                        groupValuesCounter++;
                    }
                }

                else
                {
                    // Entity model is prepared to get the database context for the further operations.
                    TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                    // field type is preset to get the type of a field.
                    byte fieldType = context.Fields.Where(t => t.FieldID == fieldID).FirstOrDefault().FieldType;
                    // If the contract has no such field, the value is formatted from an empty
                    // string using the field's type. This keeps the result type-consistent with
                    // contracts that do have the field.
                    valueOfField = BelneVio.Utilities.getCSValue(valueOfField, string.Empty, (FieldTypes)fieldType);
                }
            }

            else
            {
                // variable to store the entity contract
                CyleFen.Contract objEntityContract;
                // checks for the dynContract to get the contract ID and store it into the string variable to display the information in the log.
                objEntityContract = (CyleFen.Contract)dynContract;
                long contractIDEntity = objEntityContract.ContractID;
                contractIDString = contractIDEntity.ToString();
                var contractFieldsEntity = objEntityContract.ContractFields.Where(flds => flds.FieldID == fieldID && (catalogFieldID > 0 ? flds.CatalogFieldID == catalogFieldID : true));
                groupValuesCounter = 0;
                if (contractFieldsEntity.Count() > 0)
                {
                    // collect all the contract fields having the FieldID and catalogFieldID if they are more than zero to get the values.
                    foreach (var field in contractFieldsEntity)
                    {
                        if (field.Field.FieldType == (byte)FieldTypes.CalculatedRealNumber)
                        {
                            if (!String.IsNullOrEmpty(field.FieldValue))
                            {
                                // For a formula field, the stored value is parsed as an ID, and
                                // the first record returned for it is used. This replaces rather
                                // than accumulates the running value, so only the last match
                                // survives.
                                valueOfField = DataHandler.GetEntityRecordsByContractID(long.Parse(field.FieldValue), CultureRepositoryUtility.CurrentCultureID)[0].FieldValue;
                            }
                                
                            else
                            {
                                valueOfField = NoValue;
                            }
                        }

                        else if (field.Field.FieldType == (byte)FieldTypes.ListSingle)
                        {
                            if (!String.IsNullOrEmpty(field.FieldValue))
                            {
                                long fieldValue = long.Parse(field.FieldValue);
                                // For a list field, the stored value is a list item ID resolved to
                                // its text in the current culture, again replacing the running
                                // value.
                                valueOfField=SystemTables.Field.GetValueOfListTypeFieldByID(field.FieldID, fieldValue, CultureRepositoryUtility.CurrentCultureID);
                            }

                            else
                            {
                                valueOfField = NoValue;
                            }
                        }
                        else {
                            // formates the value in the sting format.
                            valueOfField = BelneVio.Utilities.getCSValue(valueOfField, field.FieldValue, (FieldTypes)field.Field.FieldType);
                        }
                           
                        groupValuesCounter++;
                    }
                }
                else
                {
                    TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                    // field type is preset to get the type of a field.
                    byte fieldType = context.Fields.Where(t => t.FieldID == fieldID).FirstOrDefault().FieldType;
                    valueOfField = BelneVio.Utilities.getCSValue(valueOfField, string.Empty, (FieldTypes)fieldType);
                }
            }
            Logger.WriteGeneralVerbose("DashboardDisplay - ValueForField", "Contract field value is extracted for Contract #{0} Field #{1} and Value is {2}", contractIDString, fieldID, valueOfField);
        }

        /// <summary>
        /// It gets the value of the contract based upon the ContractId and Field ID passed to its.
        /// </summary>
        /// <param name="dynContract">This parameter contains a contract data to extract value of a contract field.</param>
        /// <param name="propertyOrFieldFull">This parameter indicates a property keyword to extarct the value of a contract propery.</param>
        /// <param name="ValueForScaleElement">it collects the id alias the value that is used to represent the contract.</param>
        /// <param name="TextForScaleElement">it collect the text that is used to display the value of the contracts on view before expanding from ellipses</param>
        /// <param name="valueOfField">Parameter gets value based upon the fiollowing criteria of contract and field ids.</param>
        private void ValueForProperties(object dynContract, string propertyOrFieldFull, ref string ValueForScaleElement, ref string TextForScaleElement, ref string valueOfField)
        {
            // variables to keep ID or the display information.
            string ValueForPropertyID = string.Empty, ValueForPropertyTypeID = string.Empty, ValueForPropertyTypeDesc = string.Empty, ValueForPropertyStatusID = string.Empty, ValueForPropertyStatusDesc = string.Empty, ValueForProperyName = string.Empty;

            // values are prepared based upon the type of contract an entity contract.
            if(dynContract.GetType().ToString() == typeof(Contract).ToString())
            {
                ValueForPropertyID = ((Contract)dynContract).ID.ToString();

                ValueForPropertyTypeID = ((Contract)dynContract).Properties.ContractTypeID.ToString();
                ItemTypeRepository itemTypeRepository = new ItemTypeRepository();

                // retrieves the type title to be used in displayed.
                var itemTypeModels = itemTypeRepository.GetItemTypeAndCategoryModels();
                // This throws if no item type model has the contract's type ID, or if a status ID
                // below has no model.
                ValueForPropertyTypeDesc = itemTypeModels.Where(x => x.ContractTypeID == ((Contract)dynContract).Properties.ContractTypeID).FirstOrDefault().DescShort;

                // retrieves the status title to be used in displayed.
                if (((Contract)dynContract).Properties.StatusID != null)
                {
                    ValueForPropertyStatusID = ((Contract)dynContract).Properties.StatusID.ToString();
                    StatusRepository statusRepository = new StatusRepository();
                    List<StatusViewModel> statusViewModel = statusRepository.GetStatusModels();
                    ValueForPropertyStatusDesc = statusViewModel.FirstOrDefault(x => x.ID.ToString() == ValueForPropertyStatusID).ShortDescription;
                }
                ValueForProperyName = ((Contract)dynContract).Properties.Name;
            }
            else
            {
                CyleFen.Contract objEntityContract;

                // values are prepared based upon the type of contract an entity contract.
                objEntityContract = (CyleFen.Contract)dynContract;
                long IDContractEntity = objEntityContract.ContractID;
                ValueForPropertyID = IDContractEntity.ToString();

                long contractTypeIDEntity = objEntityContract.ContractType.ContractTypeID;
                ValueForPropertyTypeID = contractTypeIDEntity.ToString();

                // retrives the type title which will be used in displayed.
                string contractTypeDescEntity = objEntityContract.ContractType.ContractTypesLNGs.FirstOrDefault(t => t.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).DescShort;
                ValueForPropertyTypeDesc = contractTypeDescEntity;

                // retrieves the status title to be used in displayed.
                string statusIdEntity = objEntityContract.Status.StatusID.ToString();
                ValueForPropertyStatusID = statusIdEntity;
                string contractStatusEntity = objEntityContract.Status.StatusesLNGs.FirstOrDefault(t => t.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).DescShort;
                ValueForPropertyStatusDesc = contractStatusEntity;

                // retrieves the contract title to be used in displayed.
                ValueForProperyName = objEntityContract.Name;
            }

            // different conditions are checked for the keywords extracted from properties.
            if (propertyOrFieldFull == Constants.ProperyNames[0])
            {
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, ValueForPropertyID, FieldTypes.Text);
                ValueForScaleElement = ValueForPropertyID;
                TextForScaleElement = ValueForPropertyID;
                Logger.WriteGeneralVerbose("DashboardDisplay - ValueForProperties()", "Contract properties value is extracted for {0} and Contract #{1} and Value is {2}", Constants.ProperyNames[0].ToString(), ValueForPropertyID, valueOfField);
            }

            if (propertyOrFieldFull == Constants.ProperyNames[1])
            {
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, ValueForPropertyTypeID, FieldTypes.Text);
                ValueForScaleElement = ValueForPropertyTypeID;
                TextForScaleElement = ValueForPropertyTypeDesc;
                Logger.WriteGeneralVerbose("DashboardDisplay - ValueForProperties()", "Contract properties value is extracted for {0} and Contract #{1} and Value is {2}", Constants.ProperyNames[1].ToString(), ValueForPropertyID, valueOfField);
            }

            if (propertyOrFieldFull == Constants.ProperyNames[2])
            {
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, ValueForPropertyStatusID, FieldTypes.Text);
                ValueForScaleElement = ValueForPropertyStatusID;
                TextForScaleElement = ValueForPropertyStatusDesc;
                Logger.WriteGeneralVerbose("DashboardDisplay - ValueForProperties()", "Contract properties value is extracted for {0} and Contract #{1} and Value is {2}", Constants.ProperyNames[2].ToString(), ValueForPropertyID, valueOfField);
            }

            if (propertyOrFieldFull == Constants.ProperyNames[3])
            {
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, ValueForProperyName, FieldTypes.Text);
                ValueForScaleElement = ValueForProperyName;
                TextForScaleElement = ValueForProperyName;
                Logger.WriteGeneralVerbose("DashboardDisplay - ValueForProperties()", "Contract properties value is extracted for {0} and Contract #{1} and Value is {2}", Constants.ProperyNames[3].ToString(), ValueForPropertyID, valueOfField);
            }
        }

        private void ValueForEntityType(long fieldGroupID, long contractID, long fieldID, ref string valueOfField, object contextOrConnectionString=null)
        {
            // The context is reused when one is passed in. Otherwise a new one is opened from the
            // connection value.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // This looks up one specific contract/group/field row from the database, independent
            // of the contract being parsed.
            var contractFields = context.ContractFields.Where(t => t.FieldGroupID == fieldGroupID && t.ContractID == contractID && t.FieldID == fieldID).FirstOrDefault();
            if (contractFields != null)
            {
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, contractFields.FieldValue, (FieldTypes)contractFields.Field.FieldType);
            }

            else
            {
                // variable is preset to keep type of the field.
                byte fieldType = context.Fields.Where(t => t.FieldID == fieldID).FirstOrDefault().FieldType;
                valueOfField = BelneVio.Utilities.getCSValue(valueOfField, string.Empty, (FieldTypes)fieldType);
            }
            Logger.WriteGeneralVerbose("DashboardDisplay - ValueForEntityType()", "Contract field value is extracted for contractTypes type field Contract #{0} and field #{1} and Value is {2}", contractID, fieldID, valueOfField);
        }

        /// <summary>
        /// Parses the formula with the extracted contracts in order to track the type of field or properites used in the formula.
        /// Later call first call the value methods and then replaces the keywords with synonsious value retrieved by method.
        /// </summary>
        /// <param name="contracts">Contains the list of object contacts.</param>
        /// <param name="parsedFormula">This parameter contains the formula to get value from the list of contracts</param>
        /// <param name="contextOrConnectionString">Optional. This parameter containts the string connection parameter.</param>
        /// <returns>Returns the thinly parsed formula with all token replacement.</returns>
        private pointValues parseValues(IEnumerable<object> contracts, string parsedFormula, object contextOrConnectionString =null)
        {
            // pointValues is an initialized.
            pointValues returnValues = new pointValues();

            bool parsedByGroupValues = false;
            // trim all the extra charecters
            string singleContractformula = parsedFormula.Trim();
            int start;
            int end;

            // strings are intialized to null and empty strings. strings are also passed per need.
            string csvFormula = null;
            string formula = null;
            string ContractFieldID = null;
            long propertyContractID;
            long fieldContractID = 0;
            var multiValueIdentifier = "{~{";

            // points to null and empty.
            returnValues.ValueForScaleElement = "0";
            returnValues.TextForScaleElement = "no-value";

            // if contracts extracted by a priority does not have a count extracted by a formula.
            if (contracts.Count() == 0)
            {
                return returnValues;
            }

            // A null formula gives the "ALL" bucket. Note that this check comes after Trim above,
            // which has already been called on parsedFormula.
            if (parsedFormula == null)
            {
                Logger.WriteGeneralWarning("DashboardDisplay - parseValues()", "Formula missing!");
                returnValues.TextForScaleElement = "ALL";
                return returnValues;
            }
            
            bool readyToReturn = true;
            int groupValuesCounter = 0;

            // loop is used to loop in the formulas which are enclosed arround the multi value parameters.
            while (singleContractformula.Contains(multiValueIdentifier))
            {
                var messageTemp = string.Empty;
                // store formula group active value
                string valueOfField = "";
                bool flag = true;
                // start and end point to find the first find index
                start = singleContractformula.IndexOf(multiValueIdentifier);
                // The end index points at the last character of the closing "}~}". If no "}~}"
                // follows, IndexOf returns -1 and end becomes start - 1 + 3, so the Substring
                // below gets a length of 1 and the token is not extracted as a whole.
                end = singleContractformula.IndexOf("}~}", start) + "}~}".Length - 1;

                // csvFormula holds the whole token including its delimiters, for example
                // "{~{Field.12.3}~}". It is used later as the exact text to replace in the
                // formula.
                csvFormula = singleContractformula.Substring(start, end - start + 1);
                // This strips the trailing "}~}" and then the leading "{~{". What remains is the
                // token body, such as "Field.12.3".
                formula = csvFormula.Remove(csvFormula.Length - "}~}".Length, "}~}".Length);
                formula = formula.Remove(0, multiValueIdentifier.Length);

                // if formula contains field with the field type properties then command object is instantiated using the foramula.
                if (formula.Contains("Field."))
                {
                    // formula is removed from the starting value of field Identified.
                    ContractFieldID = formula.Remove(0, "Field.".Length);

                    // checks the field Id and catalogFieldId are in proper format.
                    if (ContractFieldID.Contains('.'))
                    {
                        string[] composite = ContractFieldID.Split('.');
                        propertyContractID = long.Parse(composite[0]);
                        fieldContractID = long.Parse(composite[1]);
                    }

                    else
                    {
                        propertyContractID = long.Parse(ContractFieldID);
                    }

                    // for each contract type field the value is extracted and formated into the proper format for the parsing.
                    foreach (var item in contracts)
                    {
                        ValueForField(item, propertyContractID, fieldContractID, ref groupValuesCounter, ref valueOfField, contextOrConnectionString);

                        if (valueOfField != string.Empty)
                        {
                            returnValues.ValueForScaleElement = valueOfField;
                            returnValues.TextForScaleElement = valueOfField;
                        }

                        if (groupValuesCounter > 1)
                        {
                            readyToReturn = false;
                        }
                    }

                    flag = true;
                    messageTemp += string.Format("Formula {0} is of field type and results to {1}", parsedFormula, valueOfField);
                }

                // checks for the list type field value.
                else if (formula.Contains("FieldValue."))
                {
                    long uniqueSelector = 0;
                    // here dashboard tries to get the data from the entity or formula field with ListType of specific field
                    ContractFieldID = formula.Remove(0, "FieldValue.".Length);
                    var splitData = ContractFieldID.Split('.');
                    var finalData = splitData.ToArray().Where(x => !String.IsNullOrEmpty(x)).ToArray();
                    if (finalData.Length > 0)
                    {
                        propertyContractID = long.Parse(finalData[0]);
                        // the second part of the formula token is used as the value.
                        uniqueSelector = long.Parse(finalData[1]);
                        // The second segment itself becomes the value, and no lookup is made. For
                        // example, "FieldValue.12.7" yields "7".
                        valueOfField = uniqueSelector.ToString();

                        if (valueOfField != string.Empty)
                        {
                            returnValues.ValueForScaleElement = valueOfField;
                            returnValues.TextForScaleElement = valueOfField;
                        }

                        if (groupValuesCounter > 1)
                        {
                            readyToReturn = false;
                        }

                        // flag = false keeps list and entity values from being wrapped as group
                        // values below, even when several contracts are parsed.
                        flag = false;

                    }

                    messageTemp += string.Format("Formula {0} is of list type and results to {1}", parsedFormula, valueOfField);
                }

                // checks for string entity.
                else if (formula.Contains("Entity."))
                {
                    long fieldGroupID = 0;
                    long contractIDEntity = 0;
                    long fieldIDEntity= 0;
                    ContractFieldID = formula.Remove(0, "Entity.".Length);
                    var splitData = ContractFieldID.Split('.');
                    var finalData = splitData.ToArray().Where(x => !String.IsNullOrEmpty(x)).ToArray();
                    if (finalData.Length > 0)
                    {
                        fieldGroupID = long.Parse(finalData[0]);
                        contractIDEntity = long.Parse(finalData[1]);
                        // This expects three segments in the order
                        // fieldGroupID.contractID.fieldID. The contract ID comes from the formula,
                        // not from the contracts passed in.
                        fieldIDEntity = long.Parse(finalData[2]);
                        ValueForEntityType(fieldGroupID, contractIDEntity, fieldIDEntity, ref valueOfField, contextOrConnectionString);
                        if (valueOfField != string.Empty)
                        {
                            returnValues.ValueForScaleElement = valueOfField;
                            returnValues.TextForScaleElement = valueOfField;
                        }

                        if (groupValuesCounter > 1)
                        {
                            readyToReturn = false;
                        }

                        flag = false;

                    }

                    messageTemp += string.Format("Formula {0} is of Entity type and results to {1}", parsedFormula, valueOfField);
                }
               
                else
                {
                    // for each contract type field the value is extracted and formated into the proper format for the parsing.
                    foreach (var item in contracts)
                    {
                        // Parse as property
                        string ValueForScaleElement = string.Empty,TextForScaleElement=string.Empty;

                        ValueForProperties(item, formula,ref ValueForScaleElement,ref TextForScaleElement, ref valueOfField);

                        // Each contract overwrites the point, so with several contracts the last
                        // one decides ValueForScaleElement and TextForScaleElement.
                        returnValues.ValueForScaleElement = ValueForScaleElement;
                        returnValues.TextForScaleElement = TextForScaleElement;
                    }

                    flag = true;
                    messageTemp += string.Format("Formula {0} is of Property type and results to {1}", parsedFormula, valueOfField);
                }

                Logger.WriteGeneralVerbose("DashboardDisplay - parseValues()", "{0}", messageTemp);

                // For several contracts, or a field repeated within a group, the accumulated value
                // is wrapped in ├…┤ markers. Later ReplaceValuesGroups processes these markers,
                // and only when parsedByGroupValues was set.
                if (!string.IsNullOrWhiteSpace(valueOfField))
                {
                    if (contracts.Count() > 1 || groupValuesCounter > 1)
                    {
                        if (flag)
                        {
                            parsedByGroupValues = true;
                            valueOfField = '├' + valueOfField + '┤';
                        }
                    }
                }

                // Every occurrence of this exact token is replaced, so a token that appears twice
                // in the formula is resolved once. A whole-formula result that is a lone token
                // leaves readyToReturn true.
                singleContractformula = singleContractformula.Replace(csvFormula, valueOfField).Trim();
                // If the formula is more than the single token value, such as "{~{Field.5}~}*2",
                // it must go through CalcEngine. Otherwise the substituted value is returned as
                // is.
                if (singleContractformula.Contains(multiValueIdentifier) || singleContractformula.Trim() != valueOfField.Trim())
                {
                    readyToReturn = false;
                }
            }

            

            Logger.WriteGeneralVerbose("DashboardDisplay - parseValues()", "Formula {0} after parsing {1}", parsedFormula, singleContractformula);

            if (parsedByGroupValues)
            {
                BelneVio.Utilities.ReplaceValuesGroups(ref singleContractformula);
            }

            // CalcEngine evaluates the expression after all tokens are substituted. The result is
            // cast with (string), which throws InvalidCastException when Parse returns a
            // non-string such as a number.
            if (!readyToReturn || contracts.Count() > 1)
            {
                CalcEngine.CalcEngine calculate = new CalcEngine.CalcEngine();
                returnValues.ValueForScaleElement = (string)calculate.Parse(singleContractformula);
                returnValues.TextForScaleElement = returnValues.ValueForScaleElement;
            }

            return returnValues;
        }

        /// <summary>
        /// Parses the scale formula with the list of extracted values for contracts.
        /// Later call the parseValue function for formulas containing each coresponding token.
        /// </summary>
        /// <param name="parsedFormula">This parameter contains the formula to parse in the form of string.</param>
        /// <param name="priorityLevel">This parameter tells the current priority selected by the formula.</param>
        /// <param name="contextOrConnectionString">Optional. This parameter containts the string connection parameter.</param>
        /// <returns>Returns status of error, null value or all ok.</returns>
        private BelneVio.formulaParseError scaleFromFormula(string parsedFormula, FormulaPriorities priorityLevel = default(FormulaPriorities),object contextOrConnectionString=null)
        {
            //When formula missing/invalid set textForScaleElement  with the count of the contracts and ValueForScaleElement = 1
            if (parsedFormula == null)
            {
                Scale = new List<ScaleElement>();

                ContractsIds = new List<List<long>>();
                ContractsIds.Add(new List<long>());

                var scaleItem = new ScaleElement { ActualValue = "", ValueText = "" };
                Scale.Add(scaleItem);
                int scaleIndex = Scale.IndexOf(scaleItem);
                if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
                {
                    if (contracts.Count == 0)
                    {
                        ContractsIds[scaleIndex].Add((long)-1);
                    }
                    else
                    {
                        ContractsIds[scaleIndex].AddRange(contracts.Select(c => c.ID));
                    }
                }
                else if (priorityLevel == FormulaPriorities.Medium)
                {
                    if (entityContracts.Count == 0)
                    {
                        ContractsIds[scaleIndex].Add((long)-1);
                    }
                    else
                    {
                        // In the Medium branch, IDs are added from contracts, which Medium leaves
                        // empty. The entity IDs are then added below for every priority.
                        ContractsIds[scaleIndex].AddRange(contracts.Select(c => c.ID));
                    }
                }
                ContractsIds[scaleIndex].AddRange(entityContracts.Select(c => c.ContractID));
                return formulaParseError.OK;
            }

            List<object> contractsList = new List<object>();
            List<dynamic> extractedList = new List<dynamic>();

            // Formula is checked for the paranthesesis. If opening and closing paranthesis are not matching then it will return error.
            if (parsedFormula.Count(c => c == '(') != parsedFormula.Count(c => c == ')'))
            {
                return formulaParseError.MissingParentheses;
            }

            // filtered object other than null are moved into the extractedlist. Respectively the values are selected based upon the priority
            if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
            {
                if (contracts.Count > 0)
                {
                    extractedList.Add(contracts);
                }
                    
            }
            else if (priorityLevel == FormulaPriorities.Medium)
            {
                if (entityContracts.Count > 0)
                {
                    extractedList.Add(entityContracts);
                }
                    
            }

            string scaleFormulaMessage = "Formula ie. " + parsedFormula + " is parsed for contract Ids ";
            if (extractedList.Count > 0)
            {
                // loop is taken for each contract based upon its priority and then stored into the list of object
                foreach (dynamic item in extractedList[0])
                {
                    contractsList.Clear();
                    contractsList.Add(item);

                    pointValues returnValues = parseValues(contractsList, parsedFormula, contextOrConnectionString);

                    long contractEntityID;

                    if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
                    {
                        contractEntityID = ((Contract)item).ID;
                    }
                    else
                    {
                        contractEntityID = ((CyleFen.Contract)item).ContractID;
                    }

                    if (Scale == null)
                    {
                        Scale = new List<ScaleElement>();
                        ContractsIds = new List<List<long>>();
                    }
                    // Scale and ContractsIds are parallel lists, and index i of one always matches
                    // index i of the other. SingleOrDefault relies on ActualValue being unique in
                    // Scale, which this add-if-missing step keeps.
                    var scaleElement = Scale.SingleOrDefault(sc => sc.ActualValue == returnValues.ValueForScaleElement);
                    if (scaleElement == null)
                    {
                        scaleElement = new ScaleElement { ActualValue = returnValues.ValueForScaleElement, ValueText = returnValues.TextForScaleElement };
                        Scale.Add(scaleElement);
                        List<long> temp = new List<long>();
                        temp.Add(contractEntityID);
                        ContractsIds.Add(temp);
                    }
                    else
                    {
                        var scaleElementIndex = Scale.IndexOf(scaleElement);
                        ContractsIds[scaleElementIndex].Add(contractEntityID);
                    }
                    // This concatenates the list object's type name, not its contents.
                    scaleFormulaMessage += ContractsIds + "; ";
                }
            }
            
            else
            {
                // scale values are set to 0 with command for no values
                Scale = new List<ScaleElement>();
                Scale.Add(new ScaleElement());
                Scale[0].ActualValue = "0";
                Scale[0].ValueText = "0";
                Scale[0].ValueDescription = "no-value";
                ContractsIds = new List<List<long>>();
                ContractsIds.Add(new List<long>());
                ContractsIds[0].Add((long)-1);
            }
            Logger.WriteGeneralVerbose("DashboardDisplay - scaleFromFormula()", "{0}", scaleFormulaMessage);
            return formulaParseError.OK;
        }

        /// <summary>
        /// Parses the scale formula with the list of extracted values for contracts.
        /// Later call the parseValue function for formulas containing each coresponding token.
        /// </summary>
        /// <param name="parsedFormula">This parameter contains the formula to parse in the form of string.</param>
        /// <param name="elementID">This containts the index id to set each element.</param>
        /// <param name="seriesIndex">It contains the series index value.</param>
        /// <param name="priorityLevel">Priority selected by the dashboad is passed to the function to parse the ellipses values.</param>
        /// <param name="contextOrConnectionString">Optional. This parameter containts the string connection parameter.</param>
        /// <returns>It returns the status of the operation whether value is null or defined.</returns>
        private BelneVio.formulaParseError seriesFromFormula(string parsedFormula, int elementID, int seriesIndex, FormulaPriorities priorityLevel = default(FormulaPriorities), object contextOrConnectionString =null)
        {
            List<object> contractsList = new List<object>();
            List<dynamic> extractedList = new List<dynamic>();

            if (parsedFormula.Count(c => c == '(') != parsedFormula.Count(c => c == ')'))
            {
                Logger.WriteGeneralWarning("DashboardDisplay - seriesFromFormula()", "Parentheses not matched for series formula {0} for Element Id #{1}", parsedFormula, elementID);
                return formulaParseError.MissingParentheses;
            }

            // loop to move object values into the list of objects as per the priority.
            if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
            {
                extractedList.Add(contracts);
            }
            else if (priorityLevel == FormulaPriorities.Medium)
            {
                extractedList.Add(entityContracts);
            }

            // Check to make sure contract ID is a part of the extracted output from scale formula as well
            foreach (dynamic item in extractedList[0])
            {
                long contractId;

                if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
                {
                    contractId = ((Contract)item).ID;
                }
                else
                {
                    contractId = ((CyleFen.Contract)item).ContractID;
                }

                var present = true;
                // The series is evaluated only over contracts that the scale put in element
                // elementID. "present" is inverted: false means the contract was found.
                foreach (var x in ContractsIds[elementID])
                {
                    if (x == contractId)
                    {
                        //Scale element contains the contractID (from returnIDList). We will include it.
                        present = false;
                    }
                }
                if (!present)
                {
                    contractsList.Add(item);
                }
            }

            // An empty filtered list makes parseValues return the "0"/"no-value" point.
            pointValues returnValues = parseValues(contractsList, parsedFormula, contextOrConnectionString);

            
            // Series elements are appended in Scale order, so Elements[idx] lines up with
            // Scale[idx].
            Series[seriesIndex].Elements.Add(new SeriesElement
            {
                ActualValue = returnValues.ValueForScaleElement,
                ValueText = returnValues.TextForScaleElement,
                ValueDrillDownURL = csvContractId(contractsList, priorityLevel)
            });

            Logger.WriteGeneralVerbose("DashboardDisplay - seriesFromFormula()", "Formula {0} is parsed for Element index #{1}", parsedFormula, elementID);

            return formulaParseError.OK;
        }

        /// <summary>
        /// Extracts all contract ids for each of the badge in the widget.
        /// </summary>
        /// <param name="objContract">This parameter contains the contracts identified by the formula.</param>
        /// <param name="priorityLevel">Priority Level is identified to extra ids from respective priority based field ids.</param>
        /// <returns>It returns a string which is converted from Convert method and also a string containing list contractIds seperated by comma.</returns>
        private string csvContractId(IEnumerable<object> objContract, FormulaPriorities priorityLevel = default(FormulaPriorities))
        {
            string contractIdCsv = string.Empty;
            int countContract = 0;
            long contractId;
            foreach (var item in objContract)
            {
                countContract++;
                if (priorityLevel == FormulaPriorities.Low || priorityLevel == FormulaPriorities.High)
                {
                    contractId = ((Contract)item).ID;
                }
                else
                {
                    contractId = ((CyleFen.Contract)item).ContractID;
                }

                contractIdCsv += Convert.ToString(contractId);
                // Count() re-enumerates objContract on each item. The comma is omitted only after
                // the last item, for example "4,9,12".
                if (objContract.Count() != countContract)
                {
                    contractIdCsv += ",";
                }

            }

            return contractIdCsv;
        }

        private bool IsTimeStampDifferent(long contractID,FormulaPriorities priorityLevel, object contextOrConnectionString = null)
        {
            bool flag=false;
            DateTime? savedPropertyDate = null;
            DateTime updateDate;
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // This reads the current date from the database. It throws if the contract or its
            // update detail is missing.
            updateDate = context.Contracts.Where(u => u.ContractID == contractID).FirstOrDefault().ContractUpdateDetail.UpdateDate;

            if (priorityLevel == FormulaPriorities.High)
            {
                if (HttpContext.Current.Session["high_contracts"]!=null)
                {
                    var highContracts = (List<Contract>)HttpContext.Current.Session["high_contracts"];
                    if (highContracts.Count > 0)
                    {
                        // FirstOrDefault returns null when the ID is not cached, and then
                        // .Properties throws rather than returning true.
                        savedPropertyDate = highContracts.Where(t => t.ID == contractID).FirstOrDefault().Properties.UpdateDate;
                    }

                    if (savedPropertyDate == null)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (HttpContext.Current.Session["medium_contracts"]!=null)
                {
                    var mediumContracts = (List<CyleFen.Contract>)HttpContext.Current.Session["medium_contracts"];
                    if (mediumContracts.Count > 0)
                    {
                        savedPropertyDate = mediumContracts.Where(t => t.ContractID == contractID).FirstOrDefault().ContractUpdateDetail.UpdateDate;
                    }

                    if (savedPropertyDate == null)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            if (savedPropertyDate!=null)
            {
                // The cached entry is stale only when the database date is strictly later.
                var diffTime = updateDate - Convert.ToDateTime(savedPropertyDate);
                if (diffTime.TotalSeconds > 0)
                {
                    flag = true;
                }
            }
            return flag;
            
        }

        /// <summary>
        /// check for missing tags into search query json
        /// </summary>
        private void checkForMissingJSONTag(ref string savedJSON)
        {
            if (!string.IsNullOrEmpty(savedJSON))
            {
                // The check is a plain substring test on the whole JSON text, so a matching name
                // anywhere in the text, even inside a value, counts as present.
                if (!savedJSON.Contains("<StatusName>k__BackingField"))
                {
                    // Appends the property just before the last character, which is assumed to be
                    // the closing brace of a single JSON object. For example, {"a":1} becomes
                    // {"a":1,"<StatusName>k__BackingField":null}. On input of "{}" the result
                    // starts with "{," and is not valid JSON.
                    savedJSON = savedJSON.Substring(0, savedJSON.Length - 1) + ",\"<StatusName>k__BackingField\":null" + savedJSON.Substring(savedJSON.Length - 1);
                }

                if (!savedJSON.Contains("<SelectorName>k__BackingField"))
                {
                    savedJSON = savedJSON.Substring(0, savedJSON.Length - 1) + ",\"<SelectorName>k__BackingField\":null" + savedJSON.Substring(savedJSON.Length - 1);
                }

                if (!savedJSON.Contains("<ListItemName>k__BackingField"))
                {
                    savedJSON = savedJSON.Substring(0, savedJSON.Length - 1) + ",\"<ListItemName>k__BackingField\":null" + savedJSON.Substring(savedJSON.Length - 1);
                }
            }
        }
        #endregion

        /// <summary>
        /// This rewrites the saved search linked to the dashboard element and always saves, even
        /// when no tag was added. It returns false when the element, the search, or a non-empty
        /// query is missing. A null SearchQuery throws on Trim.
        /// </summary>
        public bool updateSavedSearchJSON(long dashBoardElementID, object contextOrConnectionString=null)
        {

            bool IsSaved = false;
            string SavedJSON = string.Empty;

            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            CyleFen.DashboardElement dashboardElement = context.DashboardElements.SingleOrDefault(de => de.DashboardElementId == dashBoardElementID);
            if (dashboardElement != null)
            {
                CyleFen.SaveSearch saveSearch = context.SaveSearches.SingleOrDefault(svSrc => svSrc.SearchId == dashboardElement.SearchId);
                if (saveSearch != null)
                {
                    SavedJSON = saveSearch.SearchQuery.Trim();
                    if (!string.IsNullOrEmpty(SavedJSON))
                    {
                        checkForMissingJSONTag(ref SavedJSON);
                        saveSearch.SearchQuery = SavedJSON;
                        context.SaveChanges();
                        IsSaved = true;
                        Logger.WriteGeneralVerbose("DashboardDisplay - updateSavedSearchJSON()", "Saved search is updated successfully with searchId #{0}", dashboardElement.SearchId);
                    }
                }

            }

            return IsSaved;
        }

        /// <summary>
        /// This is the same completion as above, keyed by search ID. It returns the completed JSON,
        /// or an empty string when the search is missing.
        /// </summary>
        public string updateLoadSavedSearchJSON(long searchID, object contextOrConnectionString=null)
        {
            string SavedJSON = string.Empty;

            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            CyleFen.SaveSearch saveSearch = context.SaveSearches.SingleOrDefault(svSrc => svSrc.SearchId == searchID);
            if (saveSearch != null)
            {
                SavedJSON = saveSearch.SearchQuery.Trim();
                if (!string.IsNullOrEmpty(SavedJSON))
                {
                    checkForMissingJSONTag(ref SavedJSON);
                    saveSearch.SearchQuery = SavedJSON;
                    context.SaveChanges();
                    Logger.WriteGeneralVerbose("DashboardDisplay - updateLoadSavedSearchJSON()", "Saved search is updated successfully with searchId #{0}", searchID);
                }

            }

            return SavedJSON;
        }
    }
}
