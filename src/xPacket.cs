/*
 * Holds an xClient, an xNetwork.eOrder value and an xBitStream together, set by the constructor
 * and left as public fields.
 */
namespace AlsaVik
{
    public class xPacket
    {
        public xClient Client;
        public xNetwork.eOrder Order;
        public xBitStream Bits;

        public xPacket(xClient Client, xNetwork.eOrder Order, xBitStream Bits)
        {
            this.Client = Client;
            this.Order = Order;
            this.Bits = Bits;
        }
    }
}
