/*
 * Parses numbers from text with the same rules for each numeric type. Null or blank input logs an
 * error and fails, a 0x prefix in either case selects invariant hexadecimal, and otherwise the
 * current culture's parser is used. Floating-point parsing also accepts '.' or ',' as the decimal
 * mark by swapping in the culture's own separator. The bool overload is built on the int one, and
 * a shared random generator backs random.
 */
using System;
using System.Globalization;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public class NumberUtil
    {
        /// <summary>
        /// Both separators are fixed when the type is first used; a culture change later in the
        /// process does not update them.
        /// </summary>
        public static readonly string   decimalSeparator;
        public static readonly string   wrongSeparator;
        private static Random           randomTool;


        static NumberUtil()
        {
            randomTool  = new Random();
            
            // Load decimal separator of the current culture
            decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // For any culture whose separator is not '.', the '.' is the character that gets
            // rewritten.
            if ( decimalSeparator.Equals( "." ) )
            {
                wrongSeparator = ",";
            }
            else
            {
                wrongSeparator = ".";
            }
        }


        public static bool TryParse( string value, out double result )
        {
            result = 0;
            if ( value == null )
            {
                Logger.LogError( "Cannot parse a null string" );
                return false;
            }

            value = value.Trim( );

            if ( value.Equals( "" ) )
            {
                Logger.LogError( "Cannot parse an empty string" );
                return false;
            }

            // Upper-casing lets both "0x" and "0X" prefixes match.
            value = value.ToUpper( );

            if ( value.StartsWith( "0X" ) )
            {
                // Hex value
                value = value.Substring( 2 ).Trim( );

                ulong valLong = 0;
                // Hex text is read as an unsigned 64-bit integer and widened to double. For
                // example, "0x1F" gives 31, while a sign or a fraction makes the parse fail.
                if ( !ulong.TryParse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out valLong ) )
                {
                    return false;
                }

                result = valLong;
                return true;
            }


            // Rewrites the foreign separator into the culture's own; with a '.' culture, "3,5"
            // becomes "3.5" and parses as 3.5.
            value = value.Replace( wrongSeparator, decimalSeparator );
            return double.TryParse( value, out result );
        }

        public static bool TryParse( string value, out float result )
        {
            result = 0;
            if ( value == null )
            {
                Logger.LogError( "Cannot parse a null string" );
                return false;
            }

            value = value.Trim( );

            if ( value.Equals( "" ) )
            {
                Logger.LogError( "Cannot parse an empty string" );
                return false;
            }

            value = value.ToUpper( );

            if ( value.StartsWith( "0X" ) )
            {
                // Hex value
                value = value.Substring( 2 ).Trim( );
                long valLong = 0;
                // Hex is read through a signed 64-bit integer here, where the double overload uses
                // an unsigned one.
                if ( !long.TryParse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out valLong ) )
                {
                    return false;
                }

                result = valLong;
                return true;
            }


            value = value.Replace( wrongSeparator, decimalSeparator );
            return float.TryParse( value, out result );
        }

        public static bool TryParse( string value, out ushort result )
        {
            result = 0;
            if ( value == null )
            {
                Logger.LogError( "Cannot parse a null string" );
                return false;
            }

            value = value.Trim( );

            if ( value.Equals( "" ) )
            {
                Logger.LogError( "Cannot parse an empty string" );
                return false;
            }

            value = value.ToUpper( );

            if ( value.StartsWith( "0X" ) )
            {
                // Hex value
                value = value.Substring( 2 ).Trim( );

                // Hex digits beyond the range of ushort, such as "0x10000", make the parse fail
                // rather than wrap.
                return ushort.TryParse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
            }

            // Decimal text is parsed with the current culture in integer style, so a fraction such
            // as "3.0" fails.
            return ushort.TryParse( value, out result );
        }

        public static bool TryParse( string value, out int result )
        {
            result = 0;
            if ( value == null )
            {
                Logger.LogError( "Cannot parse a null string" );
                return false;
            }

            value = value.Trim( );

            if ( value.Equals( "" ) )
            {
                Logger.LogError( "Cannot parse an empty string" );
                return false;
            }

            value = value.ToUpper( );

            if ( value.StartsWith( "0X" ) )
            {
                // Hex value
                value = value.Substring( 2 ).Trim( );

                // Hex input is read as two's complement for int, so "0xFFFFFFFF" yields -1.
                return int.TryParse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
            }

            return int.TryParse( value, out result );
        }

        public static bool TryParse( string value, out byte result )
        {
            result = 0;
            if ( value == null )
            {
                Logger.LogError( "Cannot parse a null string" );
                return false;
            }

            value = value.Trim( );

            if ( value.Equals( "" ) )
            {
                Logger.LogError( "Cannot parse an empty string" );
                return false;
            }

            value = value.ToUpper( );

            if ( value.StartsWith( "0X" ) )
            {
                // Hex value
                value = value.Substring( 2 ).Trim( );

                return byte.TryParse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
            }

            return byte.TryParse( value, out result );
        }

        public static bool TryParse( string value, out bool result )
        {
            result = false;
            int intValue;
            // Reuses the int parser, so decimal or hex text works and any nonzero number is true.
            // "0" and "0x0" give false and "2" gives true, while "true" fails.
            if ( !NumberUtil.TryParse( value, out intValue ) )
            {
                return false;
            }

            result = intValue != 0;
            return true;
        }


        /// <summary>
        /// Scales NextDouble's [0, 1) range from to toward from. A draw of 0 gives to, and draws
        /// near 1 approach from, so to can be returned but from cannot, whichever of the two is
        /// larger.
        /// </summary>
        public static double random( double from, double to )
        {
            return randomTool.NextDouble( ) * ( from - to ) + to;
        }

    }
}
