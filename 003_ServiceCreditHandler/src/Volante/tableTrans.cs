/*
 * Nested request shape for adding an item: a table transaction id holds one seat, and the seat
 * holds one menu item with an optional price override and note.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
    public class tableTrans
    {
        [XmlAttribute()]
        public String tableTransId { get; set; }

        public tableSeat seat { get; set; }

        public tableTrans()
        {
        }
    }

    public class tableSeat
    {
        [XmlAttribute()]
        public String seatNumber { get; set; }

        public seatItem item { get; set; }

        public tableSeat()
        {
            // Seats default to number "1", so an item lands on the first seat unless a caller sets
            // another number.
            seatNumber = "1";
        }
    }

    public class seatItem
    {
        [XmlAttribute()]
        public String menuItemId { get; set; }
        [XmlAttribute()]
        public String priceOverride { get; set; }
        [XmlAttribute()]
        public String note { get; set; }

        public seatItem()
        {
        }
    }
}
