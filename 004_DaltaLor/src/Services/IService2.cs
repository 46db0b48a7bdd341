/*
 * Declares a WCF service contract with two operations: storing bookmark content under an id and
 * fetching pending commands.
 */
namespace DaltaLor.Services
{
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using AlbeRio;
    using BelneVio;

    [ServiceContract]
    public interface IService2
    {
        [OperationContract]
        bool AddBookmark(string bookmarkId, string content);

        [OperationContract]
        CommandInfo[] PollCommands();
    }
}
