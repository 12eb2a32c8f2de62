/*
 * Callback signature for handlers that take an xClient, a byte array and an int Size.
 */
namespace AlsaVik
{
    public delegate void xNetworkRecv(xClient Client, byte[] Data, int Size);
}
