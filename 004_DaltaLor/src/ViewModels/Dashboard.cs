/*
 * Builds the dashboard page's data for the signed-in user, read from InfoPipe, which comes from
 * the base class. The two contract methods load contract ids into contractIDs and wrap each id in
 * a ContractSearchResult that carries the user's edit right. Contracts keeps the order of the ids.
 * The dashboard methods read the dashboard table through SysTableCommonManager. GetXmlData turns
 * the first dashboard's elements into gauge-chart XML held in XmlDataInformation. Each Get method
 * fills its own property, which the view reads after the call, and the methods do not depend on
 * one another.
 */
namespace DaltaLor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using AlbeRio;
    using BelneVio;
    using AlveNia;
    using AlveNia.DasboardTables;

    public class Dashboard : BaseModelWithContracts
    {
        /// <summary>
        /// Holds the ids from whichever contract method ran last; it is only used to build
        /// Contracts.
        /// </summary>
        private List<long> contractIDs;
        public List<ContractSearchResult> Contracts { get; set; }

        public List<DashboardDtos> dashboard {get; set;}

        public string XmlDataInformation { get; set; }

        /// <summary>
        /// Only the paging method sets this, so it stays 0 after GetContractsList.
        /// </summary>
        public int TotalRecords { get; set; }

        public Dashboard(HttpContextBase httpContext)
            : base(httpContext)
        {
        }

        public void GetContractsList(long rootEntityTypeID)
        {
            this.contractIDs = AlveNia.Contracts.GetLastTenContracts((int)this.InfoPipe.User.ID.Value, rootEntityTypeID);

            // A new list replaces the old one on each call, and the edit check runs once per
            // contract id.
            this.Contracts = new List<ContractSearchResult>();
            foreach (long contractId in contractIDs)
                this.Contracts.Add(new ContractSearchResult(contractId, Utils.UserCanEditContract(contractId, InfoPipe), this.InfoPipe.User.ID.Value));
        }

        public void GetContractsListByPaging(PagingModel model)
        {
            // The result pairs the page's contract ids (Key) with a total count (Value), and the
            // user's default culture is passed along with the paging model.
            var result = AlveNia.Contracts.GetLastTenContractsByPaging((int)this.InfoPipe.User.ID.Value, this.InfoPipe.User.DefaultCultureIdentifier, model);
            // Convert.ToInt32 accepts the total whatever its numeric type, and it throws rather
            // than wrapping if the total exceeds the int range.
            this.TotalRecords = Convert.ToInt32(result.Value);
            this.contractIDs = result.Key;
            this.Contracts = new List<ContractSearchResult>();
            foreach (long contractId in contractIDs)
                this.Contracts.Add(new ContractSearchResult(contractId, Utils.UserCanEditContract(contractId, InfoPipe), this.InfoPipe.User.ID.Value));
        }

        /// <summary>
        /// Runs the same query as GetDashboardInformation but keeps the result in the dashboard
        /// property. The culture is fixed at "en-US" whatever the user's culture, and the three
        /// trailing flags are all false.
        /// </summary>
        public void GetDashboard(long UserID)
        {
            SysTableCommonManager mgr = new SysTableCommonManager();
            List<DashboardDtos> dash = mgr.GetDashboardTable(UserID, "en-US", false, false, false);
            dashboard = dash;
        }

        public List<DashboardDtos> GetDashboardInformation(long UserID)
        {
            SysTableCommonManager mgr = new SysTableCommonManager();
            List<DashboardDtos> dash = mgr.GetDashboardTable(UserID, "en-US", false, false, false);
            return dash;
        }

        /// <summary>
        /// Only the first dashboard DTO is used. When there is none, or it has no elements,
        /// XmlDataInformation is still overwritten with an empty result, which clears any earlier
        /// chart.
        /// </summary>
        public void GetXmlData(long UserID)
        {
            DashboardDtos dashboardDto = GetDashboardInformation(UserID).FirstOrDefault();
            StringBuilder strXML = new StringBuilder();

            if (dashboardDto != null && dashboardDto.DashboardElement != null)
            {
                int count = dashboardDto.DashboardElement.Count();
                if (count > 0)
                {                                     
                    foreach (DashboardElementDtos element in dashboardDto.DashboardElement)
                    {
                        string dsFormula;
                        // Only type 1 produces output: a half-circle gauge from 0 to 100 with a
                        // percent suffix.
                        switch (element.DisplaySeriesType)
                        {
                            case 1:
                                dsFormula = "";
                                dsFormula = element.ScaleFormula;
                                #region Chart XML                                                                                     
                                strXML.Append(@"<chart lowerLimit='0'
                              upperLimit='100'
                              lowerLimitDisplay='Bad'
                              upperLimitDisplay='Good' 
                              gaugeStartAngle='180'
                              gaugeEndAngle='0'
                              palette='1'
                              numberSuffix='%' 
                              tickValueDistance='20' 
                              showValue='1'
                              editMode='1'>");

                                // The three colour bands split the 0–100 scale at 75 and 90, so a
                                // dial value of 82 falls in the middle band.
                                strXML.Append(@" <colorRange>
                              <color minValue='0' maxValue='75' code='FF654F'/>
                              <color minValue='75' maxValue='90' code='F6BD0F'/>
                              <color minValue='90' maxValue='100' code='8BBA00'/>
                             </colorRange>");

                                // The element's ScaleFormula is inserted as the dial value exactly
                                // as given, so a formula of "82" yields value='82'.
                                strXML.AppendFormat(@"<dials>
                             <dial value='{0}' rearExtension='30' bgColor='666666,FFFFFF,666666' />
                             </dials>", dsFormula);

                                strXML.Append(@"</chart>");
                                #endregion
                                break;
                            case 2:
                                break;
                        }
                    }
                }
            }            
            XmlDataInformation = strXML.ToString();
        }
    }

    /// <summary>
    /// Has no members besides its empty constructor. The loop above iterates DashboardElementDtos,
    /// not this type.
    /// </summary>
    public class DashboardElement
    {
        public DashboardElement()
        {
        }
    }
}
