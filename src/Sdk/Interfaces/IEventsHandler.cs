using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Subscribes to front events; disposing it ends the subscriptions.
    /// </summary>
    public interface IEventsHandler : IDisposable
    {
    }
}
