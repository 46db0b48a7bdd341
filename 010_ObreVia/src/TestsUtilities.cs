/*
 * Test helper base class. It makes a given access identifier the current caller by storing a
 * time-derived encrypted token and the identifier in the call context, then builds an InfoPipe and
 * applies its culture to the thread. It also chooses the test environment through a process-wide
 * variable, builds formula field tokens, copies files into the storage temp folder, and checks
 * whether a file exists under a contract's storage root.
 */
using System;
using System.Runtime.Remoting.Messaging;
using DralaLix;
using TopContractsBLBase;
using BelneVio;
using BelneVio.Diagnostics;

using TopContractsStorage;

namespace ObreVia
{
    public class TestsUtilities
    {
        /// <summary>
        /// Assigned only when impersonatedAccessIdentifier succeeds; the null path and the failure
        /// path leave it unchanged.
        /// </summary>
        protected InfoPipe infoPipe;
        protected TestsUtilities()
        {
        }

        /// <summary>
        /// A null identifier clears both call-context slots and returns true without building an
        /// InfoPipe. Otherwise the method returns false only when something in the try block
        /// throws; the exception is logged and not rethrown.
        /// </summary>
        protected bool impersonatedAccessIdentifier(string AccessIdentifier)
        {
            if (AccessIdentifier == null)
            {
                CallContext.SetData("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
                CallContext.SetData("3852FBB8-30F8-46BA-8C50-629066B92BD2", null);

                return true;
            }

            try
            {
                // Despite its name, this is the local time formatted with this pattern, not a
                // GUID. If a later step throws, any slots already set stay set.
                string GuidKey = DateTime.Now.ToString("yyyyssddmmMMHH");
                string token = BelneVio.Security.Cryptography.Encrypt(GuidKey);
                CallContext.SetData
                    ("98F4B44F-1365-4B56-9B03-DFC0616FF429"
                    , token
                    );
                CallContext.SetData
                    ("3852FBB8-30F8-46BA-8C50-629066B92BD2"
                    , AccessIdentifier
                    );
                Logger.WriteGeneralInformation("ObreVia.TestsUtilities - impersonatedAccessIdentifier", "Initializing Infopipe");
                // Built only after both call-context values are stored.
                infoPipe = new InfoPipe((string)null, false);
                // As the web application's module does for a signed-in request: the managers read
                // the caller's culture from the thread.
                if (infoPipe.CultureInfo != null)
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = infoPipe.CultureInfo;
                return true;
            }
            catch (Exception)
            {
                Logger.WriteGeneralInformation("ObreVia.TestsUtilities - impersonatedAccessIdentifier", "Failed to initialize infopipe");
            }
            return false;
        }

        /// <summary>
        /// Null falls back to PERSONAL_TO_RUNNER. The enum name is written into a process-wide
        /// variable, so it affects everything else in the process.
        /// </summary>
        protected void setTestsEnvironment(BelneVio.TestsEnvironments? TestsEnvironment)
        {
            System.Environment.SetEnvironmentVariable("180BA838-6BEE-40A7-BD21-66C0BBFB5377", TestsEnvironment == null ? BelneVio.TestsEnvironments.PERSONAL_TO_RUNNER.ToString() : TestsEnvironment.ToString());
        }
        /// <summary>
        /// For example, ID 5, ShortDescription "Amount" and GENERAL_INFO give "{g.5.Amount}". A
        /// region not tested below adds no prefix, giving "{5.Amount}".
        /// </summary>
        public static string GetFieldForFormula(Field field, FormulaRegion formulaRegion)
        {
            string result = "{";
            if (formulaRegion == FormulaRegion.GENERAL_INFO)
                result += "g.";
            if (formulaRegion == FormulaRegion.TIME_INFO)
                result += "t.";
            if (formulaRegion == FormulaRegion.PAYMENTS_INFO)
                result += "p.";
            if (formulaRegion == FormulaRegion.CUSTOM_INFO)
                result += "c.";

            result += field.ID + ".";
            result += field.ShortDescription;
            result += "}";
            return result;
        }
        /// <summary>
        /// Only the new name is returned. The copy keeps the source extension but gets a fresh GUID
        /// name, so repeated uploads of one file never collide.
        /// </summary>
        public static string UploadDocument(string sourceFilePath)
        {
            StorageManager storageManager = new StorageManager();
            // With no separator present, LastIndexOf returns -1 and the whole string is kept.
            string fileName = sourceFilePath.Substring(sourceFilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            string newFileName = System.Guid.NewGuid().ToString() + System.IO.Path.GetExtension(fileName);
            string tempDirectoryPath = storageManager.TempFilePath;
            bool exists = System.IO.Directory.Exists(tempDirectoryPath);
            if (!exists)
                System.IO.Directory.CreateDirectory(tempDirectoryPath);
            string path = String.Format("{0}{1}", storageManager.TempFilePath + System.IO.Path.DirectorySeparatorChar, newFileName);
            System.IO.File.Copy(sourceFilePath, path);
            return newFileName;
        }
        public static bool IsFileExistAtStorageLocation(long contractID, string fileName)
        {
            StorageManager storageManager = new StorageManager();
            // The path is the contract's root, then a separator, then the bare file name.
            string pathToCheck = String.Format("{0}{1}", storageManager.BuildRootPath(contractID) + System.IO.Path.DirectorySeparatorChar, fileName);
            if (System.IO.File.Exists(pathToCheck))
                return true;
            else return false;
        }
    }
}
