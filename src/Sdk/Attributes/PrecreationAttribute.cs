using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// Marks an events handler that the start creates together with the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
