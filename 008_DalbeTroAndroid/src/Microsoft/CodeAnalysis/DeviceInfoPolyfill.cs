using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A placeholder Embedded attribute so that we can be compatible with other platforms
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A placeholder Nullable attribute so that we can be compatible with other platforms.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false
        )]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag is stored as a one-item array, so NullableFlags always has the same shape.
        /// </summary>
        public NullableAttribute(byte value)
        {
            // NullableFlags and Flag have no declaration here; they come from another part of
            // these partial classes.
            this.NullableFlags = new byte[]
            {
                value
            };
        }
        /// <summary>
        /// The array is kept as given, without copying or checks.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            this.NullableFlags = flags;
        }
    }

    /// <summary>
    /// A placeholder Nullable context attribute so that we can be compatible with other platforms.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Delegate |
        AttributeTargets.Interface |
        AttributeTargets.Method |
        AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// One flag applies by default to everything inside the marked type or method.
        /// </summary>
        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
