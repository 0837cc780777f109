using System;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing.Blog
{
    [DataContract(Name = "BlogPost", Namespace = "http://FenraVel.example/FenraVel")]
    public class BlogPost : CustomModelBase
    {
    }
}
