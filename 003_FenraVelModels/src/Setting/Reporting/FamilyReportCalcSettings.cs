using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Reporting
{
    [DataContract(Name = "FamilyReportCalcSettings", Namespace = "http://FenraVel.example/FenraVel")]
    public class FamilyReportCalcSettings : CustomModelBase
    {
    }
}
