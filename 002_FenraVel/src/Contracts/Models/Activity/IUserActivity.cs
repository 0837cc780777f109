using System;

namespace FenraVel.Contracts.Models.Activity
{
    /// <summary>
    /// Activity that belongs to the signed-in user rather than to a child or the family.
    /// </summary>
    public interface IUserActivity : IActivity
    {
    }
}
