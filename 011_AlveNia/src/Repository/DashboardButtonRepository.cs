/*
 * Builds button view models for the dashboard page from dashboard elements whose ElementType is
 * AddRecord or CreateItem. Each element becomes the matching subclass. Its Action is deserialized
 * from the JSON Formula of the element's first display value, or is a new empty action when the
 * element has none. The shared fields are then copied from the element and its dashboard, and the
 * models come back in the order the query yields them.
 */
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using AlveNia.Models.DashboardButtonModels;
using CyleFen;

namespace AlveNia.Repository
{
    public class DashboardButtonRepository
    {
        /// <summary>
        /// get list of DashboardButtonViewModels for all DashboardElements with ElementType of 9 (AddRecord) or 10 (CreateItem)
        /// This is used to load buttons on the page Dashboard/Details.
        /// </summary>
        /// <returns>List of DashboardButtonViewModels</returns>
        public List<DashboardButtonViewModel> GetDashboardButtonModels()
        {
            using (var context = new TopContractsV01Entities())
            {
                var lstDashboardButtonModels = new List<DashboardButtonViewModel>();

                // The filter compares the stored int with the enum values cast to int. The loop
                // body reads the element's display values, dashboard and saved search while the
                // context is still open.
                foreach (DashboardElement element in context.DashboardElements.Where(de =>
                    de.ElementType == (int)ElementType.AddRecord || de.ElementType == (int)ElementType.CreateItem))
                {
                    // Only the first display value is used, and with no ordering given, which row
                    // counts as first is up to the store.
                    DashboardElementDisplayValue displayVal = element.DashboardElementDisplayValues.FirstOrDefault();

                    DashboardButtonViewModel buttonElementModel;
                    switch (element.ElementType)
                    {
                        case (int)ElementType.AddRecord:
                            buttonElementModel = new AddRecordButtonViewModel();
                            // With no display value the button still gets a default-constructed
                            // Action instead of leaving Action null.
                            if (displayVal != null)
                            {
                                ((AddRecordButtonViewModel)buttonElementModel).Action =
                                    JsonHelper.JsonDeserialize<ActionAddRecord>(displayVal.Formula);
                            }
                            else
                            {
                                ((AddRecordButtonViewModel)buttonElementModel).Action = new ActionAddRecord();
                            }
                            break;
                        case (int)ElementType.CreateItem:
                            buttonElementModel = new CreateItemButtonViewModel();
                            if (displayVal != null)
                            {
                                ((CreateItemButtonViewModel)buttonElementModel).Action =
                                    JsonHelper.JsonDeserialize<ActionCreateItem>(displayVal.Formula);
                            }
                            else
                            {
                                ((CreateItemButtonViewModel)buttonElementModel).Action = new ActionCreateItem();
                            }
                            break;
                        default:
                            buttonElementModel = new DashboardButtonViewModel();
                            break;

                    }

                    buttonElementModel.ID = element.DashboardElementId;
                    buttonElementModel.DashboardId = element.DashboardId;
                    buttonElementModel.DashboardUserId = element.Dashboard.UserId;
                    buttonElementModel.ButtonText = element.ChartTitle;
                    buttonElementModel.DateCreated = element.DateCreated;
                    buttonElementModel.UpdateDate = element.UpdateDate;
                    buttonElementModel.DisplayProperties = element.DisplayProperties;
                    buttonElementModel.DisplaySizeHeight = element.DisplaySizeHeight;
                    buttonElementModel.DisplaySizeWidth = element.DisplaySizeWidth;
                    // The stored int is cast back to ElementType; because of the query filter it
                    // is AddRecord or CreateItem here.
                    buttonElementModel.ElementType = (ElementType) element.ElementType;
                    // An element with no saved search leaves SaveSearchID at its default value.
                    if (element.SaveSearch != null)
                    {
                        buttonElementModel.SaveSearchID = element.SaveSearch.SearchId;
                    }

                    lstDashboardButtonModels.Add(buttonElementModel);
                }

                return lstDashboardButtonModels;
            }
        }
    }
}
