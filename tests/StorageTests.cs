/*
 * Tests the storage layer from outside: the local store saves an upload to its temp folder, copies
 * it into a contract's folder under the storage root and finds it by words inside it, and the
 * Quarera store lists a contract's files from a local server started over a folder, or reports a
 * failed log-on. Each Quarera test disposes its server at the end of its using block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BelneVio.Configuration;
using TopContractsStorage;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        [Fact]
        public void LocalStorageKeepsAnUploadInTheContractFolderAndFindsItByAWordInIt()
        {
            // The storage root is deleted first, so the folder listing and the single search match
            // below see only this test's file and nothing an earlier run left there.
            string root = ConfigurationProvider.Default.Storage.RootFolder;
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            var storage = new StorageManager();
            storage.SaveFile(storage.TempFilePath, "upload.txt", Encoding.UTF8.GetBytes("Rent of the blue warehouse"));
            // Contract 41's folder is expected to be the root plus "41".
            string folder = storage.BuildRootPath(41);
            Assert.Equal(Path.Combine(root, "41"), folder);
            storage.CopyFile(storage.TempFilePath, "upload.txt", folder, "5.txt");

            Assert.Equal(new[] { "5.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Equal("Rent of the blue warehouse", File.ReadAllText(Path.Combine(folder, "5.txt")));
            // The search is expected to ignore letter case: "BLUE warehouse" finds the file
            // holding "blue warehouse" and gives its whole text as the summary, while "green
            // warehouse" finds nothing.
            var found = Assert.Single(new LocalStorage().SearchInsideFiles("BLUE warehouse", 1033));
            Assert.Equal(41, found.ContractID);
            Assert.Equal("5.txt", found.FileName);
            Assert.Equal("Rent of the blue warehouse", found.SearchSummary);
            Assert.Empty(new LocalStorage().SearchInsideFiles("green warehouse", 1033));

            // A file that cannot be written, here where a folder holds its name, fails the save.
            Directory.CreateDirectory(Path.Combine(storage.TempFilePath, "taken.txt"));
            Assert.Throws<UnauthorizedAccessException>(() => storage.SaveFile(storage.TempFilePath, "taken.txt", new byte[1]));
        }

        [Fact]
        public void QuareraStorageListsAContractsFilesFromTheServer()
        {
            // The server is given a folder for contract 12 holding one 2500-byte file, and
            // GetFileInfos(12, ...) should list exactly that file.
            string held = Path.Combine(Path.GetTempPath(), "TopContractsTests", "quarera");
            Directory.CreateDirectory(Path.Combine(held, "12"));
            File.WriteAllBytes(Path.Combine(held, "12", "lease.pdf"), new byte[2500]);
            using (StartQuarera(held, "secret"))
            {
                ExternalFilesResponse response = new QuareraStorage().GetFileInfos(12, 5000);

                Assert.Equal(ExternalFilesStatus.ResponseStatus.OK, response.ResponseStatus.Status);
                var file = Assert.Single(response.Files);
                Assert.Equal("lease.pdf", file.FileName);
                Assert.Equal("lease", file.DocName);
                Assert.Equal("3000", file.FileSize);
                Assert.Equal(DateTime.Today, file.UpdateDate);
                Assert.Equal("tester", file.UpdateUserName);
                Assert.Equal(1, file.UniqueID);
            }
        }

        [Fact]
        public void QuareraStorageFailsWhenTheLogOnAnswerHasNoCookie()
        {
            // Here the server gets a password other than "secret". The log-on answer then has no
            // cookie, and the listing comes back as FailedUnknownReason with no files instead of
            // throwing.
            using (StartQuarera(Path.GetTempPath(), "another password"))
            {
                ExternalFilesResponse response = new QuareraStorage().GetFileInfos(12, 5000);

                Assert.Equal(ExternalFilesStatus.ResponseStatus.FailedUnknownReason, response.ResponseStatus.Status);
                Assert.Contains("Cookie not found", response.ResponseStatus.ErrorMessage);
                Assert.Empty(response.Files);
            }
        }

        private static IDisposable StartQuarera(string folder, string password)
        {
            return new QuareraServer.QuareraServer(ConfigurationProvider.Default.Storage.QuareraServer + "/", folder, "tester", password);
        }
    }
}
