/*
 * Carriers for single-object results: SyncResponse<T> returns one entity, and
 * RegistrationSyncResponse returns a User with two save flags. IsSuccess starts false in both.
 */
using System;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.DataServiceClient.Common
{
    public class SyncResponse<T> where T : IEntity
    {
        public bool IsSuccess;
        public Exception Exception;

        public T Entity;

        public SyncResponse()
        {}
    }

    public class RegistrationSyncResponse
    {
        public bool IsSuccess;
        public Exception Exception;

        public Models.Setting.User User;
        public bool SaveServerObject;
        public bool SaveClientObject;

        public RegistrationSyncResponse()
        {  }
    }
}
