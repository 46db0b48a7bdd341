namespace AlveNia.Models.DashboardButtonModels
{
    /// <summary>
    /// Model for Dashboard AddRecord kind buttons.
    /// </summary>
    public class AddRecordButtonViewModel : DashboardButtonViewModel
    {
        /// <summary>
        /// Carries the field group that the button adds a record to.
        /// </summary>
        public ActionAddRecord Action { get; set; }

        public AddRecordButtonViewModel()
        {
            Version = 1;
        }
    }
}
