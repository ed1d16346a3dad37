/*
 * Maps between Photon client messages and ProtocolContractBase objects. ToContract builds a new
 * contract from an EventData or OperationResponse, and DerivedFrom refills an existing one.
 * ConverToRequest goes the other way and produces an OperationRequest from a contract's Code and
 * Parameters. The one-argument overloads always call TryValidateParameters, while the Boolean
 * overloads let callers skip it.
 */
using System;
using ExitGames.Client.Photon;
using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Framework.PhotonClientUtility
{
    public static class ContractExtention
    {
        public static T ToContract<T>(this EventData eventData) 
            where T : ProtocolContractBase, new()
        {
            return eventData.ToContract<T>(true);
        }

        /// <summary>
        /// Only Code and Parameters are set. ReturnCode keeps whatever value new T() gives it,
        /// unlike DerivedFrom for events, which forces it to 0.
        /// </summary>
        public static T ToContract<T>(this EventData eventData, Boolean validate)
            where T : ProtocolContractBase, new()
        {
            T contract = new T();
            contract.Code = eventData.Code;
            contract.Parameters = eventData.Parameters;

            if (validate) { contract.TryValidateParameters(); }

            return contract;
        }

        public static T ToContract<T>(this OperationResponse operationResponse)
            where T : ProtocolContractBase, new()
        {
            return operationResponse.ToContract<T>(true);
        }

        public static T ToContract<T>(this OperationResponse operationResponse, Boolean validate)
            where T : ProtocolContractBase, new()
        {
            T contract = new T();
            contract.Code = operationResponse.OperationCode;
            contract.Parameters = operationResponse.Parameters;
            contract.ReturnCode = operationResponse.ReturnCode;

            if (validate) { contract.TryValidateParameters(); }

            return contract;
        }

        public static T DerivedFrom<T>(this T contract, EventData eventData)
            where T : ProtocolContractBase
        {
            return contract.DerivedFrom(eventData, true);
        }

        /// <summary>
        /// Overwrites the caller's contract in place and returns the same instance, so calls can be
        /// chained. ReturnCode is reset to 0 because an event carries none, which clears any value
        /// left over from an earlier response.
        /// </summary>
        public static T DerivedFrom<T>(this T contract, EventData eventData, Boolean validate)
            where T : ProtocolContractBase
        {
            contract.Code = eventData.Code;
            contract.Parameters = eventData.Parameters;
            contract.ReturnCode = 0;

            if (validate) { contract.TryValidateParameters(); }

            return contract;
        }

        public static T DerivedFrom<T>(this T contract, OperationResponse operationResponse)
            where T : ProtocolContractBase
        {
            return contract.DerivedFrom(operationResponse, true);
        }

        public static T DerivedFrom<T>(this T contract, OperationResponse operationResponse, Boolean validate)
            where T : ProtocolContractBase
        {
            contract.Code = operationResponse.OperationCode;
            contract.Parameters = operationResponse.Parameters;
            contract.ReturnCode = operationResponse.ReturnCode;

            if (validate) { contract.TryValidateParameters(); }

            return contract;
        }

        /// <summary>
        /// Only Code and Parameters go into the request, so a contract's ReturnCode is dropped.
        /// </summary>
        public static OperationRequest ConverToRequest<T>(this T contract)
            where T : ProtocolContractBase
        {
            OperationRequest request = new OperationRequest();
            request.OperationCode = contract.Code;
            request.Parameters = contract.Parameters;
            return request;
        }
    }
}
