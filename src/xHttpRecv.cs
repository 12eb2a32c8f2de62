/*
 * Callback signature for handlers that take one string argument named Data.
 */
namespace AlsaVik
{
    public delegate void xHttpRecv(string Data);
}
