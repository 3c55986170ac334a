// Stand-in for the front's API contract (Resto.Front.Api): the data the plug-in reads.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Updated,
        Removed
    }

    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(EntityEventType eventType, T entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }
        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderItem> Items { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
    }

    public interface IOrderItem
    {
    }

    public interface IProduct
    {
        string Name { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Price { get; }
        decimal Amount { get; }
        decimal? TaxPercent { get; }
        string CommodityMark { get; }
    }

    public interface IOrderServiceItem : IOrderItem
    {
        decimal? TaxPercent { get; }
    }

    public interface IOrderCompoundItem : IOrderItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        decimal? TaxPercent { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
    }

    public interface IPaymentItemAdditionalData
    {
    }

    public sealed class ExternalPaymentItemAdditionalData : IPaymentItemAdditionalData
    {
        public string CustomData { get; set; }
    }

    /// <summary>
    /// A payment system that a plug-in registers with the front.
    /// </summary>
    public interface IPaymentProcessor
    {
    }

    public enum FiscalPaymentTypeGroup
    {
        Default
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }

    public interface IUser
    {
        string Name { get; }
        bool IsSessionOpen { get; }
    }
}
