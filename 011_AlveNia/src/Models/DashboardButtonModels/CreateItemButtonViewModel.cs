namespace AlveNia.Models.DashboardButtonModels
{
    /// <summary>
    /// Model for Dashboard CreateItem kind buttons.
    /// </summary>
    public class CreateItemButtonViewModel : DashboardButtonViewModel
    {
        /// <summary>
        /// Carries the contract type and optional status for the new item.
        /// </summary>
        public ActionCreateItem Action { get; set; }

        public CreateItemButtonViewModel()
        {
            Version = 1;
        }
    }
}
