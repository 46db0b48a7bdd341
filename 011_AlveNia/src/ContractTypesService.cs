/*
 * Moves a contract type out to, and back in from, a serializable snapshot.
 * PrepareContractTypeXMLData loads the stored contract type and copies several values into a
 * ContractTypesXML holding one ContractTypeInfo: the display order, the external ID, the inactive
 * flag, the View/Edit/Summary visibility integers and the per-culture texts.
 * GetContractTypesToSave takes such a snapshot and builds a new ContractTypeDto from it.
 * ContractType.GetListFromDto then turns that DTO into system-table entries ready to save. The
 * snapshot's own ID is dropped on the way back in, so loading produces a new contract type rather
 * than updating the source one. The remaining classes are plain value holders for scale and series
 * data.
 */
using System;
using System.Xml.Serialization;
using CyleFen;
using BelneVio;
using System.Collections.Generic;
using AlveNia.SystemTables;

namespace AlveNia
{
    /// <summary>
    /// Root of the snapshot; the ContractType field is initialized inline, so a fresh instance
    /// already holds an empty ContractTypeInfo.
    /// </summary>
    [Serializable]
    public class ContractTypesXML
    {
        #region Get composite XML for contract type
        /// <summary>
        /// Passes null as the context, leaving GetEfContractTypeByID to decide how to connect. If
        /// no contract type has this ID, the returned container still holds the default
        /// ContractTypeInfo, with ID 0, Inactive false and no texts, rather than null.
        /// </summary>
        public static ContractTypesXML PrepareContractTypeXMLData(long ContractTypeID)
        {
            CyleFen.ContractType efContractType = AlveNia.SystemTables.ContractType.GetEfContractTypeByID(ContractTypeID, null);
            ContractTypesXML containerXml = new ContractTypesXML();
            //fill all data
            if (efContractType != null)
            {
                #region ContractTypeInfo
                ContractTypeInfo programContractType = new ContractTypeInfo();
                programContractType.ID = efContractType.ContractTypeID;
                programContractType.ExternalID = efContractType.ExternalID;
                programContractType.DisplayOrder = efContractType.DisplayOrder;
                programContractType.Inactive = efContractType.Inactive;

                programContractType.IsVisibleViewSummary = efContractType.IsVisibleViewSummary;
                programContractType.IsVisibleEditSummary = efContractType.IsVisibleEditSummary;
                programContractType.IsVisibleViewProperty = efContractType.IsVisibleViewProperty;
                programContractType.IsVisibleEditProperty = efContractType.IsVisibleEditProperty;
                programContractType.IsVisibleSummaryProperty = efContractType.IsVisibleSummaryProperty;
                programContractType.IsVisibleViewEvent = efContractType.IsVisibleViewEvent;
                programContractType.IsVisibleEditEvent = efContractType.IsVisibleEditEvent;
                programContractType.IsVisibleSummaryEvent = efContractType.IsVisibleSummaryEvent;
                programContractType.IsVisibleViewAlert = efContractType.IsVisibleViewAlert;
                programContractType.IsVisibleEditAlert = efContractType.IsVisibleEditAlert;
                programContractType.IsVisibleSummaryAlert = efContractType.IsVisibleSummaryAlert;
                programContractType.IsVisibleViewAuthorization = efContractType.IsVisibleViewAuthorization;
                programContractType.IsVisibleEditAuthorization = efContractType.IsVisibleEditAuthorization;
                programContractType.IsVisibleSummaryAuthorization = efContractType.IsVisibleSummaryAuthorization;
                programContractType.IsVisibleViewDocument = efContractType.IsVisibleViewDocument;
                programContractType.IsVisibleEditDocument = efContractType.IsVisibleEditDocument;
                programContractType.IsVisibleSummaryDocument = efContractType.IsVisibleSummaryDocument;

                programContractType.IsVisibleViewSpecialField = efContractType.IsVisibleViewSpecialField;
                programContractType.IsVisibleEditSpecialField = efContractType.IsVisibleEditSpecialField;
                programContractType.IsVisibleSummarySpecialField = efContractType.IsVisibleSummarySpecialField;

                programContractType.IsVisibleViewGallery = efContractType.IsVisibleViewGallery;
                programContractType.IsVisibleEditGallery = efContractType.IsVisibleEditGallery;
                programContractType.IsVisibleSummaryGallery = efContractType.IsVisibleSummaryGallery;

                programContractType.IsVisibleViewApplication = efContractType.IsVisibleViewApplication;
                programContractType.IsVisibleEditApplication = efContractType.IsVisibleEditApplication;
                programContractType.IsVisibleSummaryApplication = efContractType.IsVisibleSummaryApplication;


                // Produces one ContractTypeTexts per language row. The culture code is trimmed of
                // padding, and empty descriptions become null so they show as absent rather than
                // as empty strings; e.g. a DescLong of "" becomes null while a DescShort of
                // "Lease" is kept.
                foreach (ContractTypesLNG item in efContractType.ContractTypesLNGs)
                {
                    ContractTypeTexts textItem = new ContractTypeTexts();
                    textItem.CultureID = item.CultureId.Trim();
                    textItem.DescShort = string.IsNullOrEmpty(item.DescShort) ? null : item.DescShort;
                    textItem.DescLong = string.IsNullOrEmpty(item.DescLong) ? null : item.DescLong;

                    programContractType.ContractTypeTexts.Add(textItem);

                }
                // Assigned only when the type was found; otherwise the initializer's empty
                // ContractTypeInfo stays in place.
                containerXml.ContractType = programContractType;

                #endregion
            }


            return containerXml;


        }
        #endregion

        #region ContractTypeXML Transformation to SysTableEntryBase Collection
        /// <summary>
        /// Transforms ContractionTypes XML data into SysTableEntryBase collection that will be used to save data to sql
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetContractTypesToSave(ContractTypesXML transformedXMLData, long? categoryID = null)
        {
            // Starts empty, so a snapshot whose ContractType is null yields an empty list; the
            // snapshot argument itself must not be null.
            List<SysTableEntryBaseOfBase> entriesToSave = new List<SysTableEntryBaseOfBase>();
            if (transformedXMLData.ContractType != null)
            {
                // Builds a single DTO marked New and not Deleted so it is saved as a new contract
                // type; every display and visibility setting is copied unchanged from the
                // snapshot.
                ContractTypeDto ct = new ContractTypeDto();

                ct.Deleted = false;
                ct.New = true;

                ct.DisplayOrder = transformedXMLData.ContractType.DisplayOrder;
                ct.ExternalID = transformedXMLData.ContractType.ExternalID;
                ct.Inactive = transformedXMLData.ContractType.Inactive;

                ct.IsVisibleViewSummary = transformedXMLData.ContractType.IsVisibleViewSummary;
                ct.IsVisibleEditSummary = transformedXMLData.ContractType.IsVisibleEditSummary;
                ct.IsVisibleViewProperty = transformedXMLData.ContractType.IsVisibleViewProperty;
                ct.IsVisibleEditProperty = transformedXMLData.ContractType.IsVisibleEditProperty;
                ct.IsVisibleSummaryProperty = transformedXMLData.ContractType.IsVisibleSummaryProperty;
                ct.IsVisibleViewEvent = transformedXMLData.ContractType.IsVisibleViewEvent;
                ct.IsVisibleEditEvent = transformedXMLData.ContractType.IsVisibleEditEvent;
                ct.IsVisibleSummaryEvent = transformedXMLData.ContractType.IsVisibleSummaryEvent;
                ct.IsVisibleViewAlert = transformedXMLData.ContractType.IsVisibleViewAlert;
                ct.IsVisibleEditAlert = transformedXMLData.ContractType.IsVisibleEditAlert;
                ct.IsVisibleSummaryAlert = transformedXMLData.ContractType.IsVisibleSummaryAlert;
                ct.IsVisibleViewAuthorization = transformedXMLData.ContractType.IsVisibleViewAuthorization;
                ct.IsVisibleEditAuthorization = transformedXMLData.ContractType.IsVisibleEditAuthorization;
                ct.IsVisibleSummaryAuthorization = transformedXMLData.ContractType.IsVisibleSummaryAuthorization;
                ct.IsVisibleViewDocument = transformedXMLData.ContractType.IsVisibleViewDocument;
                ct.IsVisibleEditDocument = transformedXMLData.ContractType.IsVisibleEditDocument;
                ct.IsVisibleSummaryDocument = transformedXMLData.ContractType.IsVisibleSummaryDocument;

                ct.IsVisibleViewSpecialField = transformedXMLData.ContractType.IsVisibleViewSpecialField;
                ct.IsVisibleEditSpecialField = transformedXMLData.ContractType.IsVisibleEditSpecialField;
                ct.IsVisibleSummarySpecialField = transformedXMLData.ContractType.IsVisibleSummarySpecialField;

                ct.IsVisibleViewGallery = transformedXMLData.ContractType.IsVisibleViewGallery;
                ct.IsVisibleEditGallery = transformedXMLData.ContractType.IsVisibleEditGallery;
                ct.IsVisibleSummaryGallery = transformedXMLData.ContractType.IsVisibleSummaryGallery;

                ct.IsVisibleViewApplication = transformedXMLData.ContractType.IsVisibleViewApplication;
                ct.IsVisibleEditApplication = transformedXMLData.ContractType.IsVisibleEditApplication;
                ct.IsVisibleSummaryApplication = transformedXMLData.ContractType.IsVisibleSummaryApplication;

                // The snapshot's ID is not used: -1 together with New = true marks an entry that
                // has no database key yet. ParentContractTypeID is set only when a category is
                // passed, otherwise it keeps the DTO's default.
                ct.ID = -1;
                if (categoryID != null)
                {
                    ct.ParentContractTypeID = (long)categoryID;
                }

                // Languages and EntryTexts are parallel lists filled in the same loop, so index i
                // of each refers to the same culture; the culture is recorded only in Languages.
                ct.EntryTexts = new List<SysTableEntryText>();
                ct.Languages = new List<string>();

                foreach (ContractTypeTexts text in transformedXMLData.ContractType.ContractTypeTexts)
                {
                    ct.Languages.Add(text.CultureID);

                    string descShort = string.Empty;
                    string descLong = string.Empty;

                    // Strips CDATA markers wherever they occur, e.g. "<![CDATA[Lease A]]>" becomes
                    // "Lease A". A null or empty description becomes string.Empty here, the
                    // reverse of the null used when exporting.
                    if (!string.IsNullOrEmpty(text.DescShort))
                    {
                        descShort = text.DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    if (!string.IsNullOrEmpty(text.DescLong))
                    {
                        descLong = text.DescLong.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    ct.EntryTexts.Add(new SysTableEntryText { DescShort = descShort, DescLong = descLong, });
                }

                // Wraps the one DTO in a list and converts it with null for both remaining
                // arguments; the result replaces the empty list created above.
                entriesToSave = AlveNia.SystemTables.ContractType.GetListFromDto(new List<SysTableEntryBaseDto> { ct }, null, null);
            }
            return entriesToSave;
        }

        #endregion

        /// <summary>
        /// Defaults to an empty ContractTypeInfo; PrepareContractTypeXMLData replaces it only when
        /// the contract type exists.
        /// </summary>
        public ContractTypeInfo ContractType = new ContractTypeInfo();

    }

    /// <summary>
    /// Serializable copy of a contract type's scalar settings; the visibility values are integers
    /// copied as read in both directions, with no range check on either side.
    /// </summary>
    [Serializable]
    public class ContractTypeInfo
    {

        public long ID { get; set; }
        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }

        public bool Inactive { get; set; }

        public int IsVisibleViewSummary { get; set; }
        public int IsVisibleEditSummary { get; set; }
        public int IsVisibleViewProperty { get; set; }
        public int IsVisibleEditProperty { get; set; }
        public int IsVisibleSummaryProperty { get; set; }
        public int IsVisibleViewEvent { get; set; }
        public int IsVisibleEditEvent { get; set; }
        public int IsVisibleSummaryEvent { get; set; }
        public int IsVisibleViewAlert { get; set; }
        public int IsVisibleEditAlert { get; set; }
        public int IsVisibleSummaryAlert { get; set; }
        public int IsVisibleViewAuthorization { get; set; }
        public int IsVisibleEditAuthorization { get; set; }
        public int IsVisibleSummaryAuthorization { get; set; }
        public int IsVisibleViewDocument { get; set; }
        public int IsVisibleEditDocument { get; set; }
        public int IsVisibleSummaryDocument { get; set; }

        public int IsVisibleViewSpecialField { get; set; }
        public int IsVisibleEditSpecialField { get; set; }
        public int IsVisibleSummarySpecialField { get; set; }

        public int IsVisibleViewGallery { get; set; }
        public int IsVisibleEditGallery { get; set; }
        public int IsVisibleSummaryGallery { get; set; }

        public int IsVisibleViewApplication { get; set; }
        public int IsVisibleEditApplication { get; set; }
        public int IsVisibleSummaryApplication { get; set; }

        public List<ContractTypeTexts> ContractTypeTexts { get; set; }

        /// <summary>
        /// Creates the texts list up front so a new instance can take texts through Add straight
        /// away, as PrepareContractTypeXMLData does.
        /// </summary>
        public ContractTypeInfo()
        {
            ContractTypeTexts = new List<ContractTypeTexts>();
        }
    }

    /// <summary>
    /// Texts for one culture: CultureID holds the trimmed culture code, and a null description
    /// stands for missing text.
    /// </summary>
    [Serializable]
    public class ContractTypeTexts
    {
        public string CultureID { get; set; }
        public string DescShort { get; set; }

        public string DescLong { get; set; }

    }

    /// <summary>
    /// Pairs a value with its display text for one scale element; being internal, it is visible
    /// only within this assembly.
    /// </summary>
    internal class pointValues
    {
        public string ValueForScaleElement { get; set; }
        public string TextForScaleElement { get; set; }
    }

    /// <summary>
    /// Value, display text and description of a scale point, all held as strings.
    /// </summary>
    public class ScaleElement
    {
        public string ActualValue { get; set; }
        public string ValueText { get; set; }
        public string ValueDescription { get; set; }
    }

    /// <summary>
    /// Same shape as ScaleElement plus a drill-down URL string for the point.
    /// </summary>
    public class SeriesElement
    {
        public string ActualValue { get; set; }
        public string ValueText { get; set; }
        public string ValueDescription { get; set; }
        public string ValueDrillDownURL { get; set; }
    }

    /// <summary>
    /// Named series of elements; no constructor creates Elements, so it stays null until a caller
    /// assigns a list.
    /// </summary>
    public class SingleSeries
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<SeriesElement> Elements { get; set; }
    }
}
