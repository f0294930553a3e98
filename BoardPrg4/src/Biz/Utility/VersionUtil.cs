/*
 * Converts firmware levels between an integer holding major*100+minor and text such as "3.15".
 */
using System.Text;

namespace BoardPrg4.Biz.Utility
{
    public class VersionUtil
    {
        public static string formatVersion(int firmwareLevel)
        {
            StringBuilder versionText = new StringBuilder();
            // 315 gives "3.15" and 305 gives "3.05", because the minor part is padded to two
            // digits.
            versionText.Append((firmwareLevel / 100).ToString());
            versionText.Append(".");
            versionText.Append((firmwareLevel % 100).ToString("00"));
            return versionText.ToString();
        }

        public static int parseVersion(string firmwareLevel)
        {
            double version = 0;

            NumberUtil.TryParse(firmwareLevel, out version);
            // Text with a separator is multiplied by 100, and so is a plain number below 10: "3"
            // gives 300, while "315" stays 315. Round removes the floating-point error of the
            // multiplication, since 3.15 has no exact binary form.
            if (firmwareLevel.Contains(".") || firmwareLevel.Contains(","))
            {
                // v 3.15 expected
                version *= 100;
                version = System.Math.Round(version);
            }
            else if (version < 10)
            {
                // v 3.15 expected
                version *= 100;
                version = System.Math.Round(version);
            }
            return (int)System.Math.Round(version, 0);
        }
    }
}
