using Resto.Front.Api.Data.Payments;

namespace Plugin.Tests
{
    /// <summary>
    /// A payment system in the plug-in's assembly, for the start to register.
    /// </summary>
    public sealed class TestPaymentProcessor : IPaymentProcessor
    {
    }
}
