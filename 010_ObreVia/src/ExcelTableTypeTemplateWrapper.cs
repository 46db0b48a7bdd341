/*
 * Builds and reads a table-style report template on a ClosedXML worksheet. Each part of an item
 * (properties, events, alerts, authorized users, documents, related items and custom field groups)
 * gets a block of columns marked by negative or ID keys. The first constructor writes a fresh
 * template from row 1: a title row, a section-key row, three rows of field keys and a row of field
 * names, with sections laid out left to right. The second constructor reopens such a sheet,
 * anchors on the cell holding -100, and recovers every row number, section span and field column
 * from the keys, keeping any failure instead of throwing. The Set*Data methods then write one
 * item's data from a given start row into those columns and raise DataEndRow. RemoveKeysAngGroups
 * deletes the key rows, after which every data call is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using BelneVio;
using ValriBex;
using AlveNia;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Models.RolesModels;
using AlveNia.Models.EventTypeModels;
using AlveNia.Models.StatusModels;
using AlbeRio;
using TopContractsBLBase;

namespace ObreVia
{
	/// <summary>
	/// Holds the positions that the reopening constructor parses out of the key rows; every
	/// Set*Data method writes cells only at these positions.
	/// </summary>
	internal class ExcelTableTypeTemplateWrapper : ExcelTemplateWrapperBase
	{
		/// <summary>
		/// Maps each custom field group's ID, parsed from the group-ID row, to its column span and
		/// field columns. It stays null when a reopened template has no used columns past the last
		/// fixed section.
		/// </summary>
		public Dictionary<Int64, ExcelTableTypeTemplateGroup> GroupSections
		{
			get;
			private set;
		}

		/// <summary>
		/// Each nullable column here is set only when its key (-101 to -108) is found in the
		/// field-ID row. A null means the template has no such column, and the matching value is
		/// skipped when data is written.
		/// </summary>
		public Nullable<int> DateChangedColumn
		{
			get;
			private set;
		}
		public Nullable<int> DateCreatedColumn
		{
			get;
			private set;
		}
		public Nullable<int> StatusColumn
		{
			get;
			private set;
		}
		public Nullable<int> ItemTypeColumn
		{
			get;
			private set;
		}
		public Nullable<int> ItemDescriptionColumn
		{
			get;
			private set;
		}
		public Nullable<int> ItemTitleColumn
		{
			get;
			private set;
		}
		public Nullable<int> ParentColumn
		{
			get;
			private set;
		}
		public Nullable<int> ItemIdColumn
		{
			get;
			private set;
		}

		/// <summary>
		/// These rows are all fixed offsets from the row holding the -100 key: headers one row
		/// above, then field IDs, linked entity IDs, catalog field IDs and field names in the four
		/// rows below, and data after that. A template built by the first constructor has its keys
		/// in row 2, so its data starts in row 7.
		/// </summary>
		public int GroupHeadersRow
		{
			get;
			private set;
		}
		public int GroupIDsRow
		{
			get;
			private set;
		}
		public int FieldIdsRow
		{
			get;
			private set;
		}
		public int LinkedEntitiesIdsRow
		{
			get;
			private set;
		}
		public int CatalogFieldIdsRow
		{
			get;
			private set;
		}
		public int FieldNamesRow
		{
			get;
			private set;
		}
		public int DataStartRow
		{
			get;
			private set;
		}
		/// <summary>
		/// The last row written by any list section so far. It starts at DataStartRow and only
		/// grows, so after all sections of an item are written it tells how far the tallest one
		/// reached.
		/// </summary>
		public int DataEndRow
		{
			get;
			private set;
		}
		/// <summary>
		/// The rightmost used cell of the field-ID row, which bounds the scan for custom field
		/// group columns.
		/// </summary>
		public int TemplateEndColumn
		{
			get;
			private set;
		}
		

		/// <summary>
		/// The properties section always exists in a reopened template, because its -100 key is
		/// required. The other sections' bounds below are nullable and stay null when their key is
		/// absent.
		/// </summary>
		public int PropertiesSectionStartColumn
		{
			get;
			private set;
		}
		public int PropertiesSectionEndColumn
		{
			get;
			private set;
		}

		/// <summary>
		/// Each end column is the column just before the next non-blank key in the group-ID row.
		/// When no key follows, it falls back to the section's start column.
		/// </summary>
		public Nullable<int> EventsSectionEndColumn
		{
			get;
			private set;
		}
		public Nullable<int> AlertsSectionEndColumn
		{
			get;
			private set;
		}
		public Nullable<int> UsersSectionEndColumn
		{
			get;
			private set;
		}
		public Nullable<int> DocumentsSectionEndColumn
		{
			get;
			private set;
		}

		/// <summary>
		/// A start column and its end column are always assigned together in the reopening
		/// constructor, which is why the data methods cast both after checking only the start.
		/// </summary>
		public Nullable<int> EventsSectionStartColumn
		{
			get;
			private set;
		}
		public Nullable<int> AlertsSectionStartColumn
		{
			get;
			private set;
		}
		public Nullable<int> UsersSectionStartColumn
		{
			get;
			private set;
		}
		public Nullable<int> DocumentsSectionStartColumn
		{
			get;
			private set;
		}
		public Nullable<int> RelatedSectionStartColumn
		{
			get;
			private set;
		}
		public Nullable<int> RelatedSectionEndColumn
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Creates new table template type
		/// </summary>
		/// <param name="listItemIDs"></param>
		/// <param name="infoPipe"></param>
		/// <param name="workbook"></param>
		public ExcelTableTypeTemplateWrapper(List<Int64> listItemIDs,
			InfoPipe infoPipe, XLWorkbook workbook)
			: base(infoPipe)
		{																
			TemplateWorksheet = workbook.AddWorksheet("ReportTemplate-Table");
			// Sheet direction follows the current thread's culture, so right-to-left cultures get
			// a right-to-left sheet.
			TemplateWorksheet.RightToLeft = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.IsRightToLeft;

			int rowIndex = 1;		//rowIndex remains 1
			int colIndex = 1;		//colIndex gets incremented by number of columns spanned upto previous section

			// The base helper supplies the field groups and item types from which this constructor
			// decides which sections and groups to lay out.
			Tuple<List<FieldGroupViewModel>, List<ItemTypeViewModel>> commonGroupsAndTypes = getCommonItemTypesAndGroups(listItemIDs);
			List<FieldGroupViewModel> allGroups = commonGroupsAndTypes.Item1;
			List<ItemTypeViewModel> itemTypes = commonGroupsAndTypes.Item2;

			// Start Properties Section
			colIndex = 2;
			// A fixed section is included when at least one item type shows it in view, summary or
			// edit mode. Columns start at B, leaving column A empty. Even when no type shows
			// properties, the -100 key is still written to row 2, because the reopening
			// constructor rejects a sheet without it; that section then takes one column with no
			// fields.
			if (itemTypes.Any(itm => itm.IsVisibleViewProperty == 1 || itm.IsVisibleSummaryProperty == 1 || itm.IsVisibleEditProperty == 1))
			{
				IXLRange propertiesSectionRange = SetPropertiesSectionOfTableTypeTemplate(rowIndex, colIndex);
				// Each section starts right after the previous section's last column. For example,
				// the eight property fields fill B through I, so events start at J.
				colIndex = ((int)propertiesSectionRange.LastColumn().ColumnNumber()) + 1;
			}
			else
				TemplateWorksheet.Cell(rowIndex + 1, colIndex++).Value = -100;
			// End Properties Section

			// Start Events Section
			if (itemTypes.Any(itm => itm.IsVisibleViewEvent == 1 || itm.IsVisibleSummaryEvent == 1 || itm.IsVisibleEditEvent == 1))
			{
				IXLRange EventsSectionRange = SetEventsSectionOfTableTypeTemplate(rowIndex, colIndex);
				colIndex = ((int)EventsSectionRange.LastColumn().ColumnNumber()) + 1;
			}
			// End Events Section

			// Start Alerts Section
			if (itemTypes.Any(itm => itm.IsVisibleViewAlert == 1 || itm.IsVisibleSummaryAlert == 1 || itm.IsVisibleEditAlert == 1))
			{
				IXLRange AlertsSectionRange = SetAlertsSectionOfTableTypeTemplate(rowIndex, colIndex);
				colIndex = ((int)AlertsSectionRange.LastColumn().ColumnNumber()) + 1;
			}
			// End Alerts Section

			// Start Users Section
			if (itemTypes.Any(itm => itm.IsVisibleViewAuthorization == 1 || itm.IsVisibleSummaryAuthorization == 1 || itm.IsVisibleEditAuthorization == 1))
			{
				IXLRange UsersSectionRange = SetUsersSectionOfTableTypeTemplate(rowIndex, colIndex);
				colIndex = ((int)UsersSectionRange.LastColumn().ColumnNumber()) + 1; 
			}
			// End Users Section

			// Start Documents Section
			if (itemTypes.Any(itm => itm.IsVisibleViewDocument == 1 || itm.IsVisibleSummaryDocument == 1 || itm.IsVisibleEditDocument == 1))
			{
				IXLRange DocumentsSectionRange = SetDocsSectionOfTableTypeTemplate(rowIndex, colIndex);
				colIndex = ((int)DocumentsSectionRange.LastColumn().ColumnNumber()) + 1;
			}
			// End Documents Section

			// Start Related Items
			IXLRange RelationsSectionRange = SetRelatedItemsSectionOfTableTypeTemplate(rowIndex, colIndex);
			// The related items section is always written, with key -600, so a reopened template
			// built here reads it as first-level-only.
			colIndex = ((int)RelationsSectionRange.LastColumn().ColumnNumber()) + 1;
			// End Related Items

			// Start Single Record Field Groups 
			if (allGroups != null)
			{
				IXLRange singleFieldGroupSectionRange;
				// Single-record groups come first, sorted by name, and then multi-record groups,
				// also sorted by name. Each group's block starts in the column after the previous
				// block.
				foreach (FieldGroupViewModel grpSingle in allGroups.Where(x=>x.SingleRecord).OrderBy(y=>y.FieldGroupName))
				{
					singleFieldGroupSectionRange = SetFieldGroupSectionOfTableTypeTemplate(grpSingle, rowIndex, colIndex);
					colIndex = ((int)singleFieldGroupSectionRange.LastColumn().ColumnNumber()) + 1;
				}

				// End Single Record Field Groups 

				// Start Multiple Record Field Groups
				IXLRange multipleRecordFieldGroupSectionRange;
				foreach (FieldGroupViewModel grpMultiple in allGroups.Where(x => !x.SingleRecord).OrderBy(y=>y.FieldGroupName))
				{
					multipleRecordFieldGroupSectionRange = SetFieldGroupSectionOfTableTypeTemplate(grpMultiple, rowIndex,
						colIndex);
					colIndex = ((int)multipleRecordFieldGroupSectionRange.LastColumn().ColumnNumber()) + 1;
				}

				// End Multiple Record Field Groups
			}

			// Column widths are fitted to their content but kept between 40 and 80.
			TemplateWorksheet.Columns().AdjustToContents(40, 80);
		}

		/// <summary>
		/// Opens an existing table template type
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="appRootUrl"></param>
		/// <param name="infoPipe"></param>
		public ExcelTableTypeTemplateWrapper(IXLWorksheet worksheet, string appRootUrl, InfoPipe infoPipe)
			: base(appRootUrl, infoPipe)
		{
			// Any failure while parsing is caught and kept in ProcessException rather than
			// escaping the constructor. Such failures include a missing -100 cell, a non-numeric
			// key, or a duplicate group ID. keysAvailable is set only when every step finishes,
			// and the data methods and RemoveKeysAngGroups rethrow the stored failure.
			try
			{
				TemplateWorksheet = worksheet;

				IXLCell probe = null;
				// The search area runs from A1 to the last used column and last used row. The
				// first cell whose text is -100 anchors the whole layout; without it the sheet is
				// rejected.
				IXLCells cellsInGroupHeaders = TemplateWorksheet.Range("A1:" + TemplateWorksheet.LastColumnUsed().RangeAddress.FirstAddress.ColumnLetter + TemplateWorksheet.LastRowUsed().RowNumber().ToString()).Cells();
				IXLCell groupIdsStartCell = cellsInGroupHeaders.FirstOrDefault(x => x.GetString() == "-100");
				if (groupIdsStartCell == null)
					throw new ExceptionDataReportingReportingStartCellMissingFromTemplate();

				// Properties start in the -100 column. Every other key row is a fixed offset from
				// the -100 row, matching the rows the template builder writes.
				PropertiesSectionStartColumn = groupIdsStartCell.Address.ColumnNumber;
				GroupIDsRow = groupIdsStartCell.Address.RowNumber;
				GroupHeadersRow = GroupIDsRow - 1;
				FieldIdsRow = GroupIDsRow + 1;
				LinkedEntitiesIdsRow = GroupIDsRow + 2;
				CatalogFieldIdsRow = GroupIDsRow + 3;
				FieldNamesRow = GroupIDsRow + 4;
				DataStartRow = GroupIDsRow + 5;

				// The properties section ends just before the next non-blank cell in the group-ID
				// row. For example, with -100 in B and -200 in J, properties span B to I. If
				// nothing follows, the end stays at the start column.
				IXLRange GroupHeadersRangeTillPropertiesEnd = TemplateWorksheet.Range(GroupIDsRow, PropertiesSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
				probe = GroupHeadersRangeTillPropertiesEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
				if (probe == null)
					PropertiesSectionEndColumn = PropertiesSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
				else
					PropertiesSectionEndColumn = probe.Address.ColumnNumber - 1;

				// This is taken from the field-ID row rather than the group-ID row. A group's key
				// sits only above its first column, while every field column carries a field key.
				TemplateEndColumn = TemplateWorksheet.Row(FieldIdsRow).LastCellUsed().Address.ColumnNumber;
				
				// Events, alerts, users and documents are located the same way. The first group-ID
				// cell holding the section key gives the start column, and the next non-blank key
				// to its right gives the end column.
				if (TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-200"))
				{
					EventsSectionStartColumn = (int)TemplateWorksheet.Row(GroupIDsRow).Cells().First(x => x.GetString() == "-200").Address.ColumnNumber;
					IXLRange groupHeadersRangeTillEventsEnd = TemplateWorksheet.Range(GroupIDsRow, (int)EventsSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
					probe = groupHeadersRangeTillEventsEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
					if (probe == null)
						EventsSectionEndColumn = EventsSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
					else
						EventsSectionEndColumn = probe.Address.ColumnNumber - 1;	
				}

				
				if (TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-300"))
				{
					AlertsSectionStartColumn = TemplateWorksheet.Row(GroupIDsRow).Cells().First(x => x.GetString() == "-300").Address.ColumnNumber;
					IXLRange groupHeadersRangeTillAlertsEnd = TemplateWorksheet.Range(GroupIDsRow, (int)AlertsSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
					probe = groupHeadersRangeTillAlertsEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
					if (probe == null)
						AlertsSectionEndColumn = AlertsSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
					else
						AlertsSectionEndColumn = probe.Address.ColumnNumber - 1;							
				}			
				
				if (TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-400"))
				{
					UsersSectionStartColumn = TemplateWorksheet.Row(GroupIDsRow).Cells().First(x => x.GetString() == "-400").Address.ColumnNumber;
					IXLRange groupHeadersRangeTillUsersEnd = TemplateWorksheet.Range(GroupIDsRow, (int)UsersSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
					probe = groupHeadersRangeTillUsersEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
					if (probe == null)
						UsersSectionEndColumn = UsersSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
					else
						UsersSectionEndColumn = probe.Address.ColumnNumber - 1;
				}

				if (TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-500"))
				{
					DocumentsSectionStartColumn = TemplateWorksheet.Row(GroupIDsRow).Cells().First(x => x.GetString() == "-500").Address.ColumnNumber;
					IXLRange groupHeadersRangeTillDocumentsEnd = TemplateWorksheet.Range(GroupIDsRow, (int)DocumentsSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
					probe = groupHeadersRangeTillDocumentsEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
					if (probe == null)
						DocumentsSectionEndColumn = DocumentsSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
					else
						DocumentsSectionEndColumn = probe.Address.ColumnNumber - 1;
				}

				// -600 selects the first-level related items layout and wins when both keys are
				// present; -650 alone selects the all-levels layout. The probe variable is reused
				// here, first for the key cell and then for the next key to the right.
				if (TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-600")
					|| TemplateWorksheet.Row(GroupIDsRow).Cells().Any(x => x.GetString() == "-650"))
				{
					probe = TemplateWorksheet.Row(GroupIDsRow).Cells().FirstOrDefault(x => x.GetString() == "-600");
					if (probe == null)
					{
						probe = TemplateWorksheet.Row(GroupIDsRow).Cells().FirstOrDefault(x => x.GetString() == "-650");
						RelatedItemsStructure = RelatedItemsStructureType.AllLevels;
					}
					else
						RelatedItemsStructure = RelatedItemsStructureType.FirstLevelOnly;

					RelatedSectionStartColumn = probe.Address.ColumnNumber;
					IXLRange groupHeadersRangeTillRelationsEnd = TemplateWorksheet.Range(GroupIDsRow, (int)RelatedSectionStartColumn + 1, GroupIDsRow, TemplateWorksheet.Row(GroupIDsRow).LastCellUsed().Address.ColumnNumber);
					probe = groupHeadersRangeTillRelationsEnd.Cells().FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.GetString()));
					if (probe == null)
						RelatedSectionEndColumn = RelatedSectionStartColumn; // if no other records in the first row (i.e. non-empty cells)
					else
						RelatedSectionEndColumn = probe.Address.ColumnNumber - 1;
				}
				
				// The first matching cell in the field-ID row wins, so a key that appears twice
				// maps to its leftmost column.
				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-101"))
					ItemIdColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-101").Address.ColumnNumber;

				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-102"))
					ParentColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-102").Address.ColumnNumber;
				
				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-103"))
					ItemTitleColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-103").Address.ColumnNumber;

				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-104"))
					ItemDescriptionColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-104").Address.ColumnNumber;

				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-105"))
					ItemTypeColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-105").Address.ColumnNumber;

				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-106"))
					StatusColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-106").Address.ColumnNumber;

				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-107"))
					DateCreatedColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-107").Address.ColumnNumber;
				
				if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-108"))
					DateChangedColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-108").Address.ColumnNumber;

				#region Events
				// Field columns for events, alerts, users, documents and related items are looked
				// up only when their section's start key was found. A field key without its
				// section key leaves the column null.
				if (EventsSectionStartColumn != null)
				{
					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-201"))
						EventTypeColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-201").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-202"))
						EventNameColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-202").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-203"))
						EventDescriptionColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-203").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-204"))
						EventDateColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-204").Address.ColumnNumber;
				} 
				#endregion

				#region Alerts
				if (AlertsSectionStartColumn != null)
				{
					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-301"))
						AlertEventColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-301").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-305"))
						AlertDescriptionColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-305").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-302"))
						MessageTypeColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-302").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-303"))
						AlertDateColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-303").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-304"))
						AlertRecipientsColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-304").Address.ColumnNumber;
				} 
				#endregion

				#region Users
				if (UsersSectionStartColumn != null)
				{
					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-401"))
						UserFullnameColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-401").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-402"))
						UserRoleColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-402").Address.ColumnNumber;
				} 
				#endregion

				#region Documents
				if (DocumentsSectionStartColumn != null)
				{
					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-501"))
						DocumentsNameColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-501").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-502"))
						DocumentsDecriptionColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-502").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-503"))
						DocumentsFileColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-503").Address.ColumnNumber;
				} 
				#endregion

				#region Related Items
				if (RelatedSectionStartColumn != null)
				{
					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-601"))
						RelatedCategoryColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-601").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-602"))
						RelatedLinkTypeColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-602").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-603"))
						RelatedIdColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-603").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-604"))
						RelatedNameColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-604").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-605"))
						RelatedDescriptionColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-605").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-606"))
						RelatedItemTypeColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-606").Address.ColumnNumber;

					if (TemplateWorksheet.Row(FieldIdsRow).Cells().Any(x => x.GetString() == "-607"))
						RelatedStatusColumn = (int)TemplateWorksheet.Row(FieldIdsRow).Cells().First(x => x.GetString() == "-607").Address.ColumnNumber;
				}


				#endregion
				
				// Custom field groups begin after the rightmost end column of any fixed section.
				// Absent sections count as 0, so they never win the Max. For example, if related
				// items end at column 30 and TemplateEndColumn is 36, columns 31 to 36 are read as
				// field groups.
				int[] colIndexes = new int[6] { PropertiesSectionEndColumn, (EventsSectionEndColumn??0), (AlertsSectionEndColumn??0), (DocumentsSectionEndColumn ?? 0), (UsersSectionEndColumn??0), (RelatedSectionEndColumn??0) };
				int maxColIndex = colIndexes.Max();

				if (TemplateEndColumn > maxColIndex)
				{
					ExcelTableTypeTemplateGroup grp = null;
					ExcelTemplateField fld = null;
					for (int i = maxColIndex + 1; i <= TemplateEndColumn; i++)
					{
						// A non-blank group-ID cell opens a new group holding only its first
						// field. The group's remaining columns are filled in by the second pass,
						// once the next group's start is known.
						if (!string.IsNullOrWhiteSpace(TemplateWorksheet.Cell(GroupIDsRow, i).GetString()))
						{
							fld = new ExcelTemplateField();
							// Field keys must parse as int, so a blank or non-numeric field-ID
							// cell throws and ends up in ProcessException. Linked entity and
							// catalog field IDs are optional and stay unset when their cells are
							// blank.
							fld.FieldID = int.Parse(TemplateWorksheet.Cell(FieldIdsRow, i).GetString());
							if (!string.IsNullOrWhiteSpace(TemplateWorksheet.Cell(LinkedEntitiesIdsRow, i).GetString()))
								fld.LinkedEntityID = int.Parse(TemplateWorksheet.Cell(LinkedEntitiesIdsRow, i).GetString());
							if (!string.IsNullOrWhiteSpace(TemplateWorksheet.Cell(CatalogFieldIdsRow, i).GetString()))
								fld.CatalogFieldID = int.Parse(TemplateWorksheet.Cell(CatalogFieldIdsRow, i).GetString());
							
							grp = new ExcelTableTypeTemplateGroup();
							grp.StartColumn = i;
							grp.FieldColumns = new Dictionary<ExcelTemplateField, int>();
							grp.FieldColumns.Add(fld, i);
							
							if (GroupSections == null)
								GroupSections = new Dictionary<long, ExcelTableTypeTemplateGroup>();
							// A repeated group ID makes Add throw, which is likewise caught into
							// ProcessException.
							GroupSections.Add(int.Parse(TemplateWorksheet.Cell(GroupIDsRow, i).GetString()), grp);
						}
					}

					if (GroupSections != null)
					{
						for (int i = 0; i < GroupSections.Count(); i++)
						{
							KeyValuePair<long, ExcelTableTypeTemplateGroup> kvp = GroupSections.ElementAt(i);
							// Each group ends one column before the next group starts, and the
							// last group ends at TemplateEndColumn. For example, groups starting
							// at 31 and 34 with TemplateEndColumn 36 span 31–33 and 34–36.
							kvp.Value.EndColumn = i == GroupSections.Count() - 1 ? TemplateEndColumn : GroupSections.ElementAt(i + 1).Value.StartColumn - 1;

							// The start column's field was added in the first pass, so this loop
							// begins one column later.
							for (int j = kvp.Value.StartColumn + 1; j <= kvp.Value.EndColumn; j++)
							{
								fld = new ExcelTemplateField();
								fld.FieldID = int.Parse(TemplateWorksheet.Cell(FieldIdsRow, j).GetString());
								if (!string.IsNullOrWhiteSpace(TemplateWorksheet.Cell(LinkedEntitiesIdsRow, j).GetString()))
									fld.LinkedEntityID = int.Parse(TemplateWorksheet.Cell(LinkedEntitiesIdsRow, j).GetString());
								if (!string.IsNullOrWhiteSpace(TemplateWorksheet.Cell(CatalogFieldIdsRow, j).GetString()))
									fld.CatalogFieldID = int.Parse(TemplateWorksheet.Cell(CatalogFieldIdsRow, j).GetString());
								kvp.Value.FieldColumns.Add(fld, j);
							}
						}
					}
				}
				
				// No data has been written yet, so the tallest section is taken to end at the
				// first data row.
				DataEndRow = DataStartRow;

				// Reached only after every step above succeeded; the data methods refuse to run
				// until this is set.
				keysAvailable = true;
			}
			catch (Exception ex)
			{
				ProcessException = ex;
			}
		}

		~ExcelTableTypeTemplateWrapper()
		{
			TemplateWorksheet = null;
		}

		/// <summary>
		/// Sets the properties data for a specific contract
		/// </summary>
		/// <param name="objContract">Contract to fill in properties section</param>
		/// <param name="cultureID"></param>
		/// <param name="appRoot"></param>
		/// <param name="startRow"></param>
		/// <returns></returns>
		public IXLRange SetPropertiesData(Contract objContract, string cultureID, string appRoot, int startRow)
		{
			// Every data method begins with these two guards. A template whose keys were removed
			// or never parsed is refused, and a parse failure stored by the constructor is
			// rethrown. This method then fills the single row at startRow with whichever property
			// columns exist, and returns that row across the properties span; it does not change
			// DataEndRow.
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			IXLCell dataCell = null;

			if (ItemIdColumn != null)
				TemplateWorksheet.Cell(startRow, (int)ItemIdColumn).Value = objContract.ID;

			// A parent is written only when ParentContractID is non-zero. The cell shows the
			// parent's name, looked up through ContractService, and links to the parent's view
			// page under appRoot.
			if (ParentColumn != null && objContract.Properties.ParentContractID != 0)
			{
				dataCell = TemplateWorksheet.Cell(startRow, (int)ParentColumn);
				dataCell.Value = (new ContractService()).GetItemNameByID(objContract.Properties.ParentContractID);
				dataCell.Hyperlink = new XLHyperlink(appRoot + "Contract/ViewMode?contractID=" + objContract.Properties.ParentContractID);
			}
			
			if (ItemTitleColumn != null)
			{
				dataCell = TemplateWorksheet.Cell(startRow, (int)ItemTitleColumn);
				dataCell.Value = objContract.Properties.Name;
				dataCell.Hyperlink = new XLHyperlink(appRoot + "Contract/ViewMode?contractID=" +
					objContract.Properties.ContractID);
			}
			
			if (ItemDescriptionColumn != null)
				TemplateWorksheet.Cell(startRow, (int)ItemDescriptionColumn).Value = objContract.Properties.Description;

			// The item type and status texts come from lookups held by the base class, matched on
			// the item's type and status IDs.
			if (ItemTypeColumn != null)
				TemplateWorksheet.Cell(startRow, (int)ItemTypeColumn).Value = 
					itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == objContract.Properties.ContractTypeID).DescShort;

			if (StatusColumn != null)
				TemplateWorksheet.Cell(startRow, (int)StatusColumn).Value =
					statusModels.FirstOrDefault(x => x.ID == objContract.Properties.StatusID).ShortDescription;

			// Dates are written only when present, and are typed as DateTime so the sheet treats
			// them as dates. A missing date leaves the cell blank.
			if (DateCreatedColumn != null)
			{
				if (objContract.Properties.DateCreated != null)
				{
					TemplateWorksheet.Cell(startRow, (int)DateCreatedColumn).Value = objContract.Properties.DateCreated.Value;
					TemplateWorksheet.Cell(startRow, (int)DateCreatedColumn).DataType = XLDataType.DateTime;
				}
			}
			
			if (DateChangedColumn != null)
			{
				if (objContract.Properties.UpdateDate != null)
				{
					TemplateWorksheet.Cell(startRow, (int)DateChangedColumn).Value = objContract.Properties.UpdateDate;
					TemplateWorksheet.Cell(startRow, (int)DateChangedColumn).DataType = XLDataType.DateTime;
				}
			}
			return TemplateWorksheet.Range(startRow, PropertiesSectionStartColumn, startRow, PropertiesSectionEndColumn);
		}

		/// <summary>
		/// Sets the events data for a specific contract
		/// </summary>
		/// <param name="objItem">Contract to fill in events section</param>
		/// <returns></returns>
		public IXLRange SetEventsData(Contract objItem, int startRow)
		{
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			// Each event takes its own row, going down from startRow. For example, three events at
			// startRow 7 fill rows 7–9 and raise DataEndRow to 9 if it was lower. Null is returned
			// and nothing is written when the template has no events section or the item has no
			// events.
			int tmpStartRow = startRow;
			
			if (EventsSectionStartColumn != null && objItem.ContractActivities != null && objItem.ContractActivities.Count() > 0)
			{
				foreach (ContractActivity eve in objItem.ContractActivities)
				{
					if (EventTypeColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)EventTypeColumn).Value =
							eventTypesModels.FirstOrDefault(x => x.ID == eve.EventTypeID).ShortDescription;

					if (EventNameColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)EventNameColumn).Value = eve.ActivityName;

					if (EventDescriptionColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)EventDescriptionColumn).Value = eve.ActivityDescription;

					if (EventDateColumn != null)
					{
						TemplateWorksheet.Cell(tmpStartRow, (int)EventDateColumn).Value = eve.ActivityStart;
						// The date cell uses the current culture's short date pattern.
						TemplateWorksheet.Cell(tmpStartRow, (int)EventDateColumn).Style.DateFormat.Format = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
					}
					tmpStartRow++;
				}
				if (tmpStartRow - 1 > DataEndRow)
					DataEndRow = tmpStartRow - 1;
				return TemplateWorksheet.Range(startRow, (int)EventsSectionStartColumn, tmpStartRow - 1, (int)EventsSectionEndColumn);
			}

			return null;
		}

		/// <summary>
		/// Sets the alerts data for a specific contract
		/// </summary>
		/// <param name="objItem">Contract to fill in alerts section</param>
		/// <returns></returns>
		public IXLRange SetAlertsData(Contract objItem, int startRow)
		{

			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			int tmpStartRow = startRow;
							
			if ((AlertsSectionStartColumn != null) && (objItem.ContractTodos != null) && (objItem.ContractTodos.Count() > 0)) //don't write alerts arrays if item has no alerts
			{
				foreach (ContractTodo alert in objItem.ContractTodos)
				{
					if (AlertEventColumn != null)
					{
						if ((alert.ActivityID != null) && (objItem.ContractActivities != null))//don't write alerts arrays if item has no alerts or no events
						{
							// When the alert points to an event of the same item, that event's
							// name is shown. Otherwise the alert's own title is used.
							if (objItem.ContractActivities.Any(act => act.EntryId == alert.ActivityID))
							{
								TemplateWorksheet.Cell(tmpStartRow, (int)AlertEventColumn).Value = objItem.ContractActivities.First(act => act.EntryId == alert.ActivityID).ActivityName;
							}
							else
								TemplateWorksheet.Cell(tmpStartRow, (int)AlertEventColumn).Value = alert.AlertTitle;
						}
						else
							TemplateWorksheet.Cell(tmpStartRow, (int)AlertEventColumn).Value = alert.AlertTitle;
					}

					if (AlertDescriptionColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)AlertDescriptionColumn).Value = alert.AlertDescription;

					// Message type names are fetched from MessageTypeService separately for each
					// alert.
					if (MessageTypeColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)MessageTypeColumn).Value =
							new MessageTypeService().GetMessageTypeNames().FirstOrDefault(x => x.Key == alert.MsgTypeID).Value;

					if (AlertDateColumn != null)
					{
						TemplateWorksheet.Cell(tmpStartRow, (int)AlertDateColumn).Value = alert.TodoDate;
						TemplateWorksheet.Cell(tmpStartRow, (int)AlertDateColumn).Style.DateFormat.Format = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
					}

					if (AlertRecipientsColumn != null)
					{
						// Each recipient gets its own row, so an alert with N recipients takes N
						// rows, and one with no recipients takes one.
						foreach (ContractTodoRecipient user in alert.ContractTodoRecipients)
						{
							TemplateWorksheet.Cell(tmpStartRow, (int)AlertRecipientsColumn).Value = userFullNames.FirstOrDefault(u => u.Key == user.EntryId).Value;
							tmpStartRow++;
						}
						// The recipient loop has already moved past this alert's rows, so continue
						// skips the shared increment below. The alert's other columns sit on the
						// first of those rows. For example, 3 recipients starting at row 7 put the
						// title, description and date on row 7 and the names on rows 7 to 9.
						if (alert.ContractTodoRecipients.Count() > 0)
							continue;
					}
					tmpStartRow++;
				}
				if (tmpStartRow - 1 > DataEndRow)
					DataEndRow = tmpStartRow - 1;
				return TemplateWorksheet.Range(startRow, (int)AlertsSectionStartColumn, tmpStartRow - 1, (int)AlertsSectionEndColumn);
			}

			return null;
		}

		/// <summary>
		/// Sets the users authorization data for a specific item
		/// </summary>
		/// <param name="objItem">Contract to fill in users/authorization section</param>
		/// <returns></returns>
		public IXLRange SetUsersData(Contract objItem, int startRow)
		{
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			// Writes one row per entry in ContractUsers, with the full name taken from
			// userFullNames and the role text from roleModels matched on RoleID.
			int tmpStartRow = startRow;

			if (UsersSectionStartColumn != null)
			{			
				foreach (ContractUser user in objItem.ContractUsers)
				{
					if (UserFullnameColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)UserFullnameColumn).Value = userFullNames.FirstOrDefault(u => u.Key == user.EntryId).Value;

					if (UserRoleColumn != null)
					{
						TemplateWorksheet.Cell(tmpStartRow, (int)UserRoleColumn).Value = roleModels.FirstOrDefault(u => u.ID == user.RoleID).ShortDescription;
					}
					tmpStartRow++;
				}
				if (tmpStartRow - 1 > DataEndRow)
					DataEndRow = tmpStartRow - 1;
				return TemplateWorksheet.Range(startRow, (int)UsersSectionStartColumn, tmpStartRow - 1, (int)UsersSectionEndColumn);
			}

			return null;
		}

		/// <summary>
		/// Sets the documents data for a specific contract
		/// </summary>
		/// <param name="objItem">Contract to fill in documents section</param>
		/// <param name="appRoot"></param>
		/// <returns></returns>
		public IXLRange SetDocumentsData(Contract objItem, string appRoot, int startRow)
		{
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			int tmpStartRow = startRow;
			// Each document gets one row. The name cell and the file cell both link to the
			// download address built from appRoot and the document's EntryId, and the file cell
			// also shows that address as text.
			if (DocumentsSectionStartColumn != null && objItem.ContractDocs != null && objItem.ContractDocs.Count() > 0)
			{
				foreach (ContractDoc objDoc in objItem.ContractDocs)
				{
					if (DocumentsNameColumn != null)
					{
						TemplateWorksheet.Cell(tmpStartRow, (int)DocumentsNameColumn).Value = objDoc.DocName;
						TemplateWorksheet.Cell(tmpStartRow, (int)DocumentsNameColumn).Hyperlink = new XLHyperlink(appRoot + "Contract/DownloadFile?docID=" + objDoc.EntryId);
					}

					if (DocumentsDecriptionColumn != null)
						TemplateWorksheet.Cell(tmpStartRow, (int)DocumentsDecriptionColumn).Value = objDoc.DocDescription;

					if (DocumentsFileColumn != null)
					{
						TemplateWorksheet.Cell(tmpStartRow, (int)DocumentsFileColumn).Value = appRoot + "Contract/DownloadFile?docID=" + objDoc.EntryId;
						TemplateWorksheet.Cell(tmpStartRow, (int)DocumentsFileColumn).Hyperlink = new XLHyperlink(appRoot + "Contract/DownloadFile?docID=" + objDoc.EntryId);
					}
					tmpStartRow++;
				}
				if (tmpStartRow - 1 > DataEndRow)
					DataEndRow = tmpStartRow - 1;
				return TemplateWorksheet.Range(startRow, (int)DocumentsSectionStartColumn, tmpStartRow - 1, (int)DocumentsSectionEndColumn);
			}

			return null;
		}

		/// <summary>
		/// Sets the related items data for a specific contract
		/// </summary>
		/// <param name="objItem">Contract to get retrieve related items from</param>
		/// <param name="appRoot"></param>
		/// <returns></returns>
		public IXLRange SetRelatedItemsData(Contract objItem, string appRoot, int startRow)
		{
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			int tmpStartRow = startRow;
			// The section is filled only when the template has it and the item has at least one
			// child or relation.
			if (RelatedSectionStartColumn != null && ((objItem.ContractRelations != null && objItem.ContractRelations.Count() > 0)
				|| (objItem.ChildContracts != null && objItem.ChildContracts.Count() > 0)))
			{
				List<RelatedItemBase> preOrderedRelatedItems = new List<RelatedItemBase>();
				List<Tuple<int, RelatedItemBase>> relatedItemsWithLevel = null;

				// Children are added before relations, so they appear first in both layouts.
				if (objItem.ChildContracts != null) preOrderedRelatedItems.AddRange(objItem.ChildContracts.ToList());
				if (objItem.ContractRelations != null) preOrderedRelatedItems.AddRange(objItem.ContractRelations.ToList());

				// For the all-levels layout, buildRelatedItemsTree receives the flat list and a
				// starting level of 0, and fills relatedItemsWithLevel with level and item pairs.
				if (RelatedItemsStructure == RelatedItemsStructureType.AllLevels)
					buildRelatedItemsTree(ref relatedItemsWithLevel, preOrderedRelatedItems, 0);

				if (RelatedItemsStructure == RelatedItemsStructureType.FirstLevelOnly)
				{
					if (preOrderedRelatedItems.Count() > 0)
					{
						foreach (RelatedItemBase child in preOrderedRelatedItems)
						{
							// The first-level layout writes one row per item across the related
							// columns. Its links use AppRootUrl, given to the reopening
							// constructor, rather than the appRoot argument.
							if (RelatedCategoryColumn != null)
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedCategoryColumn).Value =
									itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == child.CategoryID).NameInPlural;

							if (RelatedLinkTypeColumn != null)
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedLinkTypeColumn).Value = RscDialogs.Child;

							if (RelatedIdColumn != null)
							{
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedIdColumn).Value = child.ContractID;
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedIdColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + child.ContractID);
							}

							if (RelatedNameColumn != null)
							{
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedNameColumn).Value = child.ContractName;
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedNameColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + child.ContractID);
							}

							if (RelatedDescriptionColumn != null)
							{
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedDescriptionColumn).Value = child.ContractDescription;
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedDescriptionColumn).Hyperlink = null;
							}

							if (RelatedItemTypeColumn != null)
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedItemTypeColumn).Value =
									itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == child.ContractTypeID).DescShort;

							if (RelatedStatusColumn != null)
								TemplateWorksheet.Cell(tmpStartRow, (int)RelatedStatusColumn).Value =
									statusModels.FirstOrDefault(x => x.ID == child.StatusID).ShortDescription;
							tmpStartRow++;
						}
					}
				}
				else
				{
					if (relatedItemsWithLevel != null && relatedItemsWithLevel.Count() > 0)
					{
						foreach (Tuple<int, RelatedItemBase> relatedItem in relatedItemsWithLevel)
						{
							// The all-levels layout puts each item into the section's first column
							// as one text, prefixed with one " + " per level. For example, a
							// level-2 item with ID 42 reads " +  + name [42] (type,status)" and
							// links to its view page.
							TemplateWorksheet.Cell(tmpStartRow, (int)RelatedSectionStartColumn).Value =
								(relatedItem.Item1 > 0 ? string.Concat(Enumerable.Repeat(" + ", relatedItem.Item1)) : "") + relatedItem.Item2.ContractName
								+ " [" + relatedItem.Item2.ContractID + "] (" + itemTypeAndCategoryModels.FirstOrDefault(x => x.ContractTypeID == relatedItem.Item2.ContractTypeID).DescShort + "," +
									statusModels.FirstOrDefault(x => x.ID == relatedItem.Item2.StatusID).ShortDescription + ")";

							TemplateWorksheet.Cell(tmpStartRow, (int)RelatedSectionStartColumn).Hyperlink = new XLHyperlink(AppRootUrl + "Contract/ViewMode?contractID=" + relatedItem.Item2.ContractID);
							tmpStartRow++;
						}
					}
				}
				if (tmpStartRow - 1 > DataEndRow)
					DataEndRow = tmpStartRow - 1;
				return TemplateWorksheet.Range(startRow, (int)RelatedSectionStartColumn, tmpStartRow - 1, (int)RelatedSectionEndColumn);
			}

			return null;
		}
		
		/// <summary>
		/// Sets the fields provided in the current template for a specific contract
		/// </summary>
		/// <param name="objItem"></param>
		/// <returns></returns>
		public IXLRange SetFieldGroupData(Contract objItem, Int64 groupID, int startRow)
		{
			// Returns null when the item does not have the group. It also returns null when the
			// group is not open to all roles and the current user's role is in neither its
			// editable nor its visible role list.
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			if (objItem.ContractFieldGroups == null || !objItem.ContractFieldGroups.Any(g => g.EntryId == groupID))
				return null;

			// The user's role is read from the item's own user entry whose EntryId matches UserID.
			Int64 userRole = objItem.ContractUsers.First(u => u.EntryId == UserID).RoleID;
			FieldGroupViewModel groupModel = fieldGroupsModels.First(grp => grp.EntryId == groupID);

			if (!groupModel.AllowToAllRoles && !groupModel.RoleIDsEditable.Any(r => r == userRole) && !groupModel.RoleIDsVisible.Any(r => r == userRole))
				return null;
			
			int tmpStartRow = startRow;
			
			// Writes one row per distinct RecordCounter, in ascending order. A single-record group
			// therefore takes one row, and a multi-record group takes one row per record; for
			// example, counters 0, 0, 1, 2 give three rows.
			if (GroupSections != null && GroupSections.Count() > 0)
			{
				ContractFieldGroup contractGroup = objItem.ContractFieldGroups.FirstOrDefault(g => g.EntryId == groupID);
				if (contractGroup != null)
				{
					if (GroupSections.Any(g => g.Key == contractGroup.EntryId))
					{
						KeyValuePair<Int64, ExcelTableTypeTemplateGroup> kvp = GroupSections.First(g => g.Key == contractGroup.EntryId);
						
						KeyValuePair<ExcelTemplateField, int> fldKvp;
						ExcelFieldValue value;
						foreach (Int64 recordCounter in contractGroup.ContractFields.OrderBy(cd => cd.RecordCounter).Select(cf => cf.RecordCounter).Distinct())
						{
							foreach (ContractField fld in contractGroup.ContractFields.Where(cf => cf.RecordCounter == recordCounter))
							{
								// A field with no catalog ID matches a template column whose
								// catalog ID is blank. Otherwise both the field ID and the catalog
								// ID must match, which mirrors how the template builder writes an
								// associated field's keys.
								if (fld.CatalogFieldID == 0)
									fldKvp = kvp.Value.FieldColumns.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == null);
								else
									fldKvp = kvp.Value.FieldColumns.FirstOrDefault(c => c.Key.FieldID == fld.EntryId && c.Key.CatalogFieldID == fld.CatalogFieldID);

								// When the template has no column for the field, FirstOrDefault
								// yields the default pair (null key, column 0), so such fields are
								// skipped.
								if (!fldKvp.Equals(default(KeyValuePair<ExcelTemplateField, int>)))
								{
									value = new ExcelFieldValue(this, objItem, fld);
									// Only the first available of number, date or non-blank text
									// is written, and a number gets its format when one is given.
									// A hyperlink is added regardless of which value was written.
									if (value.ValueNumeric != null)
									{
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).Value = value.ValueNumeric;
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).DataType = XLDataType.Number;

										if (value.NumberFormat != null)
											TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).Style.NumberFormat.Format = value.NumberFormat;
									}
									else if (value.ValueDate != null)
									{
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).Value = value.ValueDate;
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).DataType = XLDataType.DateTime;
									}
									else if (!string.IsNullOrWhiteSpace(value.ValueText))
									{
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).Value = value.ValueText;
									}
									if (value.Hyperlink != null)
									{
										TemplateWorksheet.Cell(tmpStartRow, (int)fldKvp.Value).Hyperlink = value.Hyperlink;
									}
								}
							}
							// The row advances after each record, even when none of that record's
							// fields had a column.
							tmpStartRow++;
						}
						if (tmpStartRow - 1 > DataEndRow)
							DataEndRow = tmpStartRow - 1;
						// The returned range covers the group's full column block over all of its
						// record rows.
						return TemplateWorksheet.Range(startRow, kvp.Value.StartColumn, tmpStartRow - 1, kvp.Value.EndColumn);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes the 4 key rows which indicate structure and order of data columns in the document
		/// </summary>
		public void RemoveKeysAngGroups()
		{
			// Requires a worksheet and intact keys, and rethrows any stored parse failure, like
			// the data methods.
			if (this.TemplateWorksheet == null)
				throw new InvalidOperationException("Template has no Worksheet");
			if (!keysAvailable)
				throw new InvalidOperationException("Template cannot be used - its keys were either not initialized properly, or they were removed by a call to the RemoveKeysFromTemplate function");
			if (ProcessException != null)
				throw ProcessException;
			
			// Rows are deleted bottom-up because each deletion shifts the rows below it upward.
			// Removing the catalog, linked-entity, field-ID and group-ID rows in that order keeps
			// each stored row number pointing at the intended row. Afterward the section headers
			// stay in place and the field names move up four rows, directly beneath them.
			TemplateWorksheet.Row(CatalogFieldIdsRow).Delete();
			TemplateWorksheet.Row(LinkedEntitiesIdsRow).Delete();
			TemplateWorksheet.Row(FieldIdsRow).Delete();
			TemplateWorksheet.Row(GroupIDsRow).Delete();
			
			// The stored row numbers no longer match the sheet, so the template is marked as
			// unusable for any further data writes.
			keysAvailable = false;
		}

		private IXLRange SetPropertiesSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			// The key and name arrays are paired by index, so key i and name i land in the same
			// column. Only the names' length sets the section's width.
			int[] fieldKeys = new int[] { -101, -102, -103, -104, -105, -106, -107, -108 };
			string[] fieldNames = new string[] { RscFieldNames.SystemID, RscFieldNames.Contract_ParentContract, RscFieldNames.ContactTitle,
				RscFieldNames.Contract_Description, RscFieldNames.ContractType, RscFieldNames.ContractStatus, RscFieldNames.DateCreated, RscFieldNames.UpdateDate };
			// -100 is the key the reopening constructor searches for to anchor the layout.
			return setSectionOfTableTypeTemplate(RscFieldNames.Contract_properties_general, -100, false, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		private IXLRange SetEventsSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			int[] fieldKeys = new int[] { -201, -202, -203, -204 };
			string[] fieldNames = new string[] { RscFieldNames.EventType, RscFieldNames.ActivityName, RscFieldNames.ActivityDescription, RscFieldNames.ActivityStart };
			// Events and documents pass true, which gives the key row a plain "0" number format.
			return setSectionOfTableTypeTemplate(RscFieldNames.Contract_tab_Events, -200, true, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		private IXLRange SetAlertsSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			int[] fieldKeys = new int[] { -301, -305, -302, -303, -304 };
			string[] fieldNames = new string[] { RscFieldNames.ActivityNameOrAlertTitle, RscFieldNames.AlertDescription, RscFieldNames.TodoMsgTypeName,
				RscFieldNames.TodoDate, RscFieldNames.TodoRecipients };
			return setSectionOfTableTypeTemplate(RscFieldNames.Contract_tab_Alerts, -300, false, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		private IXLRange SetUsersSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			int[] fieldKeys = new int[] { -401, -402 };
			string[] fieldNames = new string[] { RscFieldNames.UserFullName, RscFieldNames.UserRole };
			return setSectionOfTableTypeTemplate(RscFieldNames.Contract_tab_AuthorizedEntities, -400, false, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		private IXLRange SetDocsSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			int[] fieldKeys = new int[] { -501, -502, -503 };
			string[] fieldNames = new string[] { RscFieldNames.DocName, RscFieldNames.DocDescription, RscActions.FieldType_DocumentLink };
			return setSectionOfTableTypeTemplate(RscFieldNames.Contract_tab_AttachedDocuments, -500, true, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		private IXLRange SetRelatedItemsSectionOfTableTypeTemplate(int startRowIndex, int startColIndex)
		{
			int[] fieldKeys = new int[] { -601, -602, -603, -604, -605, -606, -607 };
			string[] fieldNames = new string[] { RscFieldNames.Category, RscDialogs.LinkType, RscFieldNames.SystemID, RscFieldNames.ContactTitle,
				RscFieldNames.Contract_Description, RscFieldNames.ContractType, RscFieldNames.ContractStatus };
			// The header joins two resource texts. Key -600 makes a reopened template use the
			// first-level related items layout.
			return setSectionOfTableTypeTemplate(RscFieldNames.RelatedItem + "(" + RscFieldNames.RelatedItemsExcelNote + ")", -600, false, fieldKeys, fieldNames, startRowIndex, startColIndex);
		}

		/// <summary>
		/// Writes a section header, its key, the keys of its fields and the field names
		/// </summary>
		private IXLRange setSectionOfTableTypeTemplate(string sectionTitle, int sectionKey, bool sectionKeyRowAsNumber,
			int[] fieldKeys, string[] fieldNames, int startRowIndex, int startColIndex)
		{
			// The title goes at startRowIndex, the section key one row down, the field keys two
			// rows down and the names five rows down. The linked-entity and catalog rows, three
			// and four rows down, stay empty for these fixed sections.
			TemplateWorksheet.Cell(startRowIndex, startColIndex).Value = sectionTitle;
			TemplateWorksheet.Cell(startRowIndex, startColIndex).Style.Font.Bold = true;
			TemplateWorksheet.Cell(startRowIndex + 1, startColIndex).Value = sectionKey;
			if (sectionKeyRowAsNumber)
				TemplateWorksheet.Row(startRowIndex + 1).Style.NumberFormat.Format = "0";

			for (int i = 0; i < fieldKeys.Length; i++)
				TemplateWorksheet.Cell(startRowIndex + 2, startColIndex + i).Value = fieldKeys[i];

			for (int i = 0; i < fieldNames.Length; i++)
				TemplateWorksheet.Cell(startRowIndex + 5, startColIndex + i).Value = fieldNames[i];

			int endColIndex = startColIndex + fieldNames.Length - 1;
			TemplateWorksheet.Row(startRowIndex + 5).Cells(startColIndex, endColIndex).Style.Font.Bold = true;
			// The six-row block is returned so that the caller can start the next section after
			// its last column.
			return TemplateWorksheet.Range(startRowIndex, startColIndex, startRowIndex + 5, endColIndex);
		}

		private IXLRange SetFieldGroupSectionOfTableTypeTemplate(FieldGroupViewModel grpSingle, int startRowIndex, int startColIndex)
		{
			// A group's name and ID go only in the header and key rows of its first column. The
			// reopening constructor relies on this to find where each group starts.
			TemplateWorksheet.Cell(startRowIndex, startColIndex).Value = grpSingle.FieldGroupName;
			TemplateWorksheet.Cell(startRowIndex, startColIndex).Style.Font.Bold = true;
			TemplateWorksheet.Cell(startRowIndex + 1, startColIndex).Value = grpSingle.EntryId;

			int fieldIndex = 0;
			IEnumerable<ContractFieldViewModel> orderedFields;
			// If any field lacks a display order, the whole group is sorted by name instead, so
			// columns never mix the two orders.
			if (grpSingle.Fields.Any(y => !y.DisplayOrder.HasValue))
				orderedFields = grpSingle.Fields.OrderBy(x => x.FieldName);
			else
				orderedFields = grpSingle.Fields.OrderBy(x => x.DisplayOrder);

			foreach (ContractFieldViewModel field in orderedFields)
			{
				// A plain field writes its own ID in the field-ID row. An associated field writes
				// the ID of the field it is associated to, its linked entity ID, and its own ID in
				// the catalog row; SetFieldGroupData later matches on these.
				if (field.AssociatedToFieldID == 0)
				{
					TemplateWorksheet.Cell(startRowIndex + 2, startColIndex + fieldIndex).Value = field.EntryId;
				}
				else
				{
					TemplateWorksheet.Cell(startRowIndex + 2, startColIndex + fieldIndex).Value = field.AssociatedToFieldID;
					TemplateWorksheet.Cell(startRowIndex + 3, startColIndex + fieldIndex).Value = field.LinkedEntityID;
					TemplateWorksheet.Cell(startRowIndex + 4, startColIndex + fieldIndex).Value = field.EntryId;
				}
				TemplateWorksheet.Cell(startRowIndex + 5, startColIndex + fieldIndex).Value = field.FieldName;
				fieldIndex++;
			}

			// The field-name row is bolded over exactly the columns written; fieldIndex counts
			// them, so the block ends at startColIndex + fieldIndex - 1.
			TemplateWorksheet.Row(startRowIndex + 5).Cells(startColIndex, startColIndex + fieldIndex - 1).Style.Font.Bold = true;
			return TemplateWorksheet.Range(startRowIndex, startColIndex, startRowIndex + 5, startColIndex + fieldIndex - 1);
		}
	}
}
