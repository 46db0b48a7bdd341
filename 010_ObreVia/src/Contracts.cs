/*
 * Exposes contract reads, searches, and user and property listings as a WCF service whose instance
 * is created per call and uses the XML serializer. Most operations first call
 * impersonatedAccessIdentifier to set infoPipe from the access identifier, then throw an
 * AuthenticationFailed fault if infoPipe.User is null. ExistingContractsCount, InitContract and
 * GetAllContractUsers skip that check. Reads go through ContractManager with paging disabled, and
 * the DralaLix variants wrap the data-layer contracts returned by the AlveNia read methods. A
 * static action-extension manager is shared by every instance and by the create, save and delete
 * methods of this class.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DralaLix;
using ZalraNor;
using AlbeRio;
using TopContractsBLBase;
using BelneVio;
using AlveNia;
using CyleFen;
using ValriBex;

namespace ObreVia
{
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContract]
    [XmlSerializerFormat(SupportFaults = true)]
    public partial class Contracts : TestsUtilities
    {
        #region Contracts-JalbeLio-Actions-Extension

        /// <summary>
        /// The field is static so that one manager, with its set of implemented action parts,
        /// outlives the per-call service instances. Every hooked method checks
        /// ImplementedActionParts on it before calling a hook.
        /// </summary>
        public static ZalraNor.ActionExtensionsManager ActExtManager = new ZalraNor.ActionExtensionsManager();

        #endregion

        #region "Public Methods"

        #region Contract - Read 

        [OperationContract, FaultContract(typeof(Error))]
        public AlveNia.Contract ReadContract(string accessIdentifier, long ID, ContractSections content = (ContractSections.ContractProperties | ContractSections.Notes | ContractSections.EventLog | ContractSections.Authorization | ContractSections.MajorTasks | ContractSections.Artifacts))
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed, null, null, null), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            ContractManager conMgr;

            conMgr = new ContractManager();

            // SetDontPage loads the contract sections without paging; the loaded contract is then
            // taken from SelectedContract.
            conMgr.InitContract(ID, infoPipe, new ContractSectionPaging().SetDontPage());

            return conMgr.SelectedContract;
        } 

        /// ------------------------------------------------------------
        /// <summary>
        /// READ multiple contracts
        /// </summary>
        /// 
        /// <returns>
        /// list Contract
        /// </returns>
        /// ------------------------------------------------------------
        [OperationContract, FaultContract(typeof(Error))]
        public List<AlveNia.Contract> ReadMultipleContracts(string accessIdentifier, List<long> IDs)
        {
            impersonatedAccessIdentifier(accessIdentifier);
            
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed, null, null, null), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            
            List<AlveNia.Contract> conList;

            conList = new List<AlveNia.Contract>();

            AlveNia.SystemTables.Role myrole;

            Permissions myPermissions;

            // Contracts are fetched one by one in the order of IDs, and each ID adds exactly one
            // entry, so the result list lines up with the input; an empty ID list yields an empty
            // result. The role and permissions returned through out parameters are discarded.
            foreach (long ID in IDs)
            {
                myrole = null;

                myPermissions = null;

                conList.Add(ContractManager.GetContract(ID, infoPipe, new ContractSectionPaging().SetDontPage(), out myrole, out myPermissions));
            }

            return conList;
                
       }


        /// ------------------------------------------------------------
        /// <summary>
        /// Returns an action extension  Contract object
        /// </summary>
        /// 
        /// <returns>
        /// Contract
        /// </returns>
        /// ------------------------------------------------------------
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Contract GetContract(string accessIdentifier, long ContractID, ContractSections content = (ContractSections.ContractProperties | ContractSections.Notes | ContractSections.EventLog | ContractSections.Authorization | ContractSections.MajorTasks | ContractSections.Artifacts))
        {
            // Authentication and reading happen in ReadContract; this method only wraps the result
            // in the action-extension contract type.
            return new DralaLix.Contract(ReadContract(accessIdentifier, ContractID, content));
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// Returns an list of action extension  Contract objects
        /// </summary>
        /// 
        /// <returns>
        /// list Contract
        /// </returns>
        /// ------------------------------------------------------------
        [OperationContract, FaultContract(typeof(Error))]
        public List<DralaLix.Contract> GetMultipleContracts(string accessIdentifier, List<long> ContractID)
        {
            List<DralaLix.Contract> conList;

            conList = new List<DralaLix.Contract>();

            // Authentication happens inside ReadMultipleContracts, and each result is wrapped in
            // the same order.
            List<AlveNia.Contract>  conDetailsList = ReadMultipleContracts(accessIdentifier, ContractID);

            foreach(AlveNia.Contract con in conDetailsList)
            {
                 conList.Add(new DralaLix.Contract(con));
            }

            return conList;
        }

        #endregion

        #region Contract - Advanced Search
        /// ------------------------------------------------------------
        /// <summary>
        /// Advanced Search returns a list of contract IDs.
        /// </summary>
        /// <param name="accessIdentifier"></param>
        /// <param name="AdvancedSearchPhrase"></param>
        /// <param name="SearchInsideFilesText"></param>
        /// 
        /// <returns>
        /// List of Contract IDs
        /// </returns>
        /// ------------------------------------------------------------
        [OperationContract, FaultContract(typeof(Error))]
        public List<long> AdvSearchContracts(string accessIdentifier, AdvanceSearchPhrase AdvancedSearchPhrase, string SearchInsideFilesText=null)
        {
            List<long> contractIDs = null;
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed, null, null, null), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataMgr = new DataManager();

            // The search criteria and the optional file-text search are passed to DataManager
            // together with the authenticated infoPipe.
            contractIDs = dataMgr.GetContractIds(infoPipe, AdvancedSearchPhrase, SearchInsideFilesText);

            return contractIDs;
        }

        #endregion

        #region ExistingContracts

        [OperationContract]
        public long ExistingContractsCount()
        {
            // The count is taken with a null argument and without any authentication check.
            return AlveNia.Contracts.ExistingContractsCount(null);
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// Initialize a Contract
        /// </summary>
        /// <param name="ContractID">
        /// Contract ID
        /// </param>
        /// <param name="infopipe">
        /// InfoPipe
        /// </param>
        /// <param name="paging">
        /// ContractSectionPaging
        /// </param>
        ///
        /// <returns>
        /// ContractManager
        /// </returns>
        /// ------------------------------------------------------------
        public ContractManager InitContract(long ContractID, InfoPipe infopipe, ContractSectionPaging paging)
        {
            ContractManager contractManager = new ContractManager();
            // The initialized manager is returned so the caller can read the loaded contract and
            // its sections from it.
            contractManager.InitContract(ContractID, infopipe, paging);
            return contractManager;
        }
        #endregion

        #region Contract.GetAllContractUsers

        /// ------------------------------------------------------------
        /// <summary>
        /// Gets all the user information (Name, Email, UserStatus, Default Role, and Contract Role)
        /// and Current Contract Role and permissions
        /// </summary>
        /// ------------------------------------------------------------
        [OperationContract]
        public List<DralaLix.ContractUser> GetAllContractUsers(long ContractID, string CultureIdentifier)
        {
            ContractManager conMgr;

            conMgr = new ContractManager();

            List<AlveNia.ContractUser> myRetVal =  conMgr.GetAllContractUsers(ContractID, CultureIdentifier);

            DralaLix.ContractUser ce = new DralaLix.ContractUser();

            // The data-layer user list is converted to action-extension users through a helper on
            // a throwaway instance.
            return ce.CreateContractUserList(myRetVal);
           
        } 
        #endregion


        #region Contract.GetContractProperties

        /// ------------------------------------------------------------
        /// <summary>
        /// Gets Contract properties with contract info
        /// </summary>
        /// ------------------------------------------------------------

        [OperationContract, FaultContract(typeof(Error))]
        public List<DralaLix.ContractPropertiesWithContractInfo> ReadContractProperties(string accessIdentifier)
        {

            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed, null, null, null), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            ContractManager conMgr;

            conMgr = new ContractManager();

            // Properties come back in a dictionary keyed by long and are converted into the
            // returned list.
            Dictionary<long, AlveNia.ContractProperties> myConPropDic =  conMgr.GetContractProperties("EAB337E7-3A8D-465D-A73C-22A841ED499D");

            DralaLix.ContractPropertiesWithContractInfo ce = new DralaLix.ContractPropertiesWithContractInfo();

            return ce.CreateContractPropertiesWithContractInfoList(myConPropDic);

        } 

        #endregion


        #endregion "Public Methods"
    }
}
