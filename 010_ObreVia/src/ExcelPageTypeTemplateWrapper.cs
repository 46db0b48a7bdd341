/*
 * Builds and fills a paged Excel report worksheet for one contract. The first constructor writes a
 * template made of numeric keys: a vertical ID column for general properties and single-record
 * field groups, and a block six columns to its right for the events, alerts, users, documents and
 * related-items sections and the multiple-record groups. The second constructor parses such a
 * sheet and records each key's row or column in the properties, or stores any failure in
 * ProcessException. The Set...Data methods write one contract at those positions and shift lower
 * sections through moveSectionsDown. RemoveKeysAngGroups runs last and strips the keys and any
 * unused groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClosedXML.Excel;

namespace ObreVia
{
    class ExcelPageTypeTemplateWrapper : ExcelTemplateWrapperBase
    {
        /// <summary>
        /// Writes the events block at column 8 (H). The title goes in row 2, section key -200 in
        /// row 3, column keys -201 to -204 in row 4 and bold header names in row 7. The first data
        /// row is therefore 8, five rows below the section key, which is where SetEventsData starts
        /// writing. The returned range covers rows 2 to 9, the first of five eight-row blocks that
        /// run from row 2 down to row 41.
        /// </summary>
        private IXLRange SetEventsSectionOfPageTypeTemplate()
        {
            TemplateWorksheet.Cell(2, 8).Value = ValriBex.RscFieldNames.Contract_tab_Events;
            TemplateWorksheet.Cell(2, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(3, 8).Value = -200;
            TemplateWorksheet.Cell(4, 8).Value = -201;
            TemplateWorksheet.Cell(4, 9).Value = -202;
            TemplateWorksheet.Cell(4, 10).Value = -203;
            TemplateWorksheet.Cell(4, 11).Value = -204;

            TemplateWorksheet.Cell(7, 8).Value = ValriBex.RscFieldNames.EventType;
            TemplateWorksheet.Cell(7, 9).Value = ValriBex.RscFieldNames.ActivityName;
            TemplateWorksheet.Cell(7, 10).Value = ValriBex.RscFieldNames.ActivityDescription;
            TemplateWorksheet.Cell(7, 11).Value = ValriBex.RscFieldNames.ActivityStart;
            TemplateWorksheet.Row(7).Cells(8, 11).Style.Font.Bold = true;

            return TemplateWorksheet.Range(2, 8, 9, 11);
        }

        /// <summary>
        /// Same layout as the events block, eight rows lower: key -300 in row 11, column keys -301
        /// to -304 in row 12 and headers in row 15. No -305 key is written here. For a sheet built
        /// this way the second constructor therefore leaves AlertDescriptionColumn null, and
        /// SetAlertsData writes no alert descriptions.
        /// </summary>
        private IXLRange SetAlertsSectionOfPageTypeTemplate()
        {
            TemplateWorksheet.Cell(10, 8).Value = ValriBex.RscFieldNames.Contract_tab_Alerts;
            TemplateWorksheet.Cell(10, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(11, 8).Value = -300;
            TemplateWorksheet.Cell(12, 8).Value = -301;
            TemplateWorksheet.Cell(12, 9).Value = -302;
            TemplateWorksheet.Cell(12, 10).Value = -303;
            TemplateWorksheet.Cell(12, 11).Value = -304;

            TemplateWorksheet.Cell(15, 8).Value = ValriBex.RscFieldNames.ActivityName;
            TemplateWorksheet.Cell(15, 9).Value = ValriBex.RscFieldNames.TodoMsgTypeName;
            TemplateWorksheet.Cell(15, 10).Value = ValriBex.RscFieldNames.TodoDate;
            TemplateWorksheet.Cell(15, 11).Value = ValriBex.RscFieldNames.TodoRecipients;
            TemplateWorksheet.Row(15).Cells(8, 11).Style.Font.Bold = true;

            return TemplateWorksheet.Range(10, 8, 17, 11);
        }

        /// <summary>
        /// Documents block in rows 26 to 33, three columns wide: key -500 in row 27, column keys
        /// -501 to -503 in row 28 and headers in row 31. The third header takes its caption from
        /// RscActions instead of RscFieldNames.
        /// </summary>
        private IXLRange SetDocumentsSectionOfPageTypeTemplate()
        {
            TemplateWorksheet.Cell(26, 8).Value = ValriBex.RscFieldNames.Contract_tab_AttachedDocuments;
            TemplateWorksheet.Cell(26, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(27, 8).Value = -500;
            TemplateWorksheet.Cell(28, 8).Value = -501;
            TemplateWorksheet.Cell(28, 9).Value = -502;
            TemplateWorksheet.Cell(28, 10).Value = -503;
            
            TemplateWorksheet.Cell(31, 8).Value = ValriBex.RscFieldNames.DocName;
            TemplateWorksheet.Cell(31, 9).Value = ValriBex.RscFieldNames.DocDescription;
            TemplateWorksheet.Cell(31, 10).Value = ValriBex.RscActions.FieldType_DocumentLink;
            TemplateWorksheet.Row(31).Cells(8, 10).Style.Font.Bold = true;

            return TemplateWorksheet.Range(26, 8, 33, 10);
        }

        /// <summary>
        /// Users block in rows 18 to 25, two columns wide: key -400 in row 19, column keys -401 and
        /// -402 in row 20 and headers in row 23. Where each block lands depends only on these fixed
        /// row numbers, not on the order in which the constructor calls the section writers.
        /// </summary>
        private IXLRange SetUsersSectionOfPageTypeTemplate()
        {
            TemplateWorksheet.Cell(18, 8).Value = ValriBex.RscFieldNames.Contract_tab_AuthorizedEntities;
            TemplateWorksheet.Cell(18, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(19, 8).Value = -400;
            TemplateWorksheet.Cell(20, 8).Value = -401;
            TemplateWorksheet.Cell(20, 9).Value = -402;

            TemplateWorksheet.Cell(23, 8).Value = ValriBex.RscFieldNames.UserFullName;
            TemplateWorksheet.Cell(23, 9).Value = ValriBex.RscFieldNames.UserRole;
            TemplateWorksheet.Row(23).Cells(8, 9).Style.Font.Bold = true;

            return TemplateWorksheet.Range(18, 8, 25, 9);
        }

        /// <summary>
        /// Related-items block in rows 34 to 41, seven columns wide (H to N). Key -600 in row 35
        /// selects the first-level-only layout when the sheet is parsed, column keys -601 to -607
        /// go in row 36 and headers in row 39. The constructor always writes this block and uses
        /// its last row, 41, as the anchor below which the multiple-record groups are placed.
        /// </summary>
        private IXLRange SetRelatedItemsSectionOfPageTypeTemplate()
        {
            TemplateWorksheet.Cell(34, 8).Value = ValriBex.RscFieldNames.RelatedItem + "(" + ValriBex.RscFieldNames.RelatedItemsExcelNote + ")";
            TemplateWorksheet.Cell(34, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(35, 8).Value = -600;
            TemplateWorksheet.Cell(36, 8).Value = -601;
            TemplateWorksheet.Cell(36, 9).Value = -602;
            TemplateWorksheet.Cell(36, 10).Value = -603;
            TemplateWorksheet.Cell(36, 11).Value = -604;
            TemplateWorksheet.Cell(36, 12).Value = -605;
            TemplateWorksheet.Cell(36, 13).Value = -606;
            TemplateWorksheet.Cell(36, 14).Value = -607;

            TemplateWorksheet.Cell(39, 8).Value = ValriBex.RscFieldNames.Category;
            TemplateWorksheet.Cell(39, 9).Value = ValriBex.RscDialogs.LinkType;
            TemplateWorksheet.Cell(39, 10).Value = ValriBex.RscFieldNames.SystemID;
            TemplateWorksheet.Cell(39, 11).Value = ValriBex.RscFieldNames.ContactTitle;
            TemplateWorksheet.Cell(39, 12).Value = ValriBex.RscFieldNames.Contract_Description;
            TemplateWorksheet.Cell(39, 13).Value = ValriBex.RscFieldNames.ContractType;
            TemplateWorksheet.Cell(39, 14).Value = ValriBex.RscFieldNames.ContractStatus;
            TemplateWorksheet.Row(39).Cells(8, 14).Style.Font.Bold = true;

            return TemplateWorksheet.Range(34, 8, 41, 14);
        }

        /// <summary>
        /// Writes one multiple-record field group as a horizontal table starting at column 8. The
        /// group name goes at startRowIndex and the group ID one row down. Each field then gets a
        /// column: its key in row +2, optional linked entity ID in +3, a further ID in +4 and its
        /// bold name in +5. A plain field (AssociatedToFieldID 0) writes only its EntryId in row
        /// +2. An associated field writes AssociatedToFieldID there and its own EntryId in +4.
        /// Example: three fields at startRowIndex 42 fill columns 8 to 10, and the returned range
        /// covers rows 42 to 47.
        /// </summary>
        private IXLRange SetMultipleRecordsGroupSectionOfPageTypeTemplate(AlveNia.Models.ContractFieldGroupModels.FieldGroupViewModel grpMultiple, int startRowIndex)
        {
            TemplateWorksheet.Cell(startRowIndex, 8).Value = grpMultiple.FieldGroupName;
            TemplateWorksheet.Cell(startRowIndex, 8).Style.Font.Bold = true;
            TemplateWorksheet.Cell(startRowIndex + 1, 8).Value = grpMultiple.EntryId;

            int fieldCounter = 0;
            IEnumerable<AlveNia.Models.ContractFieldGroupModels.ContractFieldViewModel> orderedFields = null;
            // Fields are sorted by DisplayOrder only when every field has one. If even one is
            // missing, the whole group falls back to alphabetical order by FieldName, so a single
            // unset order changes the column order of every field.
            if (grpMultiple.Fields.Any(y => !y.DisplayOrder.HasValue))
                orderedFields = grpMultiple.Fields.OrderBy(x => x.FieldName);
            else
                orderedFields = grpMultiple.Fields.OrderBy(x => x.DisplayOrder);

            foreach (var fld in orderedFields)
            {
                if (fld.AssociatedToFieldID == 0)
                    TemplateWorksheet.Cell(startRowIndex + 2, 8 + fieldCounter).Value = fld.EntryId;
                else
                {
                    TemplateWorksheet.Cell(startRowIndex + 2, 8 + fieldCounter).Value = fld.AssociatedToFieldID;
                    TemplateWorksheet.Cell(startRowIndex + 3, 8 + fieldCounter).Value = fld.LinkedEntityID;
                    TemplateWorksheet.Cell(startRowIndex + 4, 8 + fieldCounter).Value = fld.EntryId;
                }
                TemplateWorksheet.Cell(startRowIndex + 5, 8 + fieldCounter).Value = fld.FieldName;
                fieldCounter++;
            }
            // fieldCounter now equals the number of fields, so the bold range runs from column 8
            // to the last field's column.
            TemplateWorksheet.Row(startRowIndex + 5).Cells(8, 8 + fieldCounter - 1).Style.Font.Bold = true;

            return TemplateWorksheet.Range(startRowIndex, 8, startRowIndex + 5, 8 + fieldCounter - 1);
        }

        /// <summary>
        /// Writes one single-record group vertically in columns 2 to 5, leaving column 6 for the
        /// values. The group ID goes in column 2 and the bold name in column 5 of startRowIndex.
        /// Each field then gets a row below that: its key in column 2, optional linked entity ID in
        /// 3, the further ID in 4 and its name in 5. The returned range ends one row past the last
        /// field. With three fields at row 11 it ends at the blank row 15, which the second
        /// constructor reads as the end of the group.
        /// </summary>
        private IXLRange SetSingleRecordsGroupSectionOfPageTypeTemplate(AlveNia.Models.ContractFieldGroupModels.FieldGroupViewModel grpMultiple, int startRowIndex)
        {
            TemplateWorksheet.Cell(startRowIndex, 2).Value = grpMultiple.EntryId;
            TemplateWorksheet.Cell(startRowIndex, 5).Value = grpMultiple.FieldGroupName;
            TemplateWorksheet.Cell(startRowIndex, 5).Style.Font.Bold = true;

            int fieldCounter = 0;
            IEnumerable<AlveNia.Models.ContractFieldGroupModels.ContractFieldViewModel> orderedFields = null;
            if (grpMultiple.Fields.Any(y => !y.DisplayOrder.HasValue))
                orderedFields = grpMultiple.Fields.OrderBy(x => x.FieldName);
            else
                orderedFields = grpMultiple.Fields.OrderBy(x => x.DisplayOrder);

            foreach (var fld in orderedFields)
            {
                if (fld.AssociatedToFieldID == 0)
                    TemplateWorksheet.Cell(startRowIndex + 1 + fieldCounter, 2).Value = fld.EntryId;
                else
                {
                    TemplateWorksheet.Cell(startRowIndex + 1 + fieldCounter, 2).Value = fld.AssociatedToFieldID;
                    TemplateWorksheet.Cell(startRowIndex + 1 + fieldCounter, 3).Value = fld.LinkedEntityID;
                    TemplateWorksheet.Cell(startRowIndex + 1 + fieldCounter, 4).Value = fld.EntryId;
                }
                TemplateWorksheet.Cell(startRowIndex + 1 + fieldCounter, 5).Value = fld.FieldName;
                fieldCounter++;
            }

            return TemplateWorksheet.Range(startRowIndex, 2, startRowIndex + 1 + fieldCounter, 6);
        }

        /// <summary>
        /// Writes the general-property keys -100 to -108 in column 2, rows 1 to 9, each with its
        /// caption in column 5; only the -100 caption is bold. The returned range ends at row 9,
        /// which the constructor takes as propertiesEndRow.
        /// </summary>
        private IXLRange InitPageTypeTemplatePropertiesSection()
        {
            int curRow = 1;
            TemplateWorksheet.Cell(curRow, 2).Value = -100;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.Contract_properties_general;
            TemplateWorksheet.Cell(curRow, 5).Style.Font.Bold = true;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -101;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.SystemID;
            // Only this cell gets a number format. Format "0" shows the system ID as a whole
            // number with no decimals or separators.
            TemplateWorksheet.Cell(curRow, 7).Style.NumberFormat.Format = "0";
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -102;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.Contract_ParentContract;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -103;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.ContactTitle;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -104;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.Contract_Description;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -105;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.ContractType;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -106;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.ContractStatus;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -107;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.DateCreated;
            curRow++;
            TemplateWorksheet.Cell(curRow, 2).Value = -108;
            TemplateWorksheet.Cell(curRow, 5).Value = ValriBex.RscFieldNames.UpdateDate;

            return TemplateWorksheet.Range(1, 1, curRow, 5);
        }

        /// <summary>
        /// Builds a new template sheet for the given items. getCommonItemTypesAndGroups supplies
        /// the field groups as Item1 and the item types as Item2. Each optional block is written
        /// only when at least one item type has its View, Summary or Edit visibility flag equal to
        /// 1. The related-items block is always written.
        /// </summary>
        public ExcelPageTypeTemplateWrapper(List<long> listItemIDs, TopContractsBLBase.InfoPipe infoPipe, XLWorkbook workbook) : base(infoPipe)
        {
            TemplateWorksheet = workbook.AddWorksheet("ReportTemplate-Paged");
            // Mirrors the text direction of the current thread's culture, so a right-to-left
            // culture gets a right-to-left sheet.
            TemplateWorksheet.RightToLeft = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.IsRightToLeft;
            var typesAndGroups = getCommonItemTypesAndGroups(listItemIDs);
            var fieldGroups = typesAndGroups.Item1;
            var itemTypes = typesAndGroups.Item2;

            // When no item type shows properties, only the -100 marker is written at (1, 2), and
            // propertiesEndRow stays 1. The parsing constructor still needs that cell to locate
            // the vertical ID column.
            int propertiesEndRow = 1;
            if (itemTypes.Any(itm => itm.IsVisibleViewProperty == 1 || itm.IsVisibleSummaryProperty == 1 || itm.IsVisibleEditProperty == 1))
                propertiesEndRow = InitPageTypeTemplatePropertiesSection().LastCell().Address.RowNumber;
            else
                TemplateWorksheet.Cell(1, 2).Value = -100;

            if (itemTypes.Any(itm => itm.IsVisibleViewEvent == 1 || itm.IsVisibleSummaryEvent == 1 || itm.IsVisibleEditEvent == 1))
                SetEventsSectionOfPageTypeTemplate();
            if (itemTypes.Any(itm => itm.IsVisibleViewAlert == 1 || itm.IsVisibleSummaryAlert == 1 || itm.IsVisibleEditAlert == 1))
                SetAlertsSectionOfPageTypeTemplate();
            if (itemTypes.Any(itm => itm.IsVisibleViewAuthorization == 1 || itm.IsVisibleSummaryAuthorization == 1 || itm.IsVisibleEditAuthorization == 1))
                SetUsersSectionOfPageTypeTemplate();
            if (itemTypes.Any(itm => itm.IsVisibleViewDocument == 1 || itm.IsVisibleSummaryDocument == 1 || itm.IsVisibleEditDocument == 1))
                SetDocumentsSectionOfPageTypeTemplate();
            int relatedEndRow = SetRelatedItemsSectionOfPageTypeTemplate().LastCell().Address.RowNumber;

            // Single-record groups are stacked from two rows below the properties, in name order.
            // Each call returns a range ending on the blank row after its group, and the increment
            // steps past that row. Groups are therefore separated by exactly one blank row; with
            // properties ending at row 9, the first group starts at row 11.
            int curRow = propertiesEndRow + 1;
            foreach (var grp in fieldGroups.Where(x => x.SingleRecord).OrderBy(y => y.FieldGroupName))
            {
                curRow++;
                curRow = SetSingleRecordsGroupSectionOfPageTypeTemplate(grp, curRow).LastCell().Address.RowNumber;
            }

            // Multiple-record groups start right below the related-items block, at row 42 in this
            // layout, and are spaced eight rows apart. A group's range ends five rows after its
            // start, and the added 2 plus the increment make three more. The second constructor
            // depends on this spacing, because it steps eight rows to find the next group.
            curRow = relatedEndRow;
            foreach (var grp in fieldGroups.Where(x => !x.SingleRecord).OrderBy(y => y.FieldGroupName))
            {
                curRow++;
                curRow = SetMultipleRecordsGroupSectionOfPageTypeTemplate(grp, curRow).LastCell().Address.RowNumber;
                curRow += 2;
            }

            TemplateWorksheet.Columns().AdjustToContents();
        }

        /// <summary>
        /// Parses an existing template sheet. Every position is derived from the cell holding
        /// "-100": its column is the vertical ID column, the next three columns hold linked entity
        /// IDs, catalog IDs and field names, the data column is four to its right, and the
        /// horizontal block is six to its right. Any exception is caught and kept in
        /// ProcessException, and keysAvailable is then not set to true here. That includes a
        /// missing start cell, an unparsable key or a repeated group ID.
        /// </summary>
        public ExcelPageTypeTemplateWrapper(IXLWorksheet worksheet, string appRootUrl, TopContractsBLBase.InfoPipe infoPipe) : base(appRootUrl, infoPipe)
        {
            try
            {
                TemplateWorksheet = worksheet;
                // The scan area runs from A1 to the last used column and last used row, so the
                // "-100" cell may sit anywhere in the used part of the sheet.
                string lastColumnLetter = worksheet.LastColumnUsed().RangeAddress.FirstAddress.ColumnLetter;
                int lastRowNumber = worksheet.LastRowUsed().RowNumber();
                IXLCells templateCells = worksheet.Cells("A1:" + lastColumnLetter + lastRowNumber.ToString());

                // Keys are compared as cell text through GetString, so every key below is looked
                // up by its string form.
                IXLCell startCell = templateCells.FirstOrDefault(x => x.GetString() == "-100");
                if (startCell == null)
                    throw new BelneVio.ExceptionDataReportingReportingStartCellMissingFromTemplate();

                PropertiesSectionStartRow = startCell.Address.RowNumber;
                VerticalIDsColumn = startCell.Address.ColumnNumber;
                CatalogFieldIdsColumn = VerticalIDsColumn + 2;
                FieldNamesColumn = VerticalIDsColumn + 3;
                VarticalDataStartColumn = VerticalIDsColumn + 4;
                // TemplateVerticalEndRow is the last used row of the vertical ID column, and
                // TemplateHorizontalEndRow is the last used row of the horizontal block column
                // (VerticalIDsColumn + 6). TemplateHorizontalEndColumn may grow later, when the
                // horizontal group fields are read.
                TemplateVerticalEndRow = worksheet.Column(VerticalIDsColumn).LastCellUsed().Address.RowNumber;
                TemplateHorizontalEndColumn = templateCells.Last().Address.ColumnNumber;
                TemplateHorizontalEndRow = worksheet.Column(VerticalIDsColumn + 6).LastCellUsed().Address.RowNumber;
                // The properties section ends on the row before the first blank ID cell below the
                // start cell. The range reaches one row past TemplateVerticalEndRow, so a blank
                // cell always exists and First cannot fail. In the generated layout the first
                // blank is row 10, which gives PropertiesSectionEndRow 9.
                PropertiesSectionEndRow = worksheet.Range(PropertiesSectionStartRow, VerticalIDsColumn, TemplateVerticalEndRow + 1, VerticalIDsColumn).Cells()
                    .First(x => string.IsNullOrWhiteSpace(x.GetString())).Address.RowNumber - 1;

                // findKeyCell returns the first cell whose text equals the key, or null.
                // findKeyColumn searches one row and returns that cell's column. findPropertyRow
                // searches the vertical ID column and returns the row. A missing key yields null,
                // which leaves the matching optional property null.
                Func<IXLCells, string, IXLCell> findKeyCell = (cells, key) => cells.FirstOrDefault(x => x.GetString() == key);
                Func<int, string, int?> findKeyColumn = (row, key) =>
                {
                    IXLCell keyCell = findKeyCell(worksheet.Row(row).Cells(), key);
                    return keyCell == null ? (int?)null : keyCell.Address.ColumnNumber;
                };
                Func<string, int?> findPropertyRow = key =>
                {
                    IXLCell keyCell = findKeyCell(worksheet.Column(VerticalIDsColumn).Cells(), key);
                    return keyCell == null ? (int?)null : keyCell.Address.RowNumber;
                };

                // constant sections
                IXLCell sectionCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-200");
                // A constant section exists only if its key appears in the horizontal block
                // column. Its end column is the last used cell of the next row, which holds its
                // column keys. In the generated layout -200 sits at row 3 with keys across row 4
                // up to column 11, so EventsSectionEndColumn is 11.
                if (sectionCell != null)
                {
                    EventsSectionStartRow = sectionCell.Address.RowNumber;
                    EventsSectionEndColumn = worksheet.Row((int)EventsSectionStartRow + 1).LastCellUsed().Address.ColumnNumber;
                }
                sectionCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-300");
                if (sectionCell != null)
                {
                    AlertsSectionStartRow = sectionCell.Address.RowNumber;
                    AlertsSectionEndColumn = worksheet.Row((int)AlertsSectionStartRow + 1).LastCellUsed().Address.ColumnNumber;
                }
                sectionCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-400");
                if (sectionCell != null)
                {
                    UsersSectionStartRow = sectionCell.Address.RowNumber;
                    UsersSectionEndColumn = worksheet.Row((int)UsersSectionStartRow + 1).LastCellUsed().Address.ColumnNumber;
                }
                sectionCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-500");
                if (sectionCell != null)
                {
                    DocumentsSectionStartRow = sectionCell.Address.RowNumber;
                    DocumentsSectionEndColumn = worksheet.Row((int)DocumentsSectionStartRow + 1).LastCellUsed().Address.ColumnNumber;
                }
                // The related section may be marked by -600 (first level only) or -650 (all
                // levels). If both are present, the -600 cell is used, because the all-levels
                // branch runs only when firstLevelCell is null.
                IXLCell firstLevelCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-600");
                IXLCell allLevelsCell = findKeyCell(worksheet.Column(VerticalIDsColumn + 6).Cells(), "-650");
                if (firstLevelCell != null || allLevelsCell != null)
                {
                    if (firstLevelCell == null)
                    {
                        RelatedSectionStartRow = allLevelsCell.Address.RowNumber;
                        RelatedItemsStructure = RelatedItemsStructureType.AllLevels;
                    }
                    else
                    {
                        RelatedSectionStartRow = firstLevelCell.Address.RowNumber;
                        RelatedItemsStructure = RelatedItemsStructureType.FirstLevelOnly;
                    }
                    RelatedSectionEndColumn = worksheet.Row((int)RelatedSectionStartRow + 1).LastCellUsed().Address.ColumnNumber;
                }

                // general properties
                ItemIdRow = findPropertyRow("-101");
                // Each general-property row is optional, ItemIdRow included. A key missing from
                // the ID column leaves its row null, and SetPropertiesData then skips that
                // property.
                ParentRow = findPropertyRow("-102");
                ItemTitleRow = findPropertyRow("-103");
                ItemDescriptionRow = findPropertyRow("-104");
                ItemTypeRow = findPropertyRow("-105");
                StatusRow = findPropertyRow("-106");
                DateCreatedRow = findPropertyRow("-107");
                DateChangedRow = findPropertyRow("-108");

                // Column keys sit in the row right after each section key. Each lookup is
                // independent, so a template may drop or reorder columns, and only the keys found
                // are filled later.
                if (EventsSectionStartRow != null)
                {
                    int keysRow = (int)EventsSectionStartRow + 1;
                    EventTypeColumn = findKeyColumn(keysRow, "-201");
                    EventNameColumn = findKeyColumn(keysRow, "-202");
                    EventDescriptionColumn = findKeyColumn(keysRow, "-203");
                    EventDateColumn = findKeyColumn(keysRow, "-204");
                }
                if (AlertsSectionStartRow != null)
                {
                    int keysRow = (int)AlertsSectionStartRow + 1;
                    AlertEventColumn = findKeyColumn(keysRow, "-301");
                    AlertDescriptionColumn = findKeyColumn(keysRow, "-305");
                    MessageTypeColumn = findKeyColumn(keysRow, "-302");
                    AlertDateColumn = findKeyColumn(keysRow, "-303");
                    AlertRecipientsColumn = findKeyColumn(keysRow, "-304");
                }
                if (UsersSectionStartRow != null)
                {
                    int keysRow = (int)UsersSectionStartRow + 1;
                    UserFullnameColumn = findKeyColumn(keysRow, "-401");
                    UserRoleColumn = findKeyColumn(keysRow, "-402");
                }
                if (DocumentsSectionStartRow != null)
                {
                    int keysRow = (int)DocumentsSectionStartRow + 1;
                    DocumentsNameColumn = findKeyColumn(keysRow, "-501");
                    DocumentsDecriptionColumn = findKeyColumn(keysRow, "-502");
                    DocumentsFileColumn = findKeyColumn(keysRow, "-503");
                }
                if (RelatedSectionStartRow != null)
                {
                    int keysRow = (int)RelatedSectionStartRow + 1;
                    RelatedCategoryColumn = findKeyColumn(keysRow, "-601");
                    RelatedLinkTypeColumn = findKeyColumn(keysRow, "-602");
                    RelatedIdColumn = findKeyColumn(keysRow, "-603");
                    RelatedNameColumn = findKeyColumn(keysRow, "-604");
                    RelatedDescriptionColumn = findKeyColumn(keysRow, "-605");
                    RelatedItemTypeColumn = findKeyColumn(keysRow, "-606");
                    RelatedStatusColumn = findKeyColumn(keysRow, "-607");
                }

                // single record groups, stacked vertically below the properties section
                if (TemplateVerticalEndRow > PropertiesSectionEndRow)
                {
                    // The first group is the first non-blank ID cell at least two rows below the
                    // properties, which skips the blank separator row. First cannot fail here: row
                    // PropertiesSectionEndRow + 1 is blank by definition, so any used row beyond
                    // it lies at PropertiesSectionEndRow + 2 or later. VerticalGroupSections is
                    // therefore always created in this branch.
                    IXLCell groupCell = worksheet.Range(PropertiesSectionEndRow + 2, VerticalIDsColumn, TemplateVerticalEndRow + 2, VerticalIDsColumn).Cells()
                        .First(x => !string.IsNullOrWhiteSpace(x.GetString()));
                    while (groupCell != null)
                    {
                        var pageGroup = new ExcelPageTypeTemplateGroup();
                        pageGroup.StartRow = groupCell.Address.RowNumber;
                        pageGroup.FieldRows = new Dictionary<ExcelTemplateField, int>();
                        if (VerticalGroupSections == null)
                            VerticalGroupSections = new Dictionary<long, ExcelPageTypeTemplateGroup>();
                        // The group ID cell becomes the dictionary key. A non-numeric ID makes
                        // int.Parse throw and a repeated ID makes Add throw; either is caught into
                        // ProcessException.
                        VerticalGroupSections.Add(int.Parse(groupCell.GetString()), pageGroup);

                        // A group ends at its first blank ID cell, and the next group is the next
                        // non-blank cell after it. Both search ranges extend two rows past
                        // TemplateVerticalEndRow, so the blank is always found, and the loop ends
                        // when no further group exists.
                        IXLCell groupEndCell = worksheet.Range(groupCell.Address.RowNumber + 1, VerticalIDsColumn, TemplateVerticalEndRow + 2, VerticalIDsColumn).Cells()
                            .First(x => string.IsNullOrWhiteSpace(x.GetString()));
                        groupCell = worksheet.Range(groupEndCell.Address.RowNumber + 1, VerticalIDsColumn, TemplateVerticalEndRow + 2, VerticalIDsColumn).Cells()
                            .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.GetString()));
                    }

                    // A second pass fills each group's field rows. EndRow is the row before the
                    // first blank below the group cell; a group at row 11 with fields in rows 12
                    // to 14 gets EndRow 14. Every row in between must hold a numeric field key.
                    // The linked entity and catalog columns may be empty, and those values then
                    // stay null on the field.
                    foreach (var section in VerticalGroupSections)
                    {
                        section.Value.EndRow = worksheet.Range(section.Value.StartRow, VerticalIDsColumn, TemplateVerticalEndRow + 2, VerticalIDsColumn).Cells()
                            .First(x => string.IsNullOrWhiteSpace(x.GetString())).Address.RowNumber - 1;
                        for (int row = section.Value.StartRow + 1; row <= section.Value.EndRow; row++)
                        {
                            var field = new ExcelTemplateField();
                            field.FieldID = int.Parse(worksheet.Cell(row, VerticalIDsColumn).GetString());
                            if (!string.IsNullOrWhiteSpace(worksheet.Cell(row, VerticalIDsColumn + 1).GetString()))
                                field.LinkedEntityID = int.Parse(worksheet.Cell(row, VerticalIDsColumn + 1).GetString());
                            if (!string.IsNullOrWhiteSpace(worksheet.Cell(row, VerticalIDsColumn + 2).GetString()))
                                field.CatalogFieldID = int.Parse(worksheet.Cell(row, VerticalIDsColumn + 2).GetString());
                            section.Value.FieldRows.Add(field, row);
                        }
                    }
                }

                // multiple record groups, below the constant sections
                int[] sectionHeaderRows = new int[]
                {
                    (EventsSectionStartRow + 5) ?? 0,
                    (AlertsSectionStartRow + 5) ?? 0,
                    (DocumentsSectionStartRow + 5) ?? 0,
                    (UsersSectionStartRow + 5) ?? 0,
                    (RelatedSectionStartRow + 5) ?? 0
                };
                // Each entry is the first data row of a section (its key row + 5), or 0 when the
                // section is absent. The largest entry marks the lowest constant section. In the
                // generated layout this is row 40, from the related section, so groups are
                // searched for from row 42.
                int lastSectionHeaderRow = sectionHeaderRows.Max();
                // Horizontal groups are searched for only when the used area reaches beyond
                // VerticalIDsColumn + 5, that is, into the horizontal block column.
                if (TemplateHorizontalEndColumn > VerticalIDsColumn + 5)
                {
                    // The first non-blank cell in the block column, at least two rows below that
                    // data row, is the first group's name cell. The scan runs four rows past the
                    // last used row.
                    IXLCell groupCell = worksheet.Range(lastSectionHeaderRow + 2, VerticalIDsColumn + 6, templateCells.Last().Address.RowNumber + 4, VerticalIDsColumn + 6).Cells()
                        .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.GetString()));
                    while (groupCell != null)
                    {
                        var tableGroup = new ExcelTableTypeTemplateGroup();
                        tableGroup.StartRow = groupCell.Address.RowNumber;
                        tableGroup.StartColumn = groupCell.Address.ColumnNumber;
                        tableGroup.FieldColumns = new Dictionary<ExcelTemplateField, int>();
                        if (HorizontalGroupSections == null)
                            HorizontalGroupSections = new Dictionary<long, ExcelTableTypeTemplateGroup>();
                        // The group's key is the ID in the row below the name cell, not the name
                        // itself; a bad or repeated ID throws and is caught like the vertical
                        // keys. The next group is searched for from eight rows below this one,
                        // which matches the spacing the first constructor writes.
                        HorizontalGroupSections.Add(int.Parse(worksheet.Cell(tableGroup.StartRow + 1, tableGroup.StartColumn).GetString()), tableGroup);

                        groupCell = worksheet.Range(groupCell.Address.RowNumber + 8, VerticalIDsColumn + 6, templateCells.Last().Address.RowNumber + 4, VerticalIDsColumn + 6).Cells()
                            .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.GetString()));
                    }

                    if (HorizontalGroupSections != null)
                        foreach (var section in HorizontalGroupSections)
                        {
                            // A group's fields are the used columns of its field-key row (StartRow
                            // + 2), from its start column to that row's last used cell. Linked
                            // entity IDs and catalog values are read from rows +3 and +4 when
                            // present. TemplateHorizontalEndColumn grows to the widest group, so
                            // later row inserts and deletes span every group's columns.
                            section.Value.EndColumn = worksheet.Row(section.Value.StartRow + 2).LastCellUsed().Address.ColumnNumber;
                            for (int col = section.Value.StartColumn; col <= section.Value.EndColumn; col++)
                            {
                                var field = new ExcelTemplateField();
                                field.FieldID = int.Parse(worksheet.Cell(section.Value.StartRow + 2, col).GetString());
                                if (!string.IsNullOrWhiteSpace(worksheet.Cell(section.Value.StartRow + 3, col).GetString()))
                                    field.LinkedEntityID = int.Parse(worksheet.Cell(section.Value.StartRow + 3, col).GetString());
                                if (!string.IsNullOrWhiteSpace(worksheet.Cell(section.Value.StartRow + 4, col).GetString()))
                                    field.CatalogFieldID = int.Parse(worksheet.Cell(section.Value.StartRow + 4, col).GetString());
                                section.Value.FieldColumns.Add(field, col);
                                TemplateHorizontalEndColumn = Math.Max(TemplateHorizontalEndColumn, col);
                            }
                        }
                }

                // Reached only when every step above succeeded; the Set and Remove methods require
                // this flag.
                keysAvailable = true;
            }
            catch (Exception ex)
            {
                // The exception is kept here instead of propagating, so construction itself does
                // not fail, and keysAvailable is not set to true by this constructor.
                ProcessException = ex;
            }
        }

        /// <summary>
        /// Only drops this object's reference to the worksheet; nothing is removed from the
        /// workbook.
        /// </summary>
        ~ExcelPageTypeTemplateWrapper()
        {
            TemplateWorksheet = null;
        }

        /// <summary>
        /// Gets or sets groups of fields associated with each group of a page-type template, along with the row on which that group starts and the row on which it ends (arranged vertically in the worksheet).
        /// </summary>
        public Dictionary<long, ExcelPageTypeTemplateGroup> VerticalGroupSections { get; private set; }
        /// <summary>
        /// Gets or sets groups of fields associated with each group of a table-type template, along with the column on which that group starts and the column on which it ends (arranged horizontally in the worksheet).
        /// </summary>
        public Dictionary<long, ExcelTableTypeTemplateGroup> HorizontalGroupSections { get; private set; }
        /// <summary>
        /// Gets or sets the vertical column on which the vertical template keys exist. The vertical keys are numeric.
        /// </summary>
        public int VerticalIDsColumn { get; private set; }
        public int __not_required_LinkedEntitiesIdsRow { get; private set; }
        /// <summary>
        /// Gets or sets the column on which catalog field IDs exist in the template. Catalog field IDs are numeric, and parallel to the field IDs.
        /// </summary>
        public int CatalogFieldIdsColumn { get; private set; }
        /// <summary>
        /// Gets or sets the column on which names of fields exist in the template.
        /// </summary>
        public int FieldNamesColumn { get; private set; }
        /// <summary>
        /// Gets or sets the column on which the vertical or horizontal data of items starts. In vertical templates, the data is parallel to the vertical keys. In horizontal templates, the data is continued on rows parallel to the horizontal keys, where the horizontal keys are the ItemIDs, but the continuation of the data may begin on different columns for each item ID.
        /// </summary>
        public int VarticalDataStartColumn { get; private set; }
        /// <summary>
        /// Not supported, always returns 0.
        /// </summary>
        public int HorizontalDataStartColumn { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Status field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? StatusRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Date Changed field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? DateChangedRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Date Created field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? DateCreatedRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Item Type field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? ItemTypeRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Item Description field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? ItemDescriptionRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Contract (Title) field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? ItemTitleRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Parent Contract field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? ParentRow { get; private set; }
        /// <summary>
        /// Gets or sets the row associated with the Item ID field in a required-type page template. Returns null if the page template has no such row.
        /// </summary>
        public int? ItemIdRow { get; private set; }
        /// <summary>
        /// Gets or sets the maximum column index used by the template.
        /// </summary>
        public int TemplateHorizontalEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the properties section in a page-type template.
        /// </summary>
        public int PropertiesSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last row occupied by the properties section in a page-type template.
        /// </summary>
        public int PropertiesSectionEndRow { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the events section in a page-type template.
        /// </summary>
        public int? EventsSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last column occupied by the events section in a page-type template.
        /// </summary>
        public int? EventsSectionEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the alerts section in a page-type template.
        /// </summary>
        public int? AlertsSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last column occupied by the alerts section in a page-type template.
        /// </summary>
        public int? AlertsSectionEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the users/collaborators section in a page-type template.
        /// </summary>
        public int? UsersSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last column occupied by the users/collaborators  section in a page-type template.
        /// </summary>
        public int? UsersSectionEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the documents section in a page-type template.
        /// </summary>
        public int? DocumentsSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last column occupied by the documents section in a page-type template.
        /// </summary>
        public int? DocumentsSectionEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the first row occupied by the related items section in a page-type template.
        /// </summary>
        public int? RelatedSectionStartRow { get; private set; }
        /// <summary>
        /// Gets or sets the last column occupied by the related items section in a page-type template.
        /// </summary>
        public int? RelatedSectionEndColumn { get; private set; }
        /// <summary>
        /// Gets or sets the last row index where vertical keys exist in the template.
        /// </summary>
        public int TemplateVerticalEndRow { get; private set; }
        /// <summary>
        /// Gets or sets the last row index used by the horizontally arranged sections of the template.
        /// </summary>
        public int TemplateHorizontalEndRow { get; private set; }
        public int? _________GroupHeadersRow { get; private set; }


        /// <summary>
        /// Corrects the stored start rows after a section grew or shrank. Each fill method passes
        /// the rows it wrote and, after deleting its spare row, leaves a net change of linesAdded -
        /// 1: three records push lower sections down two rows, none pulls them up one. Only
        /// constant sections and horizontal groups that start below modifiedSectionStartRow move,
        /// while TemplateHorizontalEndRow always moves. Vertical rows are not adjusted; the fill
        /// methods insert and delete only across columns VerticalIDsColumn + 6 to
        /// TemplateHorizontalEndColumn.
        /// </summary>
        private void moveSectionsDown(int linesAdded, int modifiedSectionStartRow)
        {
            if (EventsSectionStartRow > modifiedSectionStartRow && EventsSectionStartRow.HasValue)
                EventsSectionStartRow = EventsSectionStartRow + (linesAdded - 1);
            if (AlertsSectionStartRow > modifiedSectionStartRow && AlertsSectionStartRow.HasValue)
                AlertsSectionStartRow = AlertsSectionStartRow + (linesAdded - 1);
            if (UsersSectionStartRow > modifiedSectionStartRow && UsersSectionStartRow.HasValue)
                UsersSectionStartRow = UsersSectionStartRow + (linesAdded - 1);
            if (DocumentsSectionStartRow > modifiedSectionStartRow && DocumentsSectionStartRow.HasValue)
                DocumentsSectionStartRow = DocumentsSectionStartRow + (linesAdded - 1);
            if (RelatedSectionStartRow > modifiedSectionStartRow && RelatedSectionStartRow.HasValue)
                RelatedSectionStartRow = RelatedSectionStartRow + (linesAdded - 1);
            if (HorizontalGroupSections != null)
                foreach (var gr in HorizontalGroupSections)
                    if (gr.Value.StartRow > modifiedSectionStartRow)
                        gr.Value.StartRow += linesAdded - 1;
            TemplateHorizontalEndRow += linesAdded - 1;
        }

        /// <summary>
        /// Writes the contract's general properties into the data column, VerticalIDsColumn + 4, on
        /// whichever property rows the template has. The title links to the contract's view page
        /// under AppRootUrl. When ParentContractID is not 0, the parent's name, fetched through a
        /// new ContractService, links to the parent's view page. Type and status captions are
        /// looked up by ID in itemTypeAndCategoryModels and statusModels.
        /// </summary>
        public void SetPropertiesData(AlveNia.Contract objContract)
        {
            // Every fill method starts with this guard. The template must have been parsed
            // successfully and not yet stripped by RemoveKeysAngGroups, and a stored parsing
            // exception is rethrown as is.
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            IXLCell rg = null;
            if (ItemIdRow != null)
                //"Contract ID"
                TemplateWorksheet.Cell((int)ItemIdRow, VerticalIDsColumn + 4).Value = objContract.ID; 

            if (ParentRow != null && objContract.Properties.ParentContractID != 0)
            {
                rg = TemplateWorksheet.Cell((int)ParentRow, VerticalIDsColumn + 4);
                rg.Value = new AlbeRio.ContractService().GetItemNameByID(objContract.Properties.ParentContractID);
                //"Parent Contract");
                rg.Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + objContract.Properties.ParentContractID);
            }
            if (ItemTitleRow != null)
            {
                rg = TemplateWorksheet.Cell((int)ItemTitleRow, VerticalIDsColumn + 4);
                rg.Value = objContract.Properties.Name; //"Contract Title"
                rg.Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + objContract.Properties.ContractID);
            }
            if (ItemDescriptionRow != null && objContract.Properties.Description != null)
                TemplateWorksheet.Cell((int)ItemDescriptionRow, VerticalIDsColumn + 4).Value = objContract.Properties.Description; //"Description"
            if (ItemTypeRow != null)
                TemplateWorksheet.Cell((int)ItemTypeRow, VerticalIDsColumn + 4).Value = itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == objContract.Properties.ContractTypeID).DescShort; //"Contract Type"
            if (StatusRow != null)
                TemplateWorksheet.Cell((int)StatusRow, VerticalIDsColumn + 4).Value = statusModels.FirstOrDefault(x => x.ID == objContract.Properties.StatusID).ShortDescription; //"Status"

            // The creation date is written only when present, while the change date is written
            // unconditionally. Both cells are typed as DateTime.
            if (DateCreatedRow != null)
                if (objContract.Properties.DateCreated != null)
                {
                    TemplateWorksheet.Cell((int)DateCreatedRow, VerticalIDsColumn + 4).Value =  objContract.Properties.DateCreated.Value; //"Created On"
                    TemplateWorksheet.Cell((int)DateCreatedRow, VerticalIDsColumn + 4).DataType = XLDataType.DateTime;
                }
            if (DateChangedRow != null)
            {
                TemplateWorksheet.Cell((int)DateChangedRow, VerticalIDsColumn + 4).Value = objContract.Properties.UpdateDate; //"Changed On");
                TemplateWorksheet.Cell((int)DateChangedRow, VerticalIDsColumn + 4).DataType = XLDataType.DateTime;
            }

        }

        /// <summary>
        /// Fills the events table with one row per activity, starting five rows below the events
        /// key, just under the header row. Each iteration inserts a blank row beneath the current
        /// row and writes into the current row, so one spare blank row always stays below; the
        /// spare is deleted after the loop. Example: two activities starting at row 8 fill rows 8
        /// and 9, the spare row 10 is deleted, and lower sections shift down by one. With no
        /// activities, the template's empty row 8 itself is deleted.
        /// </summary>
        public void SetEventsData(AlveNia.Contract objItem)
        {
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (EventsSectionStartRow != null)
            {
                int curRow, startRow;
                curRow = startRow = (int)EventsSectionStartRow + 5;
                if (objItem.ContractActivities != null && objItem.ContractActivities.Count() > 0)
                {
                    foreach (var eve in objItem.ContractActivities)
                    {
                        TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                        if (EventTypeColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)EventTypeColumn).Value = eventTypesModels.FirstOrDefault(x => x.ID == eve.EventTypeID).ShortDescription; // "Event Type");
                        if (EventNameColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)EventNameColumn).Value = eve.ActivityName; // "Event Name");
                        if (EventDescriptionColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)EventDescriptionColumn).Value = eve.ActivityDescription; // "Description");
                        if (EventDateColumn != null)
                        {
                            // Dates are formatted with the current culture's short date pattern.
                            TemplateWorksheet.Cell(curRow, (int)EventDateColumn).Value = eve.ActivityStart; // "Date");
                            TemplateWorksheet.Cell(curRow, (int)EventDateColumn).Style.DateFormat.Format = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                        }
                        curRow++;
                    }
                }

                // curRow points at the spare blank row here; deleting it with ShiftCellsUp pulls
                // the rest of the block up by one row.
                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                moveSectionsDown(curRow - startRow, (int)EventsSectionStartRow);
            }
        }

        /// <summary>
        /// Fills the alerts table with one row per alert, plus extra rows when an alert has several
        /// recipients. The first recipient shares the alert's row, and each further recipient gets
        /// a newly inserted row with the other columns left empty. Example: an alert with three
        /// recipients starting at row 16 fills rows 16 to 18 and leaves curRow at 19, the spare
        /// row.
        /// </summary>
        public void SetAlertsData(AlveNia.Contract objItem)
        {
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (AlertsSectionStartRow != null)
            {
                int curRow, startRow;
                curRow = startRow = (int)AlertsSectionStartRow + 5;
                if (objItem.ContractTodos != null && objItem.ContractTodos.Count() > 0)
                {
                    foreach (var alert in objItem.ContractTodos)
                    {
                        TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                        // The event column shows the name of the linked activity when ActivityID
                        // matches one of the contract's activities, and the alert's own title
                        // otherwise.
                        if (AlertEventColumn != null)
                            if (alert.ActivityID != null && objItem.ContractActivities != null && objItem.ContractActivities.Any(act => act.EntryId == alert.ActivityID))
                                TemplateWorksheet.Cell(curRow, (int)AlertEventColumn).Value = objItem.ContractActivities.First(act => act.EntryId == (long)alert.ActivityID).ActivityName;
                            else
                                TemplateWorksheet.Cell(curRow, (int)AlertEventColumn).Value = alert.AlertTitle;
                        if (AlertDescriptionColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)AlertDescriptionColumn).Value = alert.AlertDescription;
                        // Message type names are fetched from a new MessageTypeService on every
                        // alert row and matched by MsgTypeID.
                        if (MessageTypeColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)MessageTypeColumn).Value = new AlbeRio.MessageTypeService().GetMessageTypeNames().FirstOrDefault(x => x.Key == alert.MsgTypeID).Value;
                        if (AlertDateColumn != null)
                        {
                            TemplateWorksheet.Cell(curRow, (int)AlertDateColumn).Value = alert.TodoDate;
                            TemplateWorksheet.Cell(curRow, (int)AlertDateColumn).Style.DateFormat.Format = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                        }

                        if (AlertRecipientsColumn != null)
                        {
                            foreach (var user in alert.ContractTodoRecipients)
                            {
                                // The first recipient reuses the row already inserted for the
                                // alert; each later recipient inserts another spare row before
                                // writing.
                                if (user != alert.ContractTodoRecipients.First())
                                    TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                                TemplateWorksheet.Cell(curRow, (int)AlertRecipientsColumn).Value = userFullNames.FirstOrDefault(u => u.Key == user.EntryId).Value;
                                curRow++;
                            }
                            // continue skips the curRow++ below, because the recipient loop has
                            // already moved curRow past every row it wrote. An alert with no
                            // recipients falls through and advances by one.
                            if (alert.ContractTodoRecipients.Any())
                                continue;
                        }
                        curRow++;
                    }
                }

                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                moveSectionsDown(curRow - startRow, (int)AlertsSectionStartRow);
            }
        }

        /// <summary>
        /// Fills the authorized-users table with one row per entry in ContractUsers: full names
        /// from userFullNames and role captions from roleModels. It uses the same
        /// insert-then-delete-spare pattern as SetEventsData. An empty ContractUsers list only
        /// deletes the template's blank data row, which shifts lower sections up by one.
        /// </summary>
        public void SetUsersData(AlveNia.Contract objItem)
        {
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (UsersSectionStartRow != null)
            {
                int curRow, startRow;
                curRow = startRow = (int)UsersSectionStartRow + 5;
                foreach (var user in objItem.ContractUsers)
                {
                    TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                    if (UserFullnameColumn != null)
                        TemplateWorksheet.Cell(curRow, (int)UserFullnameColumn).Value = userFullNames.FirstOrDefault(u => u.Key == user.EntryId).Value; //"Fullname"
                    if (UserRoleColumn != null)
                        TemplateWorksheet.Cell(curRow, (int)UserRoleColumn).Value = roleModels.FirstOrDefault(u => u.ID == user.RoleID).ShortDescription; //"User Role"
                    curRow++;
                }

                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                moveSectionsDown(curRow - startRow, (int)UsersSectionStartRow);
            }
        }

        /// <summary>
        /// Fills the documents table with one row per document. The name cell and the file cell
        /// both link to AppRootUrl + "Contract/DownloadFile?docID=" followed by the document's
        /// EntryId, and the file cell also shows that URL as its text.
        /// </summary>
        public void SetDocumentsData(AlveNia.Contract objItem)
        {
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (DocumentsSectionStartRow != null)
            {
                int curRow, startRow;
                curRow = startRow = (int)DocumentsSectionStartRow + 5;
                if (objItem.ContractDocs != null && objItem.ContractDocs.Count() > 0)
                {
                    foreach (var doc in objItem.ContractDocs)
                    {
                        TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                        if (DocumentsNameColumn != null)
                        {
                            TemplateWorksheet.Cell(curRow, (int)DocumentsNameColumn).Value = doc.DocName; // "Document Name");
                            TemplateWorksheet.Cell(curRow, (int)DocumentsNameColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/DownloadFile?docID=" + doc.EntryId);
                        }
                        if (DocumentsDecriptionColumn != null)
                            TemplateWorksheet.Cell(curRow, (int)DocumentsDecriptionColumn).Value = doc.DocDescription; //"Document Description
                        if (DocumentsFileColumn != null)
                        {
                            TemplateWorksheet.Cell(curRow, (int)DocumentsFileColumn).Value = AppRootUrl + "Contract/DownloadFile?docID=" + doc.EntryId; // "Document file".
                            TemplateWorksheet.Cell(curRow, (int)DocumentsFileColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/DownloadFile?docID=" + doc.EntryId);
                        }
                        curRow++;
                    }
                }

                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                moveSectionsDown(curRow - startRow, (int)DocumentsSectionStartRow);
            }
        }

        /// <summary>
        /// Fills the related-items section from ChildContracts and ContractRelations combined. If
        /// both are null, nothing changes: the spare data row stays and no sections move. The
        /// FirstLevelOnly layout writes one row per item with category, link type, ID, name,
        /// description, type and status. The AllLevels layout writes each item into a single cell
        /// whose column offset comes from itemsColumns.
        /// </summary>
        public void SetRelatedItemsData(AlveNia.Contract objItem)
        {
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (RelatedSectionStartRow != null)
            {
                if (objItem.ChildContracts != null || objItem.ContractRelations != null)
                {
                    List<AlveNia.RelatedItemBase> allItems = new List<AlveNia.RelatedItemBase>();
                    List<Tuple<int, AlveNia.RelatedItemBase>> itemsColumns = null;

                    if (objItem.ChildContracts != null)
                        allItems.AddRange(objItem.ChildContracts.ToList());
                    if (objItem.ContractRelations != null)
                        allItems.AddRange(objItem.ContractRelations.ToList());

                    // For AllLevels, buildRelatedItemsTree fills itemsColumns with pairs read
                    // below as Item1, a column offset, and Item2, the item. For FirstLevelOnly,
                    // itemsColumns stays null.
                    if (RelatedItemsStructure == RelatedItemsStructureType.AllLevels)
                        buildRelatedItemsTree(ref itemsColumns, allItems, 0);

                    int curRow, startRow;
                    curRow = startRow = (int)RelatedSectionStartRow + 5;
                    // An empty combined list skips writing, but the spare row is still deleted
                    // below and lower sections move up by one.
                    if(allItems.Count() > 0)
                    {
                        if (RelatedItemsStructure == RelatedItemsStructureType.FirstLevelOnly)
                        {
                            // The second OrderBy replaces the first as the primary sort, so rows
                            // come out by ContractName. Because LINQ ordering is stable,
                            // CategoryID only breaks ties between equal names.
                            foreach (var child in allItems.OrderBy(i => i.CategoryID).OrderBy(i => i.ContractName))
                            {
                                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                                if (RelatedCategoryColumn != null)
                                    TemplateWorksheet.Cell(curRow, (int)RelatedCategoryColumn).Value =
                                        itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == child.CategoryID).NameInPlural; // "Category
                                if (RelatedLinkTypeColumn != null)
                                    TemplateWorksheet.Cell(curRow, (int)RelatedLinkTypeColumn).Value = ValriBex.RscDialogs.Child; // "Relation Type"
                                if (RelatedIdColumn != null)
                                {
                                    TemplateWorksheet.Cell(curRow, (int)RelatedIdColumn).Value = child.ContractID; // "Contract ID"
                                    TemplateWorksheet.Cell(curRow, (int)RelatedIdColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + child.ContractID);
                                }
                                if (RelatedNameColumn != null)
                                {
                                    TemplateWorksheet.Cell(curRow, (int)RelatedNameColumn).Value = child.ContractName; // ""Contract (Title)"
                                    TemplateWorksheet.Cell(curRow, (int)RelatedNameColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + child.ContractID);
                                }
                                if (RelatedDescriptionColumn != null)
                                {
                                    TemplateWorksheet.Cell(curRow, (int)RelatedDescriptionColumn).Value = child.ContractDescription; // "Description"
                                    TemplateWorksheet.Cell(curRow, (int)RelatedDescriptionColumn).Hyperlink = null;
                                }
                                if (RelatedItemTypeColumn != null)
                                    TemplateWorksheet.Cell(curRow, (int)RelatedItemTypeColumn).Value =
                                        itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == child.ContractTypeID).DescShort; // "Contract Type"
                                if (RelatedStatusColumn != null)
                                    TemplateWorksheet.Cell(curRow, (int)RelatedStatusColumn).Value =
                                        statusModels.FirstOrDefault(x => x.ID == child.StatusID).ShortDescription; // "Status"
                                curRow++;
                            }
                        }
                        else
                        {
                            // The widest offset, added to VerticalIDsColumn + 6, widens
                            // TemplateHorizontalEndColumn, so every inserted and deleted row
                            // covers the most deeply indented cell. Each item is written as "name
                            // [ID] (type,status)". With the ID column in B, an item at offset 2
                            // goes into column 2 + 6 + 2 = 10 (J).
                            int totalColumns = itemsColumns.Max(r => r.Item1);
                            TemplateHorizontalEndColumn = Math.Max(TemplateHorizontalEndColumn, VerticalIDsColumn + 6 + totalColumns);
                            foreach (Tuple<int, AlveNia.RelatedItemBase> relatedItem in itemsColumns)
                            {
                                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);
                                TemplateWorksheet.Cell(curRow, VerticalIDsColumn + 6 + relatedItem.Item1).Value =
                                    string.Format("{0} [{1}] ({2},{3})", relatedItem.Item2.ContractName, relatedItem.Item2.ContractID,
                                                    itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == relatedItem.Item2.ContractTypeID).DescShort,
                                                    statusModels.FirstOrDefault(x => x.ID == relatedItem.Item2.StatusID).ShortDescription); // "Item"
                                TemplateWorksheet.Cell(curRow, VerticalIDsColumn + 6 + relatedItem.Item1).Hyperlink =
                                    new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + relatedItem.Item2.ContractID);
                                TemplateWorksheet.Cell(curRow, VerticalIDsColumn + 6 + relatedItem.Item1 + 1).Hyperlink = null;
                                curRow++;
                            }
                        }
                    }

                    TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    moveSectionsDown(curRow - startRow, (int)RelatedSectionStartRow);
                }
            }
        }


        /// <summary>
        /// Writes one field group's values for the contract. It returns without writing when the
        /// contract has no groups or lacks this group. It also returns when the group is not open
        /// to all roles and the current user's role is neither editable nor visible for it; that
        /// role is the RoleID of the ContractUsers entry whose EntryId equals UserID. Single-record
        /// groups are written in place; multiple-record groups get one table row per RecordCounter.
        /// A contract group that is missing from the template is skipped.
        /// </summary>
        public void SetFieldGroupData(AlveNia.Contract objItem, long groupID, bool SingleRecord)
        {
            // when the excel file is generated for a page type template, single page fields get their data from inside this function, in contrast to table-type templates, where single page fields get their data from an external utility function

            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            if (objItem.ContractFieldGroups == null)
                return;

            if (!objItem.ContractFieldGroups.Any(g => g.EntryId == groupID))
                return;

            // First throws when UserID is not among the contract's users, so the current user must
            // be listed on the item; fieldGroupsModels must also contain groupID.
            long userRole = objItem.ContractUsers.First(u => u.EntryId == this.UserID).RoleID;
            var grp = fieldGroupsModels.First(grp1 => grp1.EntryId == groupID);
            if (!grp.AllowToAllRoles && !grp.RoleIDsEditable.Any(r => r == userRole) && !grp.RoleIDsVisible.Any(r => r == userRole))
                return;

            // Single-record groups write into the data column on each field's template row. No
            // rows are inserted, so no sections move.
            if (SingleRecord && VerticalGroupSections != null && VerticalGroupSections.Any(g => g.Key == groupID))
            {
                var grpFromDB = objItem.ContractFieldGroups.First(g => g.EntryId == groupID);
                KeyValuePair<long, ExcelPageTypeTemplateGroup> templateGroup = VerticalGroupSections.First(g => g.Key == groupID);
                foreach (var fld in grpFromDB.ContractFields)
                {
                    KeyValuePair<ExcelTemplateField, int> fieldPos;
                    // A field with CatalogFieldID 0 matches only a template field that has no
                    // catalog value. Otherwise both the field ID and the catalog value must match.
                    if (fld.CatalogFieldID == 0)
                        fieldPos = templateGroup.Value.FieldRows.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == null);
                    else
                        fieldPos = templateGroup.Value.FieldRows.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == fld.CatalogFieldID);
                    
                    // A default KeyValuePair (null key, value 0) means no template field matched,
                    // and the field is skipped.
                    if (!fieldPos.Equals(default(KeyValuePair<ExcelTemplateField, int>)))
                    {
                        IXLCell objCell = TemplateWorksheet.Cell(fieldPos.Value, VerticalIDsColumn + 4);
                        var fieldValue = new ExcelFieldValue(this, objItem, fld);
                        // Values are written by type priority: a number first, typed Number and
                        // given NumberFormat when one exists; then a date; then text. Blank text
                        // leaves the cell as it is. The hyperlink is applied whichever value was
                        // written.
                        if (fieldValue.ValueNumeric != null)
                        {
                            objCell.Value = fieldValue.ValueNumeric;
                            objCell.DataType = XLDataType.Number;
                            if (fieldValue.NumberFormat != null)
                                objCell.Style.NumberFormat.Format = fieldValue.NumberFormat;
                        }
                        else if (fieldValue.ValueDate != null)
                        {
                            objCell.Value = fieldValue.ValueDate;
                            objCell.DataType = XLDataType.DateTime;
                        }
                        else if (!string.IsNullOrWhiteSpace(fieldValue.ValueText))
                            objCell.Value = fieldValue.ValueText;
                        if (fieldValue.Hyperlink != null)
                            objCell.Hyperlink = fieldValue.Hyperlink;
                    }
                }
            }

            else if (!SingleRecord && HorizontalGroupSections != null && HorizontalGroupSections.Any(g => g.Key == groupID))
            {
                // group starts at the left of the template, fields are stacked on multiple columns and  each row parallel to the horizontal Id's belongs to a different record in the group
                var grpFromDB = objItem.ContractFieldGroups.First(g => g.EntryId == groupID);
                KeyValuePair<long, ExcelTableTypeTemplateGroup> templateGroup = HorizontalGroupSections.First(g => g.Key == groupID);
                int startRow, curRow;
                // Records start six rows below the group's name row, right under its field-name
                // row, so for a group at row 42 the first record lands on row 48. Each distinct
                // RecordCounter above -999999, in ascending order, becomes one row, using the
                // insert, write and delete-spare pattern of SetEventsData.
                curRow = startRow = templateGroup.Value.StartRow + 6;
                foreach (var recordCounter in grpFromDB.ContractFields.Where(cf => cf.RecordCounter > -999999).OrderBy(cd => cd.RecordCounter).Select(cf => cf.RecordCounter).Distinct())
                {
                    TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).InsertRowsBelow(1, true);

                    foreach (var fld in grpFromDB.ContractFields.Where(cf => cf.RecordCounter == recordCounter))
                    {
                        KeyValuePair<ExcelTemplateField, int> colPos;
                        if (fld.CatalogFieldID == 0)
                            colPos = templateGroup.Value.FieldColumns.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == null);
                        else
                            colPos = templateGroup.Value.FieldColumns.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == fld.CatalogFieldID);

                        if (!colPos.Equals(default(KeyValuePair<ExcelTemplateField, int>)))
                        {
                            // Each field of the record goes into the column stored for its key in
                            // FieldColumns, on the record's row.
                            IXLCell objCell = TemplateWorksheet.Cell(curRow, colPos.Value);
                            var fieldValue = new ExcelFieldValue(this, objItem, fld);
                            if (fieldValue.ValueNumeric != null)
                            {
                                objCell.Value = fieldValue.ValueNumeric;
                                objCell.DataType = XLDataType.Number;
                                if (fieldValue.NumberFormat != null)
                                    objCell.Style.NumberFormat.Format = fieldValue.NumberFormat;
                            }
                            else if (fieldValue.ValueDate != null)
                            {
                                objCell.Value = fieldValue.ValueDate;
                                objCell.DataType = XLDataType.DateTime;
                            }
                            else if (!string.IsNullOrWhiteSpace(fieldValue.ValueText))
                                objCell.Value = fieldValue.ValueText;
                            if (fieldValue.Hyperlink != null)
                                objCell.Hyperlink = fieldValue.Hyperlink;
                        }
                    }
                    curRow++;
                }
                TemplateWorksheet.Range(curRow, VerticalIDsColumn + 6, curRow, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                moveSectionsDown(curRow - startRow, templateGroup.Value.StartRow);
            }
        }

        /// <summary>
        /// Strips everything that only serves as a key, so it must come after all Set calls. Groups
        /// absent from the contract are deleted, or all groups when ContractFieldGroups is null.
        /// Then the key rows of the remaining multiple-record groups and of the constant sections
        /// are deleted, and finally the three ID columns. Afterwards keysAvailable is false, so
        /// every Set method and any repeated call throw.
        /// </summary>
        public void RemoveKeysAngGroups(AlveNia.Contract objItem)
        {
            if (TemplateWorksheet == null)
                throw new InvalidOperationException("Template has no Worksheet");
            if (!keysAvailable)
                throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
            if (ProcessException != null)
                throw ProcessException;

            // A horizontal group is dropped when its key matches no EntryId among the contract's
            // field groups.
            List<KeyValuePair<long, ExcelTableTypeTemplateGroup>> toRemoveHorGrp = null;
            if (objItem.ContractFieldGroups == null)
            {
                if(HorizontalGroupSections != null)
                    toRemoveHorGrp = HorizontalGroupSections.ToList();
            }
            else if (HorizontalGroupSections != null)
            {
                toRemoveHorGrp = new List<KeyValuePair<long, ExcelTableTypeTemplateGroup>>();
                foreach (var grp in HorizontalGroupSections)
                    if(!objItem.ContractFieldGroups.Select(cfg => cfg.EntryId).Contains(grp.Key))
                        toRemoveHorGrp.Add(grp);
            }

            // Each unused horizontal group occupies eight rows from its name row: name, group ID,
            // three field-key rows, field names and two empty rows. All eight are deleted across
            // the block's columns, and groups starting lower have their StartRow reduced by 8.
            // Working bottom-up keeps the StartRow of groups still waiting for deletion valid.
            if (toRemoveHorGrp != null)
                foreach (var grp in toRemoveHorGrp.OrderByDescending(grp => grp.Value.StartRow))
                {
                    TemplateWorksheet.Range(grp.Value.StartRow, VerticalIDsColumn + 6, grp.Value.StartRow + 7, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    HorizontalGroupSections.Remove(grp.Key);
                    foreach (var gr in HorizontalGroupSections.Where(grp1 => grp1.Value.StartRow > grp.Value.StartRow).OrderByDescending(grp2 => grp2.Value.StartRow))
                        gr.Value.StartRow -= 8;
                }

            List<KeyValuePair<long, ExcelPageTypeTemplateGroup>> toRemoveVertGrp = null;
            if (objItem.ContractFieldGroups == null)
            {
                if (VerticalGroupSections != null)
                toRemoveVertGrp = VerticalGroupSections.ToList(); 
            }
            else if(VerticalGroupSections != null)
            {
                toRemoveVertGrp = new List<KeyValuePair<long, ExcelPageTypeTemplateGroup>>();
                foreach (var grp in VerticalGroupSections)
                    if (!objItem.ContractFieldGroups.Select(cfg => cfg.EntryId).Contains(grp.Key))
                        toRemoveVertGrp.Add(grp);
            }

            // An unused single-record group is deleted from its ID row through the blank row after
            // it, across the five columns VerticalIDsColumn to VerticalIDsColumn + 4. A group at
            // rows 11 to 14 removes rows 11 to 15, and groups below it move up by 14 - 11 + 2 = 5.
            // The horizontal block is not touched.
            if (toRemoveVertGrp != null)
                foreach (var grp in toRemoveVertGrp.OrderByDescending(grp => grp.Value.StartRow))
                {
                    TemplateWorksheet.Range(grp.Value.StartRow, VerticalIDsColumn, grp.Value.EndRow + 1, VerticalIDsColumn + 4).Delete(XLShiftDeletedCells.ShiftCellsUp);
                    VerticalGroupSections.Remove(grp.Key);
                    foreach (var gr in VerticalGroupSections.Where(grp1 => grp1.Value.StartRow > grp.Value.StartRow).OrderByDescending(grp2 => grp2.Value.StartRow))
                       gr.Value.StartRow -= (grp.Value.EndRow - grp.Value.StartRow + 2);
                }

            // For each remaining horizontal group, bottom-up, the four key rows between its name
            // row and its field-name row (StartRow + 1 to StartRow + 4) are deleted, so the name
            // sits directly above the column captions.
            if (HorizontalGroupSections != null)
                foreach (var grp in HorizontalGroupSections.OrderByDescending(hg => hg.Value.StartRow))
                {
                    TemplateWorksheet.Range(grp.Value.StartRow + 1, grp.Value.StartColumn, grp.Value.StartRow + 4, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
                }
            
            //remove the constant sections, in descending row order, to prevent influencing the remaining sections
            List<int> sectionStartRows = new List<int>();
            if (EventsSectionStartRow != null)
                sectionStartRows.Add((int)EventsSectionStartRow);
            if (AlertsSectionStartRow != null)
                sectionStartRows.Add((int)AlertsSectionStartRow);
            if (UsersSectionStartRow != null)
                sectionStartRows.Add((int)UsersSectionStartRow);
            if (DocumentsSectionStartRow != null)
                sectionStartRows.Add((int)DocumentsSectionStartRow);
            if (RelatedSectionStartRow != null)
                sectionStartRows.Add((int)RelatedSectionStartRow);
            if (sectionStartRows.Count() > 0)
            {
                // Each delete removes four rows starting at the section key row: the key row, the
                // column-key row and the two rows before the header. In the generated events
                // block, rows 3 to 6 go, leaving the title in row 2 directly above the header.
                sectionStartRows.Sort((int a, int b) => -1 * a.CompareTo(b));
                foreach(var sectStartRow in sectionStartRows)
                    TemplateWorksheet.Range(sectStartRow, VerticalIDsColumn + 6, sectStartRow + 3, TemplateHorizontalEndColumn).Delete(XLShiftDeletedCells.ShiftCellsUp);
            }

            // Columns are deleted right to left (catalog IDs, then linked entity IDs, then
            // vertical IDs), so each index still points at the intended column when it is deleted.
            // Everything to their right moves three columns left.
            TemplateWorksheet.Column(VerticalIDsColumn + 2).Delete();
            TemplateWorksheet.Column(VerticalIDsColumn + 1).Delete();
            TemplateWorksheet.Column(VerticalIDsColumn).Delete();
            keysAvailable = false;
        }
    }
}
