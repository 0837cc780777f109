using System;

namespace FenraVel.Models.Enums.Reporting
{
	/// <summary>
	/// Represents options for the Scale Type in Growth Charts
	/// </summary>
    public enum GrowthChartScaleTypeEnum
    {
        /// <summary>
        /// WHO scale
        /// </summary>
        WHO = 0,

        /// <summary>
        /// CDC Scale
        /// </summary>
        CDC = 1
    }
}
