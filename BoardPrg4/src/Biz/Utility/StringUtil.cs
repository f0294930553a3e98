/*
 * Small string helpers: null-to-empty conversion, fixed-length filler strings, random alphanumeric
 * text, and splitting on the first '=' as used when reading INI lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public static class StringUtil
    {
        private static Random   randomTool;


        static StringUtil()
        {
            randomTool = new Random();
        }

        /// <summary>
        /// As an extension method, it can be called on a null reference as s.notNull() and returns
        /// "" in that case.
        /// </summary>
        public static string notNull( this string source )
        {
            if ( source == null )
            {
                return ""; 
            }
            return source;
        }

        /// <summary>
        /// Builds a string of size 'A' characters, such as "AAA" for min(3); PadRight throws for a
        /// negative size.
        /// </summary>
        public static string min( int size)
        {
            return "".PadRight( size, 'A' );
        }
        public static string max( int size )
        {
            return "".PadRight( size, 'Z' );
        }

        public static string random( int size )
        {
            StringBuilder b = new StringBuilder();
            for ( int i = 0; i < size; i++ )
            {
                // First picks digit, upper-case or lower-case with equal odds, then a character
                // within that class; the upper bounds are exclusive, hence the + 1.
                int    typeChar = randomTool.Next( 0, 3 );
                char   ch;
                switch( typeChar )
                {
                    case 0:
                        ch = (char)randomTool.Next( '0', '9' + 1 );
                        break;
                    case 1:
                        ch = (char)randomTool.Next( 'A', 'Z' + 1 );
                        break;
                    default:
                        ch = (char)randomTool.Next( 'a', 'z' + 1 );
                        break;
                }

                b.Append( ch );
            }

            return b.ToString();
        }


        // Split string "param = value" in two substrings around the first equal sign
        public static string[] splitOnFirstEqual( this string source)
        {
            // Returns one element when there is no '=', two when there is, and an empty array for
            // null input, so callers check Length. For example, "a=b=c" gives "a" and "b=c".
            List<string>    list = new List<string>();

            if ( source == null )
            {
                Logger.LogError( "source is null" );
            }
            else
            {
                int index = source.IndexOf( '=' );
                if ( index < 0 )
                {
                    list.Add( source );
                }
                else
                {
                    list.Add( source.Substring( 0, index) );
                    list.Add( source.Substring( index + 1 ) );
                }
            }

            return list.ToArray( );
        }
    }
}
