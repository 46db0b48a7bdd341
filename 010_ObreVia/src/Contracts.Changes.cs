/*
 * Runs contract create, save and delete operations and the link-building operations around them,
 * wrapping each store call with optional action-extension hooks from the shared ActExtManager.
 * Each hooked method creates one execution GUID, shared by its before and after hook calls, and
 * starts its results at ResultID -1. Before calling a hook, it asks ImplementedActionParts whether
 * that hook exists. A before hook returning false ends the method without touching the store, and
 * after hooks run only when the store call returns an ID above zero. For child links, the link
 * methods create or re-parent contracts and then save through SaveContract, so the modify hooks
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DralaLix;
using ZalraNor;
using AlbeRio;
using TopContractsBLBase;
using BelneVio;
using BelneVio.Diagnostics;
using AlveNia;
using ValriBex;

namespace ObreVia
{
    public partial class Contracts
    {
        #region Contract - Create 

        /// ------------------------------------------------------------
        /// <summary>
        /// Creates a new Contract, consulting the action extensions before and after the creation.
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="ContractName"></param>
        /// <param name="ContractTypeID"></param>
        /// <param name="ContractStatusID"></param>
        /// <param name="ParentProcessID"></param>
        /// ------------------------------------------------------------
        public ActionResultsWithID CreateContract(InfoPipe InfoPipe, string ContractName, long ContractTypeID, long ContractStatusID, Guid? ParentProcessID)
        {
            // execInfo carries the caller's context into every hook call; the before hook receives
            // it by ref, so changes it makes reach the after hooks.
            ExecutionInfo execInfo = new ExecutionInfo(InfoPipe);
            // One GUID per call ties the before and after hook invocations of this creation
            // together.
            Guid actionMethodExecutionId = Guid.NewGuid();
            bool ActionExtensionSupplied = false;
            // ResultID starts at -1 and stays there when a before hook rejects the creation, so
            // callers see no created ID.
            ActionResultsWithID rslts = new ActionResultsWithID(RscActions.AddContract, -1);
            if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.BeforeCreateContract))
            {
                ActionExtensionSupplied = true;
                Logger.WriteGeneralInformation("ObreVia Contracts - CreateContract", "Action Extension Manager contacted for BeforeCreateContract with ContractName={0}; ContractTypeID={1}; ContractStatusID=#{2} and User #{3}.", ContractName, ContractTypeID, ContractStatusID, InfoPipe.User.ID);
                // Name, type and status are passed by ref, so whatever the hook leaves in them is
                // what ContractManager.CreateContract stores and what the after hooks and logs
                // report. For example, a hook that rewrites ContractName causes the contract to be
                // created under the new name.
                bool maySubsequentActionsExecute = ActExtManager.BeforeCreateContract(
                    actionMethodExecutionId,
                    ParentProcessID,
                    ref execInfo,
                    ref ContractName,
                    ref ContractTypeID,
                    ref ContractStatusID
                    );
                // Hook messages are gathered into rslts before the rejection check, so a rejected
                // call still returns the extension's completion and error messages. Before-hook
                // calls pass false here and after-hook calls pass true.
                rslts.takeMessagesFromManager(false, ActExtManager, InfoPipe.User.DefaultCultureIdentifier);
                if (!maySubsequentActionsExecute)
                {
                    Logger.WriteGeneralWarning("ObreVia Contracts - CreateContract", "Action Extension Manager rejected the action BeforeCreateContract; Completion Messages: {0}; Errors Messages: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
                    return rslts;
                }
            }
            // Only a positive ID is treated as success by the check below; any other value skips
            // both after hooks and is returned as the ResultID.
            rslts.ResultID = ContractManager.CreateContract(InfoPipe, ContractName, ContractTypeID, ContractStatusID);
            Logger.WriteGeneralInformation("ObreVia Contracts - CreateContract", "Contract #{0} created successfully with ContractName={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, ContractName, ContractTypeID, ContractStatusID, InfoPipe.User.ID);

            if (rslts.ResultID > 0)
            {
                // AfterCreateContract receives the values as plain arguments; it does not re-read the
                // stored contract.
                if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.AfterCreateContract))
                {
                    ActionExtensionSupplied = true;
                    ActExtManager.AfterCreateContract(
                        actionMethodExecutionId,
                        ParentProcessID,
                        execInfo,
                        ContractName,
                        ContractTypeID,
                        ContractStatusID,
                        rslts.ResultID
                        );
                    rslts.takeMessagesFromManager(true, ActExtManager, InfoPipe.User.DefaultCultureIdentifier);
                    Logger.WriteGeneralInformation("ObreVia Contracts - CreateContract", "Action Extension Manager contacted for AfterCreateContract with Contract #{0}; Name={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, ContractName, ContractTypeID, ContractStatusID, InfoPipe.User.ID);
                }
                // Unlike AfterCreateContract, this part reads the newly stored contract back with
                // the caller's access identifier and hands the wrapped object and InfoPipe to the
                // extension. When both parts are implemented, both run, with AfterCreateContract
                // first.
                if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.AfterCreateContractInterim))
                {
                    ActionExtensionSupplied = true;
                    AlveNia.Contract con = ReadContract(InfoPipe.User.AccessIdentifier, rslts.ResultID);
                    // The data-layer contract is wrapped in the action-extension type that the
                    // hook method takes.
                    DralaLix.Contract newContract = new DralaLix.Contract(con);
                    ActExtManager.AfterCreateContractWithContract(
                        actionMethodExecutionId,
                        InfoPipe,
                        newContract
                        );
                    rslts.takeMessagesFromManager(true, ActExtManager, InfoPipe.User.DefaultCultureIdentifier);
                    Logger.WriteGeneralInformation("ObreVia Contracts - CreateContract", "Action Extension Manager contacted for AfterCreateContractInterim with Contract #{0};", con.ID);
                }
            }

            // The summary log is written only when at least one hook part ran, so plain creations
            // produce just the creation log entry.
            if (ActionExtensionSupplied)
            {
                Logger.WriteGeneralInformation("ObreVia Contracts - CreateContract", "Action Extension Manager yielded the following messages: {0}; and the following errors: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
            }

            return rslts;
        }

        #endregion

        #region Contract - Modify

        /// ------------------------------------------------------------
        /// <summary>
        /// Saves various properties to the Contract
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="ContractToSave"></param>
        /// <param name="ParentProcessID"></param>
        /// 
        /// <returns>
        /// the result with Contract ID changed.
        /// </returns>
        /// ------------------------------------------------------------
        public ActionResultsWithID SaveContract(InfoPipe InfoPipe, AlveNia.Contract ContractToSave, Guid? ParentProcessID = null)
        {
            // The execution GUID is shared by the before and after modify hooks of this save.
            Guid actionMethodExecutionId = Guid.NewGuid();
            ExecutionInfo execInfo = new ExecutionInfo(InfoPipe);
            DralaLix.Contract unalteredContract = null;
            DralaLix.Contract newContract = null;
            bool ActionExtensionSupplied = false;
            ActionResultsWithID rslts = new ActionResultsWithID(RscActions.AddContract, -1);

            // Deleted contracts skip the before hook entirely, so no extension can veto or alter
            // the save of a deleted contract.
            if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.BeforeModifyContract) && (ContractToSave.Deleted==false))
            {
                ActionExtensionSupplied = true;
                Logger.WriteGeneralInformation("ObreVia Contracts - SaveContract", "Action Extension Manager contacted for BeforeModifyContract with ContractID={0}.", ContractToSave.ID);
                // unalteredContract is the copy handed to the hook by ref. newContract is a clone
                // taken before the hook runs and serves as the baseline for detecting what the
                // hook changed.
                unalteredContract = new DralaLix.Contract(ContractToSave);
                newContract = (DralaLix.Contract)unalteredContract.Clone();
                bool maySubsequentActionsExecute = ActExtManager.BeforeModifyContract(
                    actionMethodExecutionId,
                    ParentProcessID,
                    execInfo,
                    ref unalteredContract
                    );
                // Messages are taken before the rejection check, so a rejected save still reports
                // them; ResultID is still -1 at a rejection.
                rslts.takeMessagesFromManager(false, ActExtManager, InfoPipe.User.DefaultCultureIdentifier);
                if (!maySubsequentActionsExecute)
                {
                    Logger.WriteGeneralWarning("ObreVia Contracts - SaveContract", "Action Extension Manager rejected the action BeforeModifyContract; Completion Messages: {0}; Errors Messages: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
                    return rslts;
                }
                // Changes are detected by comparing the binary-serialized strings of the baseline
                // clone and the hook's contract. For example, if the hook changed only the status
                // ID, the two strings differ and the hook's contract replaces ContractToSave. If
                // the hook changed nothing, ContractToSave is saved as the caller passed it.
                string cloneSerialized = Utils.GetBinarySerializedString(newContract);
                string contractSerialized = Utils.GetBinarySerializedString(unalteredContract);
                if (cloneSerialized != contractSerialized)
                {
                    ContractToSave = unalteredContract.GetDALContractObject();
                }
            }
            // The return value of ContractManager.SaveContract becomes ResultID, and only a value
            // above zero lets the after hook run.
            rslts.ResultID=ContractManager.SaveContract(ContractToSave, InfoPipe);
            Logger.WriteGeneralInformation("ObreVia Contracts - SaveContract", "Contract #{0} modified successfully with ContractName={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, ContractToSave.Properties.Name, ContractToSave.Properties.ContractTypeID, ContractToSave.Properties.StatusID, InfoPipe.User.ID);
            if (rslts.ResultID > 0)
            {
                if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.AfterModifyContract))
                {
                    ActionExtensionSupplied = true;
                    // When the before hook did not run, for example for a deleted contract or when
                    // no BeforeModifyContract part is implemented, the saved contract is passed.
                    if (unalteredContract == null)
                    {
                        unalteredContract = new DralaLix.Contract(ContractToSave);
                    }
                    // When the before hook ran, the after hook receives that hook's own contract
                    // object, including any changes it made, rather than a re-read of the stored
                    // contract.
                    ActExtManager.AfterModifyContract(
                        actionMethodExecutionId,
                        ParentProcessID,
                        execInfo,
                        unalteredContract
                        );
                    rslts.takeMessagesFromManager(true, ActExtManager, InfoPipe.User.DefaultCultureIdentifier);
                    Logger.WriteGeneralInformation("ObreVia Contracts - SaveContract", "Action Extension Manager contacted for AfterModifyContract with Contract #{0}; Name={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, ContractToSave.Properties.Name, ContractToSave.Properties.ContractTypeID, ContractToSave.Properties.StatusID, InfoPipe.User.ID);
                }
            }

            // As in creation, the summary log appears only if some hook part ran.
            if (ActionExtensionSupplied)
            {
                Logger.WriteGeneralInformation("ObreVia Contracts - SaveContract", "Action Extension Manager yielded the following messages: {0}; and the following errors: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
            }
            return rslts;
        }


        /// ------------------------------------------------------------
        /// <summary>
        /// Saves various properties to the Contract
        /// </summary>
        /// <param name="accessIdentifier"></param>
        /// <param name="ContractToSave"></param>
        /// <param name="ParentProcessID"></param>
        /// 
        /// <returns>
        /// the result with Contract ID changed.
        /// </returns>
        /// ------------------------------------------------------------
        [OperationContract, FaultContract(typeof(Error))]
        public ActionResultsWithID SaveContract(string accessIdentifier, DralaLix.Contract ContractToSave, Guid? ParentProcessID = null)
        {
            // The access identifier sets up infoPipe for this call; a missing user after that
            // means authentication failed, and the caller gets a fault instead of a result.
            impersonatedAccessIdentifier(accessIdentifier);
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed, null, null, null), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            AlveNia.Contract ContractToSaveDAL = new AlveNia.Contract(); 
            // The action-extension contract is converted to its data-layer form, which the
            // InfoPipe overload saves and feeds to the modify hooks.
            ContractToSaveDAL = ContractToSave.GetDALContractObject();

            return SaveContract(infoPipe, ContractToSaveDAL, ParentProcessID);
        }


        #endregion

        #region Contract - Delete 

        /// ------------------------------------------------------------
        /// <summary>
        /// Deletes the entire Contract from the system.  This string should be used
        /// only if the Contract and all children records are to be deleted.
        /// </summary>
        /// <param name="infoPipe"></param>
        /// <param name="ContractID"></param>
        /// <param name="ParentProcessID"></param>
        /// ------------------------------------------------------------
        public ActionResultsWithID DeleteContract(InfoPipe infoPipe, long ContractID, Guid? ParentProcessID = null)
        {
            ExecutionInfo execInfo = new ExecutionInfo(infoPipe);
            Guid actionMethodExecutionId = Guid.NewGuid();
            AlveNia.Contract con = null;
            DralaLix.Contract newContract = null;
            bool ActionExtensionSupplied = false;
            ActionResultsWithID rslts = new ActionResultsWithID(RscActions.AddContract, -1);
            // The contract is read only when a delete hook exists, and before
            // ContractManager.DeleteContract runs, so hooks receive its pre-deletion state. With
            // no hook parts, con stays null and is never touched.
            if(ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.BeforeDeleteContract) ||
                ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.AfterDeleteContract))
            {
                con = ReadContract(infoPipe.User.AccessIdentifier,ContractID);
            }
            if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.BeforeDeleteContract))
            {
                ActionExtensionSupplied = true;
                Logger.WriteGeneralInformation("ObreVia Contracts - DeleteContract", "Action Extension Manager contacted for BeforeDeleteContract with Contract #{0}; Name={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, con.Properties.Name, con.Properties.ContractTypeID, con.Properties.StatusID, infoPipe.User.ID);
                // The same wrapped object is later passed to the after hook, so changes the before
                // hook makes to that object are visible there.
                newContract = new DralaLix.Contract(con);
                bool maySubsequentActionsExecute = ActExtManager.BeforeDeleteContract(
                    actionMethodExecutionId,
                    ParentProcessID,
                    execInfo,
                    newContract
                    );
                rslts.takeMessagesFromManager(false, ActExtManager, infoPipe.User.DefaultCultureIdentifier);
                // A veto returns with ResultID -1, and the contract is not deleted.
                if (!maySubsequentActionsExecute)
                {
                    Logger.WriteGeneralWarning("ObreVia Contracts - DeleteContract", "Action Extension Manager rejected the action BeforeDeleteContract; Completion Messages: {0}; Errors Messages: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
                    return rslts;
                }
            }

            // A positive return marks a successful delete and enables the after hook.
            rslts.ResultID = ContractManager.DeleteContract(ContractID, infoPipe);
            Logger.WriteGeneralInformation("ObreVia Contracts - DeleteContract", "Contract #{0} deleted successfully by user {1}", ContractID, infoPipe.User.ID);
            if (rslts.ResultID > 0)
            {
                if (ActExtManager.ImplementedActionParts.Contains(ZalraNor.ActionParts.AfterDeleteContract))
           {
                   ActionExtensionSupplied = true;
                   // The after hook gets newContract; if the before hook did not run, it is built
                   // here from the contract read before deletion.
                   if (newContract == null)
                   {
                       newContract = new DralaLix.Contract(con);
                   }
                   ActExtManager.AfterDeleteContract(
                       actionMethodExecutionId,
                       ParentProcessID,
                       execInfo,
                       newContract
                       );
                   rslts.takeMessagesFromManager(true, ActExtManager, infoPipe.User.DefaultCultureIdentifier);
                   Logger.WriteGeneralInformation("ObreVia Contracts - DeleteContract", "Action Extension Manager contacted for AfterDeleteContract with Contract #{0}; Name={1}; ContractTypeID={2}; ContractStatusID=#{3} and User #{4}.", rslts.ResultID, con.Properties.Name, con.Properties.ContractTypeID, con.Properties.StatusID, infoPipe.User.ID);
                }
            }

            if (ActionExtensionSupplied)
            {
                Logger.WriteGeneralInformation("ObreVia Contracts - DeleteContract", "Action Extension Manager yielded the following messages: {0}; and the following errors: {1}.", rslts.CompletionMessagesText(), rslts.ErrorMessagesText());
            }
            return rslts;
        }
        #endregion

        #region Manage Links
        /// ------------------------------------------------------------
        /// <summary>
        /// Manages link between records - from add child record view
        /// </summary>
        /// ------------------------------------------------------------
        public ActionResultsWithID CreateNewLinkedItem(InfoPipe infopipe, long sourceItemID, enmLinkType linkTypeID, string contractName, long contractTypeID, enmAuthUserMapping authUsersTypeID, long contractStatusID)
        {
            ActionResultsWithID rslts = new ActionResultsWithID(RscActions.AddContract, -1);
            // The contract is created through ContractManager directly, not through
            // CreateContract, so no create hooks run for linked items.
            rslts.ResultID = ContractManager.CreateContract(infopipe, contractName, contractTypeID, contractStatusID);

            // On errors the results return at once, and no parent assignment or link is attempted.
            if (rslts.HasErrors)
            {
                return rslts;
            }

            if (rslts.ResultID > 0)
            {
                #region Set "Authorized Users" on new child contract.
                // A child link is expressed by setting ParentContractID on the new contract and
                // saving it; every other link type records a separate link through
                // CreateLinkBetweenItems.
                if (linkTypeID == enmLinkType.ChildItem)
                {
                    // The child is read back through GetContract with the user's access
                    // identifier, so the user list it starts from is the stored one.
                    DralaLix.Contract newChildContract = GetContract(infopipe.User.AccessIdentifier, rslts.ResultID);

                    //Child contract needs to be assigned to parent contract
                    newChildContract.ContractProperties.ParentContractID = sourceItemID;

                    // The parent is read so that its authorized users and their roles can be
                    // copied into the child.
                    DralaLix.Contract parentContract = GetContract(infopipe.User.AccessIdentifier, sourceItemID);

                    // Only a mapping value above zero can add users; OnlyMe leaves the child's
                    // user list unchanged.
                    if (authUsersTypeID > 0)
                    {
                        switch (authUsersTypeID)
                        {
                            case enmAuthUserMapping.OnlyMe:
                                break;
                            case enmAuthUserMapping.AllAuthUsersCurrentItem:
                                // Users are matched by ID, so a user already on the child is never
                                // duplicated. For example, a parent with users 5 (role 2) and 7
                                // (role 3) and a child holding only user 5 gains user 7 with role
                                // 3.
                                foreach (DralaLix.ContractUser sourceContractUser in parentContract.ContractUsers)
                                {
                                    if (!newChildContract.ContractUsers.Any(x => x.ID == sourceContractUser.ID))
                                    {
                                        //if a given user is in the parent contract but not in the child then add that user and grant same permissions as in the parent contract
                                        DralaLix.ContractUser contractUser = new DralaLix.ContractUser();
                                        contractUser.ID = sourceContractUser.ID;
                                        contractUser.UserId = sourceContractUser.UserId;
                                        contractUser.RoleID = sourceContractUser.RoleID;
                                        contractUser.New = true;
                                        newChildContract.ContractUsers.Add(contractUser);
                                    }
                                }
                                break;
                            case enmAuthUserMapping.AllUsersSystem:
                                //all users in the system will be granted rights in new project
                                UserService uservice = new UserService();
                                // Users whose IsResetPassword is true are left out; both false and
                                // unset values pass the filter.
                                IEnumerable<UserDto> userDtos = uservice.GetUserDtos().Where(x => x.IsResetPassword != true);
                                foreach (UserDto user in userDtos)
                                {
                                    if (!newChildContract.ContractUsers.Any(x => x.ID == user.ID))
                                    {
                                        long currentRoleID;
                                        //if user was in the parent contract then pick his role otherwise use the Default Role
                                        if (parentContract.ContractUsers.Any(cu => cu.ID == user.ID))
                                        {
                                            // First returns the parent's entry for that ID, so the
                                            // child gets the same role the user holds on the
                                            // parent.
                                            currentRoleID = parentContract.ContractUsers.First(cu => cu.ID == user.ID).RoleID;
                                        }
                                        else
                                        {
                                            // A user with no default role set is not added.
                                            if (!user.DefaultRoleID.HasValue)
                                            {
                                                continue;
                                            }
                                            currentRoleID = user.DefaultRoleID.Value;
                                        }

                                        // For example, user 9, absent from the parent and with
                                        // DefaultRoleID 4, is added with role 4; user 10, absent
                                        // from the parent and with no default role, was already
                                        // skipped above.
                                        DralaLix.ContractUser contractUser = new DralaLix.ContractUser();
                                        contractUser.ID = user.ID;
                                        contractUser.UserId = user.ID.Value;
                                        contractUser.RoleID = currentRoleID;
                                        contractUser.New = true;
                                        newChildContract.ContractUsers.Add(contractUser);
                                    }
                                }
                                break;
                        }

                    }

                    // Saving through the access-identifier overload runs the modify hooks and
                    // persists the parent ID and added users. Its results replace rslts, so the
                    // returned ResultID comes from the save rather than from creation.
                    rslts = SaveContract(infopipe.User.AccessIdentifier, newChildContract, null);
                }
                #endregion Set "Authorized Users" on new child contract.
                else
                {
                    // For non-child links, rslts keeps the newly created contract's ID.
                    ContractManager.CreateLinkBetweenItems(infopipe, sourceItemID, rslts.ResultID);
                }
            }
         
            return rslts;
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// Manages links using existing item in the folder or artifact - add children
        /// </summary>
        /// ------------------------------------------------------------
        public ActionResultsWithID AddLinkExistItem(InfoPipe infopipe, enmLinkType linkTypeID, long categoryID, long sourceItemID, long targetItemID)
        {
            Logger.WriteGeneralVerbose("ObreVia.Contracts-AddLinkExistItem", "Processing request to add a link: Link-Type={0} categoryID={1} Source Item ID={2} Target Item ID={3}", linkTypeID, categoryID, sourceItemID, targetItemID);

            ActionResultsWithID rslts = new ActionResultsWithID(RscActions.AddContract, -1);

            // For a child link, the existing target is re-parented under the source and saved with
            // modify hooks, and the save's results are returned.
            if (linkTypeID == enmLinkType.ChildItem)
            {
                DralaLix.Contract targetItem = GetContract(infopipe.User.AccessIdentifier, targetItemID);

                //Child contract needs to be assigned to parent contract
                targetItem.ContractProperties.ParentContractID = sourceItemID;
                rslts = SaveContract(infopipe.User.AccessIdentifier, targetItem, null);
            }
            else
            {
                //get source, get target and create link
                DralaLix.Contract sourceContract = GetContract(infopipe.User.AccessIdentifier, sourceItemID);
                DralaLix.Contract targetContract = GetContract(infopipe.User.AccessIdentifier, targetItemID);

                // Other link types record a link between source and target; the returned results
                // keep ResultID -1, because nothing in this branch sets it.
                ContractManager.CreateLinkBetweenItems(infopipe, sourceItemID, targetItemID);
            }
                    

            return rslts;
        }

        #endregion
    }
}
