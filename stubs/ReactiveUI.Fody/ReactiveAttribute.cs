// Stand-in for ReactiveUI.Fody, whose weaver is not served here: the attribute only, compiled
// into the plug-in. Without the weaver a [Reactive] property raises no change notification.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks a property that the weaver would turn into a notifying one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
