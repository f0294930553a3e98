/*
 * Access levels stored in one byte, numbered from None at 0 up to 4.
 */
namespace BoardPrg4.Biz {
    public enum ProtectionLevel : byte { None = 0, User = 1, Installer = 2, Manufacturer = 3, PRIVENO = 4, }
}
