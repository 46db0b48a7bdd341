/*
 * A WCF service that passes calls for adding a bookmark with content and for polling commands to
 * WordService. Each call creates a new WordService instance.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.ServiceModel.Activation;
using AlbeRio;

namespace DaltaLor.Services
{
    /// <summary>
    /// ASP.NET compatibility is allowed but not required, so the service runs whether or not the
    /// host enables that mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class WordConnect : IService2
    {
        public bool AddBookmark(string bookmarkId, string content)
        {
            WordService ws = new WordService();
            return ws.AddBookmark(bookmarkId, content);
        }

        public CommandInfo[] PollCommands()
        {
            WordService ws = new WordService();
            return ws.PollCommands();
        }
    }    
}
