/*
 * Data holders for a storned order: its id, its number and a read-only list of items identified by
 * Guid.
 */
using Resto.Front.Api.Data.Common;
using System;
using System.Collections.ObjectModel;

namespace SailPlayPlugin.App.Models
{
    public class StornedOrder {
        public Guid Id { get; set; }
        public int Number { get; set; }


        public ReadOnlyCollection<StornedOrderItem> Items { get; set; }
    }

    public class StornedOrderItem { 
        public Guid Id { get; set; }
    }
}
