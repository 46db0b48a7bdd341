/*
 * Builds Excel report workbooks for a list of contract IDs with ClosedXML, either as one
 * table-style sheet that stacks every contract's rows or as one sheet per contract. A template
 * comes from a page- or table-type wrapper built from the IDs, or from a caller's workbook whose
 * first worksheet is used. Each report path loads every contract through ContractManager with
 * paging turned off. It asks getCommonItemTypesAndGroups which item types and field groups the
 * listed contracts use. A wrapper built over the target worksheet then fills each section and
 * finally calls RemoveKeysAngGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopContractsBLBase;
using BelneVio;
using AlbeRio;
using System.IO;
using ValriBex;
using System.Threading;
using System.Globalization;
using ClosedXML.Excel;
using AlveNia;
using AlveNia.Models;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.Models.ItemTypeModels;
using System.Text.RegularExpressions;

namespace ObreVia
{
    public class ExcelTemplatedReporter
    {
        /// <summary>
        /// Turns an arbitrary string into a worksheet name. It strips square brackets and every
        /// character the platform forbids in file names, then drops trailing dots and cuts the
        /// result to 31 characters. For example, "12_Lease [A/B]." becomes "12_Lease AB". The name
        /// must not be null, because Replace is called on it directly.
        /// </summary>
        public string ConvertToValidExcelName(string name)
        {
            // Escaping lets the invalid characters sit inside a regex character class without any
            // of them acting as class syntax.
            string escapedOrg = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // The first alternative removes a trailing run of dots together with any invalid
            // characters just before it; the second removes every other run of invalid characters.
            string allowedPattern = string.Format(@"([{0}]*\.+$)|([{0}]+)", escapedOrg);
            name = Regex.Replace(name.Replace("[", "").Replace("]", ""), allowedPattern, "");
            //excel's worksheet names can't be more than 31 chars. the following line keeps only the first 31 chars to avoid send report errors.
            if (name.Length > 31)
                name = name.Substring(0, 31);
            return name;
        }

        /// <summary>
        /// Hands a new empty workbook to the page-type wrapper constructor along with the IDs, and
        /// returns that same workbook object.
        /// </summary>
        public XLWorkbook CreatePageTypeTemplateForExcelReport(List<long> listItemIDs, InfoPipe infoPipe)
        {
            XLWorkbook workbookTemplate = new XLWorkbook();
            ExcelPageTypeTemplateWrapper templateWrapper = new ExcelPageTypeTemplateWrapper(listItemIDs, infoPipe,workbookTemplate);

            return workbookTemplate;
        }
        /// <summary>
        /// Same as the page-type version, but hands the new workbook to the table-type wrapper.
        /// </summary>
        public XLWorkbook CreateTableTypeTemplateForExcelReport(List<long> listItemIDs, InfoPipe infoPipe)
        {
            XLWorkbook workbookTemplate = new XLWorkbook();
            ExcelTableTypeTemplateWrapper templateWrapper = new ExcelTableTypeTemplateWrapper(listItemIDs,infoPipe, workbookTemplate);

            return workbookTemplate;
        }

        /// <summary>
        /// Returns the distinct item types of the given contracts in first-seen order, paired with
        /// the distinct field groups those item types reference. Item types are matched through
        /// ContractTypeID.
        /// </summary>
        private Tuple<List<FieldGroupViewModel>,List<ItemTypeViewModel>> getCommonItemTypesAndGroups(List<long> listContractID)
        {
            List<FieldGroupViewModel> rscGroups = new List<FieldGroupViewModel>();
            List<ItemTypeViewModel> itemTypesFiltered = new List<ItemTypeViewModel>();
            
            ItemTypeService itemTypeService = new ItemTypeService();
            List<ItemTypeViewModel> itemTypesViewModels =             itemTypeService.GetItemTypeModels();

            FieldGroupsOfItemsService fgoi = new FieldGroupsOfItemsService();
            List<FieldGroupViewModel> allFieldGroups = fgoi.GetFieldGroupModels();

            foreach (ContractInfo ci in new Contract().GetContractsInfo(listContractID).ToList())
            {
                // LINQ First throws InvalidOperationException if no item type has this contract's
                // ContractTypeID.
                var itemTypeViewModel = itemTypesViewModels.First(itm => itm.ContractTypeID == ci.ContractTypeID);
                // Compares with ==, so an item type is processed only once however many contracts
                // share it.
                if (!itemTypesFiltered.Any(it => it == itemTypeViewModel))
                {
                    itemTypesFiltered.Add(itemTypeViewModel);
                    // Item1 of each FieldsStructure entry is the field group ID; a group used by
                    // several fields is visited once.
                    foreach (var fieldGroupId in itemTypeViewModel.FieldsStructure.Select(x => x.Item1).Distinct())
                    {
                        if (!rscGroups.Any(r => r.EntryId== fieldGroupId))
                        {
                            // Throws if the item type references a group ID that is missing from
                            // allFieldGroups.
                            rscGroups.Add(allFieldGroups.First(x => x.EntryId == fieldGroupId));
                        }
                    }
                }
            }

            return new Tuple<List<FieldGroupViewModel>, List<ItemTypeViewModel>>(rscGroups, itemTypesFiltered);
        }

        /// <summary>
        /// Fills the generated template workbook in place, on its first worksheet, and returns it.
        /// </summary>
        public XLWorkbook QuickReportFromTableTypeTemplate(List<long> listContractID, InfoPipe infoPipe, string appRoot)
        {
            XLWorkbook workBookTemplate = CreateTableTypeTemplateForExcelReport(listContractID, infoPipe);
            var ws = workBookTemplate.Worksheets.First();
            writeDataToTableReport(ws, listContractID, infoPipe, appRoot);
            return workBookTemplate;
        }
        /// <summary>
        /// The generated template serves only as the source sheet; the returned workbook is a new
        /// one holding one filled copy per contract.
        /// </summary>
        public XLWorkbook QuickReportFromPageTypeTemplate(List<long> listContractID, InfoPipe infoPipe, string appRoot, bool isTemplateOnly = false)
        {
            XLWorkbook workBookTemplate = CreatePageTypeTemplateForExcelReport(listContractID, infoPipe);
            XLWorkbook workBookReport = new XLWorkbook();
            var ws = workBookTemplate.Worksheets.First();
            writeDataToPageReport(workBookTemplate, workBookReport, listContractID, infoPipe, appRoot);
            return workBookReport;
        }

        /// <summary>
        /// Copies the template's first worksheet into a new workbook under
        /// RscMain.ReportTableTypeWorksheetName and fills it. The template must have at least one
        /// worksheet, otherwise templateWorksheet is null and CopyTo throws.
        /// </summary>
        public XLWorkbook ReportFromTableTemplate(XLWorkbook workBookTemplate, List<long> listContractID, InfoPipe infoPipe, string appRoot)
        {
            XLWorkbook workBookReport = new XLWorkbook();
                var templateWorksheet = workBookTemplate.Worksheets.FirstOrDefault();
                var workSheetInWorkBookReport= templateWorksheet.CopyTo(workBookReport, RscMain.ReportTableTypeWorksheetName);
                {

                    // Sheet direction follows the current thread culture, so right-to-left
                    // cultures get a mirrored sheet.
                    workSheetInWorkBookReport.RightToLeft = Thread.CurrentThread.CurrentCulture.TextInfo.IsRightToLeft;

                    // Builds an address from A1 to the last used column and row; for example, last
                    // column D and last row 12 give "A1:D12".
                    var cells = templateWorksheet.Cells("A1:" + templateWorksheet.LastColumnUsed().RangeAddress.FirstAddress.ColumnLetter + templateWorksheet.LastRowUsed().RowNumber().ToString());
                    var rng = templateWorksheet.Range(templateWorksheet.FirstRowUsed(true).RowNumber(), templateWorksheet.FirstColumnUsed(true).ColumnNumber(), templateWorksheet.LastRowUsed(true).RowNumber() + 1, templateWorksheet.LastColumnUsed(true).ColumnNumber() + 1);

                    // Re-applies each template cell's style and data type onto the copy at the
                    // same address.
                    foreach (var c in cells)
                    {
                        workSheetInWorkBookReport.Cell(c.Address).Style = c.Style;
                        workSheetInWorkBookReport.Cell(c.Address).DataType = c.DataType;
                    }
                    writeDataToTableReport(workSheetInWorkBookReport, listContractID, infoPipe, appRoot);
                }
            return workBookReport;
        }

        public XLWorkbook ReportFromPagedTemplate(XLWorkbook workBookTemplate, List<long> listContractIDs, InfoPipe infoPipe, string appRoot)
        {
            XLWorkbook workBookReport = new XLWorkbook();
            writeDataToPageReport(workBookTemplate, workBookReport, listContractIDs, infoPipe, appRoot);
            return workBookReport;
        }

        /// <summary>
        /// Writes every contract into one worksheet, one block of rows per contract, starting at
        /// the wrapper's DataStartRow.
        /// </summary>
        private void writeDataToTableReport(IXLWorksheet ws, List<long> listItemIDs, InfoPipe infoPipe, string appRoot)
        {
            ExcelTableTypeTemplateWrapper templateWrapper = new ExcelTableTypeTemplateWrapper(ws, appRoot, infoPipe);
            // A wrapper that fails while reading the worksheet keeps the error, and it is rethrown
            // before any data is written.
            if(templateWrapper.ProcessException!=null)
                throw templateWrapper.ProcessException;

                int rowStart = templateWrapper.DataStartRow;

                // SetDontPage is applied so each loaded section returns all its records in one go.
                ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();
                var t = getCommonItemTypesAndGroups(listItemIDs);
                List<FieldGroupViewModel> rscGroups = t.Item1;
                List<ItemTypeViewModel> itemTypesFiltered = t.Item2;

                foreach (long itemID in listItemIDs)
                {
                    IXLRange rngEvents;
                    int lastRowOfPreviousItems = rowStart;

                    ContractManager cnMngr = new ContractManager();
                    cnMngr.InitContract(itemID, infoPipe, paging, ContractSections.Properties
                    | ContractSections.Files
                    | ContractSections.Authorization
                    | ContractSections.Relations
                    | ContractSections.Event
                    | ContractSections.Alert
                    | ContractSections.FieldGroup);

                    Contract contract = cnMngr.SelectedContract;
                    // Each section is written when any item type across the whole list shows it in
                    // view, summary or edit. Once one contract's type shows events, for example,
                    // every contract gets its events written.
                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewProperty == byte.Parse("1") || itm.IsVisibleSummaryProperty == byte.Parse("1") || itm.IsVisibleEditProperty == byte.Parse("1")))
                    {
                        // Property values go on rowStart itself and do not advance
                        // lastRowOfPreviousItems.
                        templateWrapper.SetPropertiesData(contract, infoPipe.User.DefaultCultureIdentifier, appRoot, rowStart);
                    }

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewEvent == byte.Parse("1") || itm.IsVisibleSummaryEvent == byte.Parse("1") || itm.IsVisibleEditEvent == byte.Parse("1")))
                    {
                        rngEvents = templateWrapper.SetEventsData(contract, rowStart);

                        if (rngEvents != null)
                            lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);
                    }

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewAlert == byte.Parse("1") || itm.IsVisibleSummaryAlert == byte.Parse("1") || itm.IsVisibleEditAlert == byte.Parse("1")))
                    {
                        rngEvents = templateWrapper.SetAlertsData(contract, rowStart);

                        if (rngEvents != null)
                            lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);
                    }

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewAuthorization == byte.Parse("1") || itm.IsVisibleSummaryAuthorization == byte.Parse("1") || itm.IsVisibleEditAuthorization == byte.Parse("1")))
                    {
                        rngEvents = templateWrapper.SetUsersData(contract, rowStart);

                        if (rngEvents != null)
                            lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);
                    }

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewDocument == byte.Parse("1") || itm.IsVisibleSummaryDocument == byte.Parse("1") || itm.IsVisibleEditDocument == byte.Parse("1")))
                    {
                        rngEvents = templateWrapper.SetDocumentsData(contract, appRoot, rowStart);

                        if (rngEvents != null)
                            lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);
                    }

                    // Related items are written for every contract, with no visibility check.
                    rngEvents = templateWrapper.SetRelatedItemsData(contract, appRoot, rowStart);

                    if (rngEvents != null)
                        lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);

                    // Each field group is written at the same rowStart, and the next block starts
                    // below whichever group ends lowest.
                    if (contract.ContractFieldGroups != null && contract.ContractFieldGroups.Count() > 0)
                    {
                        foreach (ContractFieldGroup grp in contract.ContractFieldGroups)
                        {
                            rngEvents = templateWrapper.SetFieldGroupData(contract, grp.EntryId, rowStart);

                            if (rngEvents != null)
                                lastRowOfPreviousItems = Math.Max(lastRowOfPreviousItems, rngEvents.LastCell().Address.RowNumber);
                        }
                    }
                    // Example: rowStart 5, events ending on row 8, alerts on row 6, so the next
                    // contract starts at row 9. If every section returns null, the next one starts
                    // at 6, so each contract takes at least one row.
                    rowStart = lastRowOfPreviousItems + 1;
                }

                // Runs once after all contracts, because every block was filled in the same
                // worksheet.
                templateWrapper.RemoveKeysAngGroups();
            }

        /// <summary>
        /// Creates one worksheet in workBookReport per contract by copying the template's first
        /// worksheet and filling the copy. The template sheet itself is never written, so its keys
        /// stay in place for every later copy.
        /// </summary>
        private void writeDataToPageReport(XLWorkbook workBookTemplate, XLWorkbook workBookReport, List<long> listItemIDs, InfoPipe infoPipe, string appRoot)
        {
            var templateWorksheet = workBookTemplate.Worksheets.FirstOrDefault();
            var cells = templateWorksheet.Cells("A1:" + templateWorksheet.LastColumnUsed().RangeAddress.FirstAddress.ColumnLetter + templateWorksheet.LastRowUsed().RowNumber().ToString());

            // This first wrapper only checks that the template can be processed before any
            // contract is loaded; it is replaced inside the loop.
            ExcelPageTypeTemplateWrapper templateWrapper = new ExcelPageTypeTemplateWrapper(templateWorksheet, appRoot, infoPipe);
            if (templateWrapper.ProcessException != null)
                throw templateWrapper.ProcessException;

                ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();

                var t = getCommonItemTypesAndGroups(listItemIDs);
                List<FieldGroupViewModel> rscGroups = t.Item1;
                List<ItemTypeViewModel> itemTypesFiltered = t.Item2;

                foreach (long itemID in listItemIDs)
                {

                    ContractManager cnMngr = new ContractManager();
                    cnMngr.InitContract(itemID, infoPipe, paging, ContractSections.Properties
                        | ContractSections.Files
                        | ContractSections.Authorization
                        | ContractSections.Relations
                        | ContractSections.Event
                        | ContractSections.Alert
                        | ContractSections.FieldGroup);

                    Contract contract = cnMngr.SelectedContract;

                    // The sheet name is the item ID, an underscore and the contract name, cleaned
                    // and cut to 31 characters. A repeated item ID in the list would produce the
                    // same name.
                    var workSheetInWorkBookReport = templateWorksheet.CopyTo(workBookReport, ConvertToValidExcelName(itemID.ToString() + "_" + contract.Properties.Name));

                    workSheetInWorkBookReport.RightToLeft = Thread.CurrentThread.CurrentCulture.TextInfo.IsRightToLeft;

                    foreach (var c in cells)
                    {
                        workSheetInWorkBookReport.Cell(c.Address).Style = c.Style;
                        workSheetInWorkBookReport.Cell(c.Address).DataType = c.DataType;
                    }

                    // A fresh wrapper over the copy, so the copy's keys are filled and the
                    // template is left unchanged.
                    templateWrapper = new ExcelPageTypeTemplateWrapper(workSheetInWorkBookReport, appRoot, infoPipe);                    
                    if (templateWrapper.ProcessException != null)
                        throw templateWrapper.ProcessException;

                    // As in the table report, each check looks at every item type in the list, not
                    // only this contract's type.
                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewProperty == byte.Parse("1") || itm.IsVisibleSummaryProperty == byte.Parse("1") || itm.IsVisibleEditProperty == byte.Parse("1")))
                            templateWrapper.SetPropertiesData(contract);

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewEvent == byte.Parse("1") || itm.IsVisibleSummaryEvent == byte.Parse("1") || itm.IsVisibleEditEvent == byte.Parse("1")))
                            templateWrapper.SetEventsData(contract);

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewAlert == byte.Parse("1") || itm.IsVisibleSummaryAlert == byte.Parse("1") || itm.IsVisibleEditAlert == byte.Parse("1")))
                            templateWrapper.SetAlertsData(contract);

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewAuthorization == byte.Parse("1") || itm.IsVisibleSummaryAuthorization == byte.Parse("1") || itm.IsVisibleEditAuthorization == byte.Parse("1")))
                            templateWrapper.SetUsersData(contract);

                    if (itemTypesFiltered.Any(itm => itm.IsVisibleViewDocument == byte.Parse("1") || itm.IsVisibleSummaryDocument == byte.Parse("1") || itm.IsVisibleEditDocument == byte.Parse("1")))
                            templateWrapper.SetDocumentsData(contract);

                    // Unlike the table report, related items are written only when the contract
                    // has child contracts.
                    if (contract.ChildContracts != null
                        && contract.ChildContracts.Count() > 0)
                        templateWrapper.SetRelatedItemsData(contract);

                    if (contract.ContractFieldGroups != null && contract.ContractFieldGroups.Count() > 0)
                    {
                        foreach (ContractFieldGroup grp in contract.ContractFieldGroups)
                        {
                                // SingleRecord comes from the shared group list. First throws if
                                // this contract has a group that none of the listed item types
                                // references.
                                templateWrapper.SetFieldGroupData(contract, grp.EntryId,rscGroups.First(g => g.EntryId == grp.EntryId).SingleRecord);
                        }
                    }

                    // Runs per sheet, after all of that sheet's sections are filled.
                    templateWrapper.RemoveKeysAngGroups(contract);
                }
            }
     }
}
