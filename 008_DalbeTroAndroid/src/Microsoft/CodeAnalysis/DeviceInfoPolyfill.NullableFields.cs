namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The fields the placeholder nullable attributes' constructors set.
    /// </summary>
    internal sealed partial class NullableAttribute
    {
        public readonly byte[] NullableFlags;
    }

    internal sealed partial class NullableContextAttribute
    {
        public readonly byte Flag;
    }
}
