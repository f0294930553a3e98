/*
 * Names the two ways an IP address is given: Explicit or Simone.
 */
namespace BoardPrg4.Biz.Comm {
    public enum IpAddressType { Explicit, Simone };
}
