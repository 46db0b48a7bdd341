/*
 * Pairs an outcome with a file list. The constructor creates both, so callers can set Status or
 * add files without null checks.
 */
using System.Collections.Generic;

namespace TopContractsStorage
{
    public class ExternalFilesResponse
    {
        public ExternalFilesStatus ResponseStatus { get; set; }
        public List<ExternalFileInfo> Files { get; set; }

        public ExternalFilesResponse()
        {
            Files = new List<ExternalFileInfo>();
            ResponseStatus = new ExternalFilesStatus();
        }
    }
}
