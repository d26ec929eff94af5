/*
 * Supplies a price comparer for order lines and the discount records applied to them. An abstract
 * base ties an order line, the DiscountRule behind it and a reason id to a DiscountType. Each
 * subclass fixes that type in its constructor (Qty, Amount, Percent or SetPrice) and adds the
 * value that kind of discount carries. Quantities and percentages are floats, money values
 * decimals.
 */
using System.Collections;
using System.Collections.Generic;


namespace GARLAVEX.RetailFramework.Entities
{
    internal class OrderLineSorter : IComparer<OrderLine>
    {
        private void OrderLineSort() { }
        /// <summary>
        /// Picks the sort direction; true, the initial value, puts higher-priced lines first.
        /// </summary>
        private bool descending = true;

        private void OrderLineSort(bool descending)
        { this.descending = descending; }

        #region IComparer<OrderLine> Members
        int IComparer<OrderLine>.Compare(OrderLine sourceLine, OrderLine destLine)
        {
            // Subtracts the first line's price from the second's after converting both to decimal:
            // with prices 5 and 8, d is 3 and the descending branch returns 1, so the 5 line sorts
            // after the 8 line.
            decimal d = (decimal)destLine.Price - (decimal)sourceLine.Price;
            if (d == 0m) return 0;
            // Ascending mode flips the sign so cheaper lines come first; equal prices return 0 in
            // both modes.
            if (!descending) { if (d < 0) return 1; return -1; }
            if (d > 0) return 1; return -1;
        }

        #endregion
    }


    /// <summary>
    /// Represents a Discount.
    /// </summary>
    public abstract class Discount
    {
        private DiscountType discountType;
        private OrderLine orderLine;
        private int reasonId;
        private DiscountRule discountRule;

        /// <summary>
        /// Stores the references as given; the type tag is supplied by each subclass constructor,
        /// though the public setter can change it later.
        /// </summary>
        public Discount(DiscountType discountType, OrderLine orderLine, DiscountRule discountRule, int discountReasonId)
        {
            this.discountType = discountType;
            this.orderLine = orderLine;
            this.discountRule = discountRule;
            this.reasonId = discountReasonId;
        }

        public OrderLine OrderLine
        {
            get { return orderLine; }
            set { orderLine = value; }
        }

        public int DiscountReasonId
        {
            get { return reasonId; }
            set { reasonId = value; }
        }

        public DiscountRule DiscountRule
        {
            get { return discountRule; }
            set { discountRule = value; }
        }

        public DiscountType DiscountType
        {
            get { return discountType; }
            set { discountType = value; }
        }
    }



    public class QuantityDiscount : Discount
    {
        private float qty;

        public QuantityDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, float discountQty)
            : base(DiscountType.Qty, orderLine, discountRule, discountReasonId)
        {
            this.qty = discountQty;
        }

        public float DiscountQty
        {
            get { return qty; }
            set { qty = value; }
        }
    }

    public class AmountDiscount : Discount
    {
        /// <summary>
        /// Kept as decimal so money amounts avoid binary floating-point rounding.
        /// </summary>
        private decimal discountAmt;

        public AmountDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, decimal discountAmt)
            : base(DiscountType.Amount, orderLine, discountRule, discountReasonId)
        {
            this.discountAmt = discountAmt;
        }

        public decimal DiscountAmt
        {
            get { return discountAmt; }
            set { discountAmt = value; }
        }
    }

    public class PercentDiscount : Discount
    {
        private float discountPct;

        public PercentDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, float discountPct)
            : base(DiscountType.Percent, orderLine, discountRule, discountReasonId)
        {
            this.discountPct = discountPct;
        }

        public float DiscountPct
        {
            get { return discountPct; }
            set { discountPct = value; }
        }
    }

    public class SetPriceDiscount : Discount
    {
        private decimal discountPrice;
        private float qty;

        /// <summary>
        /// Carries both a quantity and a fixed price, the only subclass here with two values.
        /// </summary>
        public SetPriceDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, float discountQty, decimal discountPrice)
            : base(DiscountType.SetPrice, orderLine, discountRule, discountReasonId)
        {
            this.discountPrice = discountPrice;
            this.qty = discountQty;
        }

        public decimal DiscountPrice
        {
            get { return discountPrice; }
            set { discountPrice = value; }
        }

        public float DiscountQty
        {
            get { return qty; }
            set { qty = value; }
        }
    }
}
