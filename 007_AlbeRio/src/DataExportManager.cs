/*
 * Exports catalogs, contract types and field groups as XML strings or files, and catalogs also as
 * an Excel workbook. Each export first asks the matching static XML data class to build a data
 * object. It then either serializes that object with XmlSerializer into a string or passes it to a
 * Create...XMLFile method. Every file-writing method gets its target from GetFilePath, which works
 * out the path inside the StorageManager temp gallery directory, checks it, and deletes any
 * existing file of that name. The Excel export writes a structure sheet row by row with a running
 * row counter, and adds a data sheet with one row per catalog record when data is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using AlveNia;
using BelneVio;
using TopContractsStorage;
using System.Globalization;
using ClosedXML.Excel;
using ValriBex;

namespace AlbeRio
{
    /// <summary>
    /// Holds no fields; each method works only from its arguments, the static XML data classes and
    /// a new StorageManager, so results never depend on earlier calls on the same instance.
    /// </summary>
    public class DataExportManager
    {
        #region Catalog operations
        /// <summary>
        /// Returns Catalog XML as a string
        /// </summary>
        /// <param name="CatalogID"></param>
        /// <param name="IncludeData"></param>
        /// <param name="CultureID"></param>
        /// <returns></returns>
        public string GetCatalogXML(long CatalogID, bool IncludeData, string CultureID)
        {
            CatalogsXML XMLData = GetCatalogXMLData(CatalogID, IncludeData, CultureID);
            StringWriter textWriter = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(CatalogsXML));
            // Because the target is a StringWriter, whose encoding is UTF-16, the XML declaration
            // in the returned string names utf-16. The file variant in CreateCatalogsXMLFile
            // instead declares the StreamWriter's UTF-8 encoding.
            serializer.Serialize(textWriter, XMLData);
            string strXML = textWriter.ToString();
            return strXML;
        }

        /// <summary>
        /// Returns Catalog data as an excel worksheet
        /// </summary>
        /// <param name="catalogID"></param>
        /// <param name="isIncludeData"></param>
        /// <param name="cultureID"></param>
        /// <returns></returns>
        public XLWorkbook GetCatalogExcelWorkSheet(long catalogID, bool isIncludeData, string cultureID)
        {
            // The workbook is built in memory and returned unsaved, so the caller chooses where to
            // save or stream it.
            var xlWorkbook = new XLWorkbook();
            
            // This array fixes the order and count of every language column block: each text pair
            // takes two adjacent columns, en-US first. On the field table, short texts therefore
            // land in columns 7-8 and long texts in 9-10.
            string[] Languages = { "en-US", "he-IL" };

            CatalogsXML XMLData = GetCatalogXMLData(catalogID, isIncludeData, cultureID);

            // fieldNumber is the current row and fieldColumn the current column. Most writes
            // pre-increment them, so ++fieldNumber writes on the row below the last one used.
            int fieldNumber = 1;
            int fieldColumn = 1;

            var ws = xlWorkbook.AddWorksheet(RscMain.CatalogueStructure);

            // header
            ws.Cell(fieldNumber, 1).Value = RscFieldNames.Catalogue;
            ws.Cell(fieldNumber, 1).Style.Fill.SetBackgroundColor(XLColor.Yellow).Font.Bold = true;
            // boldStyle is copied from A1 after A1 got its yellow fill and bold font, so every
            // cell later given boldStyle gets the yellow fill as well, not only bold.
            IXLStyle boldStyle = ws.Cell(1, 1).Style;

            fieldNumber++; fieldColumn = 1;

            // Language labels go to row 2, columns 2 and 3, which are the columns the catalog
            // description rows below use.
            foreach (var lang in Languages)
            {
                ws.Cell(fieldNumber, ++fieldColumn).Value = lang;
                ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
            }

            // catalog info
            ws.Cell(++fieldNumber, 1).Value = "Catalog ID";
            // The catalog ID goes in row 3 and the field group ID in row 4, both in column 2.
            ws.Cell(fieldNumber, 2).Value = XMLData.Catalog.ID;

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.FieldGroupID;
            ws.Cell(fieldNumber, 2).Value = XMLData.CatalogFieldGroup.ID;

            // Catalog descriptions short
            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.ShortDescription;
            fieldColumn = 1;
            foreach (var lang in Languages)
            {
                // FirstOrDefault returns null when the catalog has no text for that culture, and
                // the null-conditional then writes null instead of throwing.
                var txt = XMLData.Catalog.EntryTexts.FirstOrDefault(x => x.CultureID == lang);
                ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescShort;
                ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
            }
            // Writes the he-IL short description into column 3, the same value the loop above
            // wrote; the cell stays empty when the catalog has no he-IL text.
            ws.Cell(fieldNumber, 3).Value = XMLData.Catalog.EntryTexts.FirstOrDefault(x => x.CultureID == "he-IL")?.DescShort;


            // Catalog descriptions long
            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.LongDescription;
            fieldColumn = 1;
            foreach (var lang in Languages)
            {
                var txt = XMLData.Catalog.EntryTexts.FirstOrDefault(x => x.CultureID == lang);
                ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescLong;
                ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
            }

            // Catalog common data

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.DisplayOrder;
            // Display order, external ID and inactive fill rows 7, 8 and 9 in column 2.
            ws.Cell(fieldNumber, 2).Value = XMLData.Catalog.DisplayOrder;

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.External_ID;
            ws.Cell(fieldNumber, 2).Value = XMLData.Catalog.ExternalID;

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.Inactive;
            // Booleans are exported as 1 or 0, here and in the field and list item rows.
            ws.Cell(fieldNumber, 2).Value = XMLData.Catalog.Inactive ? 1 : 0;

            // Styles column 1 from row 1 down to the Inactive row (row 9), so all catalog labels
            // share the header look.
            ws.Range(1, 1, fieldNumber, 1).Style = boldStyle;

            // fields

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.Fields;
            ws.Cell(fieldNumber, 1).Style = boldStyle;

            // This header row spans columns 1-13. Columns 8 and 10 stay blank here because the
            // short and long descriptions each cover two language columns, which the language row
            // below labels.
            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.FieldID;
            ws.Cell(fieldNumber, 2).Value = RscFieldNames.FieldType;
            ws.Cell(fieldNumber, 3).Value = RscFieldNames.EntityFieldUseAsSelector;
            ws.Cell(fieldNumber, 4).Value = RscFieldNames.EntityFieldMakeCopyInContract;
            ws.Cell(fieldNumber, 5).Value = RscFieldNames.EntityFieldAllowEditInContract;
            ws.Cell(fieldNumber, 6).Value = RscFieldNames.DisplayOrder;
            ws.Cell(fieldNumber, 7).Value = RscFieldNames.ShortDescription;
            ws.Cell(fieldNumber, 9).Value = RscFieldNames.LongDescription;
            ws.Cell(fieldNumber, 11).Value = RscFieldNames.DisplayOrder; 
            ws.Cell(fieldNumber, 12).Value = RscFieldNames.External_ID;  
            ws.Cell(fieldNumber, 13).Value = RscFieldNames.Inactive;

            ws.Range(fieldNumber, 1, fieldNumber, 13).Style = boldStyle;

            // Starting at 6 with pre-increment puts the language labels in columns 7-10: en-US and
            // he-IL for the short description, then en-US and he-IL for the long one.
            fieldColumn = 6;            

            fieldNumber++;
            foreach (var lang in Languages)
            {
                ws.Cell(fieldNumber, ++fieldColumn).Value = lang;
                ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
            }
            foreach (var lang in Languages)
            {
                ws.Cell(fieldNumber, ++fieldColumn).Value = lang;
                ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
            }

            // Writes one row per field of the group, in the group's order. The default entity
            // field is matched by field ID and is null when the field has none.
            foreach (var field in XMLData.CatalogFieldGroup.Fields)
            {             
                var catalogField = XMLData.DefaultEntityFields.FirstOrDefault(x => x.FieldID == field.ID);

                // field data
                ws.Cell(++fieldNumber, 1).Value = field.ID;
                // The integer code is cast to FieldTypes and printed as the member name; a code
                // with no matching member prints as its number.
                ws.Cell(fieldNumber, 2).Value = ((FieldTypes)field.FieldType).ToString();
                // Column 3 is 1 only for the field the catalog uses as its selector.
                ws.Cell(fieldNumber, 3).Value = (XMLData.Catalog.SelectorFieldID == field.ID) ? 1 : 0;
                // Column 4 is 1 only for fields that have a default entity field entry and are not
                // the selector, so the selector row never shows 1 in both columns 3 and 4.
                ws.Cell(fieldNumber, 4).Value = (catalogField != null && XMLData.Catalog.SelectorFieldID != field.ID) ? 1 : 0;
                // Column 5 copies IsEditable from the entity field and falls back to 0 when the
                // field has no entity field.
                ws.Cell(fieldNumber, 5).Value = (catalogField != null) ? (catalogField.IsEditable ? 1 : 0) : 0;
                // Column 6 holds the entity field's column number as text, or null when there is
                // no entity field. The field's own display order goes to column 11.
                ws.Cell(fieldNumber, 6).Value = catalogField?.ColumnNumber.ToString();

                // Reset to 6 so the two language loops fill columns 7-10, matching the language
                // row above.
                fieldColumn = 6;
                foreach (var lang in Languages)
                {
                    var txt = field.FieldTexts.FirstOrDefault(x => x.CultureID == lang);
                    ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescShort;
                }
                foreach (var lang in Languages)
                {
                    var txt = field.FieldTexts.FirstOrDefault(x => x.CultureID == lang);
                    ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescLong;
                }

                ws.Cell(fieldNumber, 11).Value = field.DisplayOrder;
                ws.Cell(fieldNumber, 12).Value = field.ExternalID;
                ws.Cell(fieldNumber, 13).Value = field.Inactive ? 1 : 0;

            }

            // Leaves one blank row between the field table and the list section.
            fieldNumber++;
            // list items of list type fields

            ws.Cell(++fieldNumber, 1).Value = RscFieldNames.FieldsList;
            ws.Cell(fieldNumber, 1).Style = boldStyle;

            // headers
            bool headers = true;

            // Only fields whose type code is 10 or 11 get a block here. Each block has a FieldID
            // row, then its item rows, then a blank row from the increment at the end of the loop.
            foreach(var field in XMLData.CatalogFieldGroup.Fields.Where(x => x.FieldType == 11 || x.FieldType == 10))
            {
                // field data
                ws.Cell(++fieldNumber, 1).Value = RscFieldNames.FieldID;
                ws.Cell(fieldNumber, 1).Style = boldStyle;
                ws.Cell(fieldNumber, 2).Value = field.ID;
                
                // The column header and language rows are written only before the first block, and
                // later blocks rely on them. When no field matches, only the FieldsList title is
                // written.
                if (headers)
                {
                    ws.Cell(++fieldNumber, 1).Value = "ValueID";
                    ws.Cell(fieldNumber, 2).Value = RscFieldNames.ShortDescription;
                    ws.Cell(fieldNumber, 4).Value = RscFieldNames.LongDescription;
                    ws.Cell(fieldNumber, 6).Value = RscFieldNames.DisplayOrder;
                    ws.Cell(fieldNumber, 7).Value = RscFieldNames.External_ID;
                    ws.Cell(fieldNumber, 8).Value = RscFieldNames.Inactive;

                    ws.Range(fieldNumber, 1, fieldNumber, 8).Style = boldStyle;

                    // Language labels go in columns 2-5, the columns the item rows use for short
                    // then long texts.
                    fieldColumn = 1;
                    fieldNumber++;
                    foreach (var lang in Languages)
                    {
                        ws.Cell(fieldNumber, ++fieldColumn).Value = lang;
                        ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
                    }

                    foreach (var lang in Languages)
                    {
                        ws.Cell(fieldNumber, ++fieldColumn).Value = lang;
                        ws.Cell(fieldNumber, fieldColumn).Style = boldStyle;
                    }

                    headers = false;

                }

                // Each item row holds the ID in column 1, short texts in 2-3, long texts in 4-5,
                // then display order, external ID and the 0/1 inactive flag in 6-8.
                foreach (var item in field.FieldListItems)
                {

                    ws.Cell(++fieldNumber, 1).Value = item.ID;

                    fieldColumn = 1;
                    foreach (var lang in Languages)
                    {
                        var txt = item.ListItemTexts.FirstOrDefault(x => x.CultureID == lang);
                        ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescShort;
                    }
                    foreach (var lang in Languages)
                    {
                        var txt = item.ListItemTexts.FirstOrDefault(x => x.CultureID == lang);
                        ws.Cell(fieldNumber, ++fieldColumn).Value = txt?.DescLong;
                    }

                    ws.Cell(fieldNumber, 6).Value = item.DisplayOrder;
                    ws.Cell(fieldNumber, 7).Value = item.ExternalID;
                    ws.Cell(fieldNumber, 8).Value = item.Inactive ? 1 : 0;
                }

                fieldNumber++;
            }

            // catalog data

            if (isIncludeData)
            {
                // reset column and row numbers
                fieldNumber = 1;
                fieldColumn = 1;
                var ws1 = xlWorkbook.AddWorksheet(RscMain.ExportData);
                foreach (var field in XMLData.CatalogFieldGroup.Fields)
                {
                    ws1.Cell(fieldNumber, ++fieldColumn).Value = field.ID;
                }

                fieldNumber = 1;
                // Each record gets its own row from row 2 down. Its values follow the same Fields
                // order as the header row, so each value sits under its field ID.
                foreach (var catEntry in XMLData.CatalogRecords)
                {
                    fieldColumn = 1;                    
                    fieldNumber++;

                    // catalog entry ID
                    ws1.Cell(fieldNumber, 1).Value = catEntry.CatalogRecordID;

                    // fields
                    foreach (var field in XMLData.CatalogFieldGroup.Fields)
                    {
                        // First throws InvalidOperationException when a record has no entry for a
                        // field of the group, which aborts the whole workbook export.
                        var dataCell = catEntry.CatalogRecordFields.First(x => x.FieldID == field.ID);

                        fieldColumn++;

                        // Chooses the format from the data cell's own type code, not the group
                        // field's type.
                        var fieldType = (FieldTypes)dataCell.FieldType;
                        if (fieldType == FieldTypes.ListMultiple || fieldType == FieldTypes.ListSingle)
                        {
                            // List fields show the list item name rather than the stored value.
                            ws1.Cell(fieldNumber, fieldColumn).Value = dataCell.ListItemName;
                        }
                        else if (fieldType == FieldTypes.Currency)
                        {
                            ws1.Cell(fieldNumber, fieldColumn).Value = dataCell.FieldValue;
                            if(dataCell.FieldCurrencyName != null)
                            {
                                // Quotes are removed from the currency name because the name is
                                // placed inside a quoted literal of the number format. For
                                // example, a name EUR gives the format 0.00 "EUR".
                                ws1.Cell(fieldNumber, fieldColumn).Style.NumberFormat.Format = "0.00 \"" + dataCell.FieldCurrencyName.Replace("\"", "") + "\"";
                            }
                        }
                        else if (fieldType == FieldTypes.Date)
                        {

                            // Stored dates are expected as eight-digit year-month-day strings. A
                            // value that does not parse, null included, leaves the cell empty. A
                            // parsed value is written as a DateTime, so Excel treats it as a date.
                            if (DateTime.TryParseExact(dataCell.FieldValue, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime date))
                            {
                                ws1.Cell(fieldNumber, fieldColumn).Value = date;
                            }
                        }
                        else
                        {
                            // All other types are written as the stored value unchanged.
                            ws1.Cell(fieldNumber, fieldColumn).Value = dataCell.FieldValue;
                        }

                    }

                }
            }

            return xlWorkbook;
        }

        /// <summary>
        /// Export Catalog to XML
        /// </summary>
        /// <param name="CatalogID"></param>
        /// <param name="IncludeData"></param>
        /// <param name="FileName"></param>
        /// <param name="CultureID"></param>
        /// <returns></returns>
        public bool ExportCatalog(long CatalogID, bool IncludeData, string FileName, string CultureID)
        {
            // Returns false without building data or writing a file when ValidateCatalog rejects
            // the ID. True means the file was written, since errors during writing throw instead.
            if (CatalogsXML.ValidateCatalog(CatalogID))
            {
                CatalogsXML XMLData = GetCatalogXMLData(CatalogID, IncludeData, CultureID);
                CreateCatalogsXMLFile(XMLData, FileName);
                return true;
            }
            else
            { return false; }
        }

        /// <summary>
        /// Prepare CatalogsXML data, and return it
        /// </summary>
        /// <param name="CatalogID"></param>
        /// <param name="IncludeData"></param>
        /// <param name="CultureID"></param>
        /// <returns></returns>
        public CatalogsXML GetCatalogXMLData(long CatalogID, bool IncludeData, string CultureID)
        {
            // Everything the export contains is decided by PrepareCatalogXMLData. The catalog
            // string, file and workbook exports all get their data through this method.
            CatalogsXML XMLData = CatalogsXML.PrepareCatalogXMLData(CatalogID, IncludeData, CultureID);

            return XMLData;
        }

        #endregion

        #region Contract Type operations
        public string GetContractTypeXML(long ContractTypeID)
        {
            // Uses the same in-memory serialization as GetCatalogXML, so the declaration names
            // utf-16.
            ContractTypesXML XMLData = GetContractTypeXMLData(ContractTypeID);
            StringWriter textWriter = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(ContractTypesXML));
            serializer.Serialize(textWriter, XMLData);
            string strXML = textWriter.ToString();
            return strXML;

        }

        public List<long> GetCatalog(List<long> contractIds)
        {
            foreach (var contractId in contractIds)
            {
                
            }
            return new List<long>();
        }

        /// <summary>
        /// Export Contract Type to XML
        /// </summary>
        /// <param name="ContractTypeID"></param>
        /// <returns></returns>
        public void ExportContractType(long ContractTypeID, string FileName)
        {
                // Unlike the catalog and field group exports, this runs no validation step and
                // returns nothing, so failures show only as exceptions.
                ContractTypesXML XMLData = GetContractTypeXMLData(ContractTypeID);
                CreateContractTypesXMLFile(XMLData, FileName);
        }

        /// <summary>
        /// Prepare ContractTypesXML data, and return it
        /// </summary>
        /// <param name="ContractTypeID"></param>
        /// <returns></returns>
        public ContractTypesXML GetContractTypeXMLData(long ContractTypeID)
        {
            ContractTypesXML XMLData = ContractTypesXML.PrepareContractTypeXMLData(ContractTypeID);
            return XMLData;
        }
        #endregion

        #region Field group operations
        /// <summary>
        /// Returns Field Group XML as a string
        /// </summary>
        /// <param name="FieldGroupID"></param>
        /// <returns></returns>
        public string GetFieldGroupXML(long FieldGroupID)
        {
            // Starts as string.Empty so that a failed external-ID validation returns an empty
            // string instead of XML.
            string strXML = string.Empty;
            if (FieldGroupsXML.ValidateGroupExternalIDs(FieldGroupID, false))
            {
                FieldGroupsXML XMLData = GetFieldGroupXMLData(FieldGroupID);
                StringWriter textWriter = new StringWriter();
                XmlSerializer serializer = new XmlSerializer(typeof(FieldGroupsXML));
                serializer.Serialize(textWriter, XMLData);
                strXML = textWriter.ToString();
            }
            return strXML;

        }

        /// <summary>
        /// Export Field group to XML
        /// </summary>
        /// <param name="FieldGroupID"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool ExportFieldGroup(long FieldGroupID, string FileName)
        {
            // Runs the same external-ID check as GetFieldGroupXML, and returns false without
            // writing anything when the check fails.
            if (FieldGroupsXML.ValidateGroupExternalIDs(FieldGroupID, false))
            {
                FieldGroupsXML XMLData = GetFieldGroupXMLData(FieldGroupID);
                CreateFieldGroupsXMLFile(XMLData, FileName);
                return true;
            }
            else
            { return false; }
        }

         /// <summary>
        /// Prepare FieldGroupsXML data, and return it
        /// </summary>
        /// <param name="FieldGroupID"></param>
        /// <returns></returns>
        public FieldGroupsXML GetFieldGroupXMLData(long FieldGroupID)
        {
            FieldGroupsXML XMLData = FieldGroupsXML.PrepareFieldGroupXMLData(FieldGroupID);

            return XMLData;
        }
        #endregion

        #region Create XML File

        /// <summary>
        /// Create Catalogs XML File
        /// </summary>
        /// <param name="XMLData"></param>
        /// <param name="FileName"></param>
        public void CreateCatalogsXMLFile(CatalogsXML XMLData, string FileName)
        {
            // GetFilePath appends .xml to FileName, so callers pass the name without an extension.
            // Any existing file of that name is deleted before serializing starts.
            string filename = GetFilePath(FileName);
            XmlSerializer serializer = new XmlSerializer(typeof(CatalogsXML));

            // The using block disposes the writer, which flushes it and closes the file even if
            // Serialize throws partway.
            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, XMLData);
            }
        }

        /// <summary>
        /// Create Contract Type XML File
        /// </summary>
        /// <param name="XMLData"></param>
        /// <param name="FileName"></param>
        public void CreateContractTypesXMLFile(ContractTypesXML XMLData, string FileName)
        {
            // Same path handling and serialization as CreateCatalogsXMLFile, for contract type
            // data.
            string filename = GetFilePath(FileName);
            XmlSerializer serializer = new XmlSerializer(typeof(ContractTypesXML));

            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, XMLData);
            }
        }

        /// <summary>
        /// Create Field Group XML File
        /// </summary>
        /// <param name="XMLData"></param>
        /// <param name="FileName"></param>
        public void CreateFieldGroupsXMLFile(FieldGroupsXML XMLData, string FileName)
        {
            // Same path handling and serialization as CreateCatalogsXMLFile, for field group data.
            string filename = GetFilePath(FileName);
            XmlSerializer serializer = new XmlSerializer(typeof(FieldGroupsXML));

            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, XMLData);
            }
        }

        /// <summary>
        /// Create XML File From String
        /// </summary>
        /// <param name="XML"></param>
        /// <param name="FileName"></param>
        public void CreateXMLFileFromString(string XML, string FileName)
        {
            try
            {
                string strfilename = GetFilePath(FileName);

                XmlDocument xmlDoc = new XmlDocument();
                // LoadXml parses the text first, so malformed XML throws XmlException before
                // anything is saved. By then GetFilePath has already deleted any old file of that
                // name.
                xmlDoc.LoadXml(XML);
                xmlDoc.Save(strfilename);
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Create text file from strText
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        public void CreateFileFromString(string strText, string fileName, string extension)
        {
            try
            {
                // GetFilePath inserts the dot itself, so the extension is passed without one;
                // "csv" gives name.csv.
                string strfilename = GetFilePath(fileName, extension);

                // false means overwrite rather than append. Encoding.UTF8 makes the writer emit a
                // byte-order mark at the start of the file.
                using (var sw = new StreamWriter(strfilename, false, Encoding.UTF8))
                {
                    sw.Write(strText);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Get Export file path for an XML file
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public string GetFilePath(string FileName)
        {
            // The export directory comes from StorageManager's TempGalleryFilePath and is created,
            // with any missing parents, when absent.
            StorageManager objSM = new StorageManager();
            string strDirectory = objSM.TempGalleryFilePath;

            //check whether directory is created, else create it
            if (!Directory.Exists(strDirectory))
            {
                Directory.CreateDirectory(strDirectory);
            }

            //delete the file if it already exists
            string strFilePath = string.Format("{0}{1}{2}.{3}", strDirectory, Path.DirectorySeparatorChar, FileName, "xml");
            // The path is plain concatenation: directory D and name report give D, a separator,
            // then report.xml. The check runs before the delete, so a name such as ../report or
            // sub/report throws ArgumentException before any file is touched.
            EnsureFileInDirectory(strDirectory, strFilePath);
            // Deleting here means callers always write a fresh file. The old file is gone even if
            // the later write fails.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }

            return strFilePath;
        }

        /// <summary>
        /// returns file path from the given file name and case extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string GetFilePath(string fileName, string extension)
        {
            StorageManager objSM = new StorageManager();
            string strDirectory = objSM.TempGalleryFilePath;

            //check whether directory is created, else create it
            if (!Directory.Exists(strDirectory))
            {
                Directory.CreateDirectory(strDirectory);
            }

            //delete the file if it already exists
            string strFilePath = string.Format("{0}{1}{2}.{3}", strDirectory, Path.DirectorySeparatorChar, fileName, extension);
            // Same check-then-delete order as the XML overload, using the caller's extension
            // instead of xml.
            EnsureFileInDirectory(strDirectory, strFilePath);
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }
            return strFilePath;
        }

        /// <summary>
        /// Makes sure the file path points to a file directly inside the given directory
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <param name="strFilePath"></param>
        private static void EnsureFileInDirectory(string strDirectory, string strFilePath)
        {
            // Both separator kinds are trimmed, so a trailing slash or backslash never makes equal
            // directories compare as different.
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Appending a separator before GetFullPath and then trimming turns the directory into
            // an absolute path with no trailing separator, the same shape GetDirectoryName
            // returns.
            string baseDir = Path.GetFullPath(strDirectory + Path.DirectorySeparatorChar).TrimEnd(separators);
            string fullPath = Path.GetFullPath(strFilePath);
            // GetDirectoryName returns null for a root path; the fallback turns that into an empty
            // string so TrimEnd is never called on null.
            string fileDir = (Path.GetDirectoryName(fullPath) ?? string.Empty).TrimEnd(separators);

            // Rejects a path with no file name part, or one whose resolved parent is not exactly
            // the base directory, comparing without regard to case. With base D, ../report
            // resolves to D's parent and sub/report resolves to D/sub, so both throw.
            if (string.IsNullOrEmpty(Path.GetFileName(fullPath)) ||
                !string.Equals(baseDir, fileDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.");
            }
        }

        #endregion
    }
}
