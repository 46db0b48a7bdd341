using CyleFen;
using System.Collections.Generic;
using BelneVio;
using AlveNia.SystemTables;
using System.Linq;

#pragma warning disable 1591 // disable warnings of missing XML comment

namespace AlveNia.DasboardTables
{
    #region AlveNiaTProps

    /// <summary>
    /// A "Sys_DashboardElement" is a standard entry of a <see cref="DashboardElements"/> list. Such an entry contains 
    /// information to create and display a dasboard element such as search result or chart.
    /// </summary>
    public class DashboardElements : SysTableBaseOfBase<DashboardElement>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardElements"/> class including all
        /// "Sys_DashboardElement" entries.
        ///
        /// This constructor always constructed all contained <see cref="DashboardElement"/>
        /// entries.
        /// </summary>
        /// <param name="IncludeInactiveEntries">
        /// This parameter determines if inactive types are included. An entry can be inactive, for 
        /// example if is affected by a domain or language change.
        /// </param>
        /// <param name="UseDisplayOrder"> (optional) Use this parameter to sort the entries by the
        /// Column "DisplayOrder".
        /// </param>
        /// <param name="IncludeAllLanguages"> (optional) Use this parameter to remove duplicate
        /// entries with the same ID but diferent language.
        ///
        /// If this parameter is <code>true</code> or not set then all entries with IDs already 
        /// included are ignored i.e. the first entry in the list selected by other parameters is 
        /// the only entry with that ID always independent of language.
        /// </param>
        /// <param name="CultureIdentifier"> (optional) This sets the gobal/web server default language
        /// for the returning English term. E.g. "en-GB" , "en-US"  ,"fr-FR"
        /// </param>
        /// <param name="contextOrConnectionString"> (optional) (optional) Either the
        /// <see cref="TopContractsV01Entities"/> or the connection sting.
        /// </param>
        /// <returns>
        /// The new <see cref="DashboardElements"/>.
        /// </returns>
        public static DashboardElements Get(
            long DashboardId,            
            bool IncludeInactiveEntries,
            bool UseDisplayOrder = true,
            bool IncludeAllLanguages = true,
            string CultureIdentifier = null,
            object contextOrConnectionString = null)
        {
            var dashboardElements = new DashboardElements();

            dashboardElements.Entries =
                    new List<DashboardElement>();

            // A supplied context is reused, and otherwise a new one is built from the connection
            // string. The same context is then handed to the nested display-value loads.
            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

            // Only the dashboard ID filters the rows. IncludeInactiveEntries, UseDisplayOrder,
            // IncludeAllLanguages and CultureIdentifier do not affect which elements are returned;
            // they are only passed on to the display-value query.
            dashboardElements.Entries.AddRange(
                context.DashboardElements
                    .Where(ent => ent.DashboardId == DashboardId)
                    .ToList() 
                    .Select(ctp => new DashboardElement()
                    {                           
                            ID = ctp.DashboardElementId,
                            SearchId = ctp.SearchId,
                            DashboardId = ctp.DashboardId,
                            DisplaySeriesType = ctp.DisplaySeriesType,
                            ElementType= ctp.ElementType,
                            DisplaySizeHeight = ctp.DisplaySizeHeight,
                            DisplaySizeWidth = ctp.DisplaySizeWidth,
                            XAxis = ctp.XAxis,
                            YAxis = ctp.YAxis,
                            ScaleFormula= ctp.ScaleFormula,
                            ScaleName= ctp.ScaleName,
                            ChartTitle= ctp.ChartTitle,
                            UpdateDate = ctp.UpdateDate,
                            UpdateUserId = ctp.UpdateUserID
                    })
                ); 
           
            // This runs after the elements are materialised. The loop makes one display-value
            // query per element, so a dashboard with n elements costs n + 1 queries.
            foreach (var Element in dashboardElements.Entries)
            {
                // Each element loads its display values through the same context, so all reads
                // share one unit of work. ID must have a value here, or .Value throws. It is
                // narrowed to int, so element IDs must fit in the int range.
                Element.DashboardElementDisplayValues =
                    DashboardElementDisplayValues.Get((int)Element.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context);
            }

            return dashboardElements;
        }

    }

    /// <summary>
    /// A <see cref="DashboardElementDisplayValue"/> List containing all relevant existing Dashboard 
    /// Elements and diplaybar Names.
    /// 
    /// The IDs are unique. The database might containt more than one language. To avoid repeating
    /// the same value in a dropdown multiple times, the constructor allows to filter out also 
    /// entries by the same ID but different language.
    /// </summary>
    public class DashboardElementDisplayValues : SysTableBaseOfBase<DashboardElementDisplayValue>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardElementDisplayValues"/> class including all
        /// "Sys_DashboardElementDisplayValues" entries.
        ///
        /// This constructor always constructed all contained <see cref="DashboardElementDisplayValues"/>
        /// entries.
        /// </summary>
        /// <param name="IncludeInactiveEntries">
        /// This parameter determines if inactive types are included. An entry can be inactive, for 
        /// example if is affected by a domain or language change.
        /// </param>
        /// <param name="UseDisplayOrder"> (optional) Use this parameter to sort the entries by the
        /// Column "DisplayOrder".
        /// </param>
        /// <param name="IncludeAllLanguages"> (optional) Use this parameter to remove duplicate
        /// entries with the same ID but diferent language.
        ///
        /// If this parameter is <code>true</code> or not set then all entries with IDs already 
        /// included are ignored i.e. the first entry in the list selected by other parameters is 
        /// the only entry with that ID always independent of language.
        /// </param>
        /// <param name="CultureIdentifier"> (optional) This sets the gobal/web server default language
        /// for the returning English term. E.g. "en-GB" , "en-US"  ,"fr-FR"
        /// </param>
        /// <param name="contextOrConnectionString"> (optional) (optional) Either the
        /// <see cref="TopContractsV01Entities"/> or the connection sting.
        /// </param>
        /// <returns>
        /// The new <see cref="DashboardElementDisplayValues"/>.
        /// </returns>
        public static DashboardElementDisplayValues Get(
           long DashboardElemnetID,         
            bool IncludeInactiveEntries,
            bool UseDisplayOrder = true,
            bool IncludeAllLanguages = true,
            string CultureIdentifier = null,
            object contextOrConnectionString = null)
        {
            // Entries starts as an empty list, so an element with no display values yields an
            // empty, non-null collection.
            var DashboardElementDisplayValue = new DashboardElementDisplayValues();

            DashboardElementDisplayValue.Entries =
                    new List<DashboardElementDisplayValue>();

            // The same context rule applies here: reuse it when one is passed, or build a new one
            // from the connection string or null.
            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

           // Only the element ID filters the rows. The language, activity and ordering parameters
           // are accepted but do not change the result, and entries come back in database order.
           DashboardElementDisplayValue.Entries.AddRange(
                context.DashboardElementDisplayValues                    
                    .Where(ent => ent.DashboardElementId == DashboardElemnetID)
                    .ToList()
                    .Select(ctp => new DashboardElementDisplayValue()
                    {
                        ID = ctp.DashboardElementDisplayId,
                        DashboardElementId = ctp.DashboardElementId,
                        Name = ctp.Name,
                        Description = ctp.Description,
                        Formula = ctp.Formula,
                        DisplayOrder = (ctp.DisplayOrder == null) ? 0 : ctp.DisplayOrder.Value
                    })
                );

            return DashboardElementDisplayValue;
        }
    }


    /// <summary>
    /// A <see cref="SearchResultsContract"/> is a standard entry of a <see cref="SearchResultsContracts"/> list. Such an entry contains 
    /// information to create and display a search result.
    /// </summary>
    public class SearchResultsContracts : SysTableBaseOfBase<SearchResultsContract>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultsContracts"/> class including all
        /// "SearchResultContract" entries.
        ///
        /// This constructor always constructed all contained <see cref="SearchResultsContract"/>
        /// entries.
        /// </summary>
        public static SearchResultsContracts Get(
            int searchID, bool IncludeInactiveEntries,
            bool UseDisplayOrder = true,
            bool IncludeAllLanguages = true,
            string CultureIdentifier = null,
            object contextOrConnectionString = null)
        {
            var searchResultsContracts = new SearchResultsContracts();

            searchResultsContracts.Entries =
                    new List<SearchResultsContract>();

            // A passed context is reused. Otherwise a new context is created from the connection
            // string or from null.
            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

            // Rows are selected by search ID alone. The other flags are accepted for a signature
            // shared with the other table loaders and have no effect here.
            searchResultsContracts.Entries.AddRange(
                context.SearchResultsContracts
                    .Where(ent => ent.SearchId == searchID)
                    .ToList()
                    .Select(ctp => new SearchResultsContract()
                    {
                         ID = ctp.SearchContractId,
                         SearchId = ctp.SearchId,                         
                         ContractId = ctp.ContractId
                    })
                );
                        
            return searchResultsContracts;
        }
    }

    #endregion AlveNiaTProps
}

#pragma warning restore 1591 // disable warnings of missing XML comment
