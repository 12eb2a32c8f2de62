/*
 * Callback signature for handlers that take a single xClient argument.
 */
namespace AlsaVik
{
    public delegate void xNetworkClose(xClient Client);
}
