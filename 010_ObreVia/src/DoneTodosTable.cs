using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using BelneVio;
using System.Data;
using DralaLix;
using ValriBex;
using AlveNia;
using BelneVio.Diagnostics;
using TopContractsStorage;



namespace ObreVia
{
    /// <summary>
    /// PerCall gives each request its own DoneTodosTable, so infoPipe set by
    /// impersonatedAccessIdentifier belongs to that one call. XmlSerializerFormat with
    /// SupportFaults makes the XmlSerializer handle both the messages and the ObreVia.Error fault
    /// detail.
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContract]
    [XmlSerializerFormat(SupportFaults = true)]
    public sealed class DoneTodosTable : TestsUtilities
    {
        [OperationContract, FaultContract(typeof(ObreVia.Error))]
        public DralaLix.DoneTodos ReadDoneTodos(string accessIdentifier, bool onlyActiveItems = false)
        {
            //set infoPipe with the userID
            impersonatedAccessIdentifier(accessIdentifier);

            // A null user after impersonation becomes a typed fault whose code string is the enum
            // name AuthenticationFailed, and no data is read.
            if ((infoPipe.User == null))
            {
                throw new System.ServiceModel.FaultException<ObreVia.Error>(new ObreVia.Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new System.ServiceModel.FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            var doneTodoTable = dataManager.GetDoneTodoTable(infoPipe, onlyActiveItems);

            // The identity Select plus ToList builds a new list of the same records for the
            // DoneTodos constructor.
            return new DralaLix.DoneTodos(doneTodoTable.Select(rec => rec).ToList());
        }
        [OperationContract, FaultContract(typeof(ObreVia.Error))]
        public DralaLix.DoneTodos ReadDoneTodosByIntID(int ID, string accessIdentifier, string cultureID = null, bool onlyActiveItems = false)
        {
            //set infoPipe with the userID
            impersonatedAccessIdentifier(accessIdentifier);

            if ((infoPipe.User == null))
            {
                throw new System.ServiceModel.FaultException<ObreVia.Error>(new ObreVia.Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new System.ServiceModel.FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            // The new data manager's filter is set to ID, so only the record with that DoneTodoID,
            // if any, comes back.
            var doneTodoTable = dataManager.GetDoneTodoRecordByIntID(ID, infoPipe, onlyActiveItems);

            return new DralaLix.DoneTodos(doneTodoTable.Select(rec => rec).ToList());
        }
        [OperationContract, FaultContract(typeof(ObreVia.Error))]
        public DralaLix.DoneTodos ReadOtherRecipientsDoneTodos(string accessIdentifier, bool onlyActiveItems = false)
        {
            //set infoPipe with the userID
            impersonatedAccessIdentifier(accessIdentifier);

            if ((infoPipe.User == null))
            {
                throw new System.ServiceModel.FaultException<ObreVia.Error>(new ObreVia.Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new System.ServiceModel.FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            var doneTodoTable = dataManager.GetOtherRecipientsDoneTodoTable(infoPipe, onlyActiveItems);

            return new DralaLix.DoneTodos(doneTodoTable.Select(rec => rec).ToList());
        }
        [OperationContract, FaultContract(typeof(ObreVia.Error))]
        public DralaLix.DoneTodos ReadOtherRecipientsDoneTodosByIntID(int ID, string accessIdentifier, bool onlyActiveItems = false)
        {
            //set infoPipe with the userID
            impersonatedAccessIdentifier(accessIdentifier);

            if ((infoPipe.User == null))
            {
                throw new System.ServiceModel.FaultException<ObreVia.Error>(new ObreVia.Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new System.ServiceModel.FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            var doneTodoTable = dataManager.GetOtherRecipientsDoneTodoRecordByIntID(ID, infoPipe, onlyActiveItems);

            return new DralaLix.DoneTodos(doneTodoTable.Select(rec => rec).ToList());
        }
        [OperationContract]
        public void DismissDoneTodo(long todoID)
        {
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            dataManager.DismissDoneTodo(todoID);
        }

        [OperationContract]
        public void DismissTodoForAllRecipients(long todoID)
        {
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            dataManager.DismissTodoForAllRecipients(todoID);
        }
        [OperationContract]
        public void DismissTodoWithSameEventAlerts(List<long> ContractTodoIDs)
        {
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            dataManager.DismissTodoWithSameEventAlerts(ContractTodoIDs);
        }
        /// <summary>
        /// Without OperationContract this method is not part of the service contract and can only
        /// be called in-process, where the caller supplies the infoPipe.
        /// </summary>
        public long RecreateTodoForFuture(TopContractsBLBase.InfoPipe infopipe, long todoID, System.DateTime futureDate)
        {
            ObreVia.DoneTodosDataManager dataManager = new ObreVia.DoneTodosDataManager();
            return dataManager.RecreateTodoForFuture(infopipe, todoID, futureDate);
        }
    }
}
