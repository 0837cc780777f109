/*
 * Returns the access level the current family and user have for a given activity type.
 */
using System;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;

namespace FenraVel.Common.PCL.Common.Services.Security
{
    public interface ISecurityAccessService
    {
        ActivityAccessLevelEnum GetAccessLevelForActivityTypeCurrentFamilyAndUser(Type activityType);
    }
}
