/*
 * Carries the result of an add-on refresh: a success flag, an exception if one was recorded, and
 * whether the network was available.
 */
using System;

namespace FenraVel.Common.PCL.ViewModels.Settings
{
    public class RefreshAddOnsResult
    {
        public bool WasSuccessful { get; set; }
        public Exception Exception { get; set; }
        public bool IsNetworkAvailable { get; set; }
    }
}
