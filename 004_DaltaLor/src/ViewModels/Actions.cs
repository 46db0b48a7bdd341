namespace DaltaLor.ViewModels
{
    using System.Web;
    using AlbeRio;
    using AlveNia;

    /// <summary>
    /// Page model of the alert actions: the done todo (alert) being dismissed.
    /// </summary>
    public class Actions : BaseModel
    {
        public DoneTodo DoneTodo { get; private set; }

        public Actions(HttpContextBase httpContext)
            : base(httpContext)
        {
        }

        public void InitActionDismissAlert(long doneTodoID)
        {
            DoneTodo = TodosManager.GetDoneTodo(InfoPipe.CultureInfo, doneTodoID);
        }
    }
}
