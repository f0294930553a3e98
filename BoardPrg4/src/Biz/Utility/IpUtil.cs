/*
 * Converts IP addresses to and from strings and 64-bit numbers, with the first address byte as the
 * most significant.
 */
using System;
using System.Net;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public class IpUtil
    {
        public static bool TryParse( string value, out IPAddress result )
        {
            result = new IPAddress( new byte[ ] {192,168,1,1} );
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

            bool res = IPAddress.TryParse( value, out result );

            if ( !res )
            {
                result = new IPAddress( new byte[ ] {192,168,1,1} );
            }

            return res;
        }

        public static string Format( IPAddress address )
        {
            return address.ToString();
        }


        public static long toLong( IPAddress ipAddress )
        {
            if ( ipAddress == null )
            {
                return 0;
            }

            byte[] bytes = ipAddress.GetAddressBytes();

            long ip = 0;
            for (int i = 0; i < bytes.Length; i++ )
            {
                ip <<= 8;
                ip += bytes[i];
            }

            return ip;
        }

        /// <summary>
        /// Convert long to IP
        /// </summary>
        /// <param name="value">long</param>
        /// <returns>IP Address</returns>
        public static IPAddress fromLong( long value)
        {
            // On each pass, takes the lowest byte into the last free position, reversing toLong;
            // 167772161 gives back 10.0.0.1. Bits above the lowest 32 are discarded.
            byte[] bytes = new byte[ 4 ];

            for ( int i = 0; i < 4; i++ )
            {
                bytes[ 3 - i ] = (byte)( value & 255 );
                value >>= 8;
            }

            return new IPAddress( bytes );
        }
    }
}
