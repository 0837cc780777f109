/*
 * Carries the result of a server query: a success flag, an exception, the changed entities, the
 * deleted ids and the sync time. All of these are public fields, left null or default until
 * someone fills them.
 */
using System;
using System.Collections.Generic;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.DataServiceClient.Common
{
    public class SyncQueryResponse<T> where T : IEntity
    {
        public bool IsSuccess;
        public Exception Exception;
        public IList<T> Entities;
        public IList<Guid> DeletedIds;
        public DateTime LastSyncedOn;

        public bool WasLocalUpdatedFromServer
        {
            get
            {
                // Null lists count as empty. For example, IsSuccess true with Entities null and
                // two DeletedIds gives true. IsSuccess false with three Entities gives false.
                return (IsSuccess && 
                        (
                           (Entities != null && Entities.Count > 0) 
                           || 
                           (DeletedIds != null && DeletedIds.Count > 0)
                        )
                       );
            }
        }

        public SyncQueryResponse()
        {}

    }
}
