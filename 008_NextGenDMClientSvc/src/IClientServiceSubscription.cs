/*
 * Declares the WCF contract that ClientServiceSubscription implements. Callers bind to these
 * operation and parameter names, so renaming one breaks their calls.
 */
using System;
using System.ServiceModel;
using NextGenDMRemotingClass;

namespace NextGenDMClientSvc
{
    /// <summary>
    /// The local service that the package agent (009) and ObtaTo (012) call, in the shape of their
    /// generated client: namespace http://tempuri.org/, the operations and parameter names as
    /// there, this assembly's data classes and 007's enums.
    /// </summary>
    [ServiceContract]
    public interface IClientServiceSubscription
    {
        [OperationContract]
        string helloWorld();

        [OperationContract]
        GeneralFileParams isUpdateAvailable(SubscribedClientRequest _subClientObj);

        [OperationContract]
        SubscribedClientResponse checkForUpdates(SubscribedClientRequest _subClientObj);

        [OperationContract]
        bool executeSetupPackage(GeneralFileParams _genFileParams);

        [OperationContract]
        string createSession();

        /// <summary>
        /// Must come before clientSvcData and clientSvcDataClear for the same ProcessID; without it
        /// they return an empty array and false.
        /// </summary>
        [OperationContract]
        string openSession(SubscribedClientRequest _subClientObj);

        [OperationContract]
        bool closeSession(SubscribedClientRequest _subClientObj);

        [OperationContract]
        bool packageStatus(GeneralFileParams _genFileParams);

        [OperationContract]
        UploadDataResponse uploadPackage(UploadDataRequest _clientDataReqObj);

        /// <summary>
        /// Returns the pending messages without removing them.
        /// </summary>
        [OperationContract]
        _RemoteDataObject[] clientSvcData(SubscribedClientRequest _subClientObj);

        [OperationContract]
        bool clientSvcDataClear(SubscribedClientRequest _subClientObj);

        [OperationContract]
        UploadDataResponse updateClientData(UploadDataRequest _clientDataReqObj);

        [OperationContract]
        SubscribedClientResponse resetVersions(SubscribedClientRequest _subClientObj);

        [OperationContract]
        string GetProgramItemInfo(Guid OEProgramGuid, string Name);

        /// <summary>
        /// A void operation here is still request-reply, so the caller waits until the launch call
        /// returns.
        /// </summary>
        [OperationContract]
        void LaunchProcess(string fileName, string args);

        [OperationContract]
        void UpdateJobStatusComplete(string fileName, string jobId, bool reActivateJob);

        [OperationContract]
        bool TestConnection();
    }
}
