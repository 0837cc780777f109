/*
 * Activity tied to one child through ChildId.
 */
using System;

namespace FenraVel.Contracts.Models.Activity
{
    public interface IChildActivity : IActivity
    {
        Guid ChildId { get; set; }
    }
}
