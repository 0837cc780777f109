/*
 * Declares store contracts for in-process activities. A base interface saves, loads, deletes and
 * lists deleted ids awaiting sync, and derived interfaces pin the activity type to child, family
 * or user activities. The child and family stores add a lookup by owner id that returns a single
 * T, not a list.
 */
using System;
using System.Collections.Generic;

using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Models.InProcessActivity;

namespace FenraVel.Contracts.Services.Stores.InProcessActivity
{
    public interface IInProcessActivityStore<T, TA> where T : IInProcessActivity<TA> where TA : IActivity
    {
        /// <summary>
        /// Passing true for doNotStoreSyncRecord asks the store to skip its sync record; leaving it
        /// out means false.
        /// </summary>
        void Save(T inProcessActivity, bool doNotStoreSyncRecord = false);
        IList<T> LoadAll();
        bool Delete(T activity, bool doNotStoreSyncRecord = false);
        List<Guid> GetDeleteActivityIdsToSync();
        bool DeleteSyncRecordsById(Guid id);
    }

    public interface IInProcessChildActivityStore<T, TA> : IInProcessActivityStore<T, TA> where T : IInProcessActivity<TA> where TA : IChildActivity
    {
        T LoadByChildId(Guid childId);
    }

    public interface IInProcessFamilyActivityStore<T, TA> : IInProcessActivityStore<T, TA> where T : IInProcessActivity<TA> where TA : IFamilyActivity
    {
        T LoadByFamilyId(Guid familyId);
    }

    /// <summary>
    /// Restricts the activity type to IUserActivity; the user's store holds one set for the user.
    /// </summary>
    public interface IInProcessUserActivityStore<T, TA> : IInProcessActivityStore<T, TA> where T : IInProcessActivity<TA> where TA : IUserActivity
    {
    }
}
