/*
 * Holds serial port settings (baud rate, data bits, parity, stop bits) together with a text form
 * laid out as "baudrate,databits,parity,stopbits". Every constructor hands its values to InitNew,
 * which stores them and builds the text once from the stored values. The string constructor parses
 * that same layout, replacing each unreadable field with the defaults 9600, 8, None, One. Nothing
 * changes after construction.
 */
using System;
using System.IO.Ports;

namespace FenreMex
{
    internal class SerialPortOptions
    {
        private int theBaudRate;
        private int theDataBits;
        private Parity theParity;
        private StopBits theStopBits;
        /// <summary>
        /// Built by InitNew and never updated afterwards.
        /// </summary>
        private string theConfigString;

        public SerialPortOptions()
        {
            InitNew(9600, 8, Parity.None, StopBits.One);
        }

        public SerialPortOptions(int baudrate, int databits, Parity parity, StopBits stopbits)
        {
            InitNew(baudrate, databits, parity, stopbits);
        }

        /// <summary>
        /// Null, or fewer than four comma-separated parts, gives the defaults for all fields; parts
        /// past the fourth are ignored. For example "19200,7,e,2" yields 19200, 7, Even, Two and
        /// the text "19200,7,E,2", while "abc,8,x,3" yields 9600, 8, None, One.
        /// </summary>
        public SerialPortOptions(String value)
        {
            if (value == null)
            {
                InitNew(9600, 8, Parity.None, StopBits.One);
                return;
            }
            int baudrate, databits;
            Parity parity;
            StopBits stopbits;
            String[] portparams = value.Split(new char[] { ',' });	// Configured as "baudrate,databits,parity,stopbits"
            if (portparams.Length < 4)
            {
                InitNew(9600, 8, Parity.None, StopBits.One);
                return;
            }
            try
            {
                // A non-numeric or out-of-range baud rate falls back to 9600 instead of failing
                // the whole parse.
                baudrate = int.Parse(portparams[0]);
            }
            catch (Exception e)
            {
                baudrate = 9600;
            }
            try
            {
                // Parsing as a byte rejects negative values and values above 255, which fall back
                // to 8 just like non-numeric text.
                databits = byte.Parse(portparams[1]);
            }
            catch (Exception ex)
            {
                databits = 8;
            }
            // Matching is exact: only E or O, in either case, select a parity; anything else,
            // including text with surrounding spaces, means None.
            if (portparams[2].Equals("E") || portparams[2].Equals("e"))
            {
                parity = Parity.Even;
            }
            else if (portparams[2].Equals("O") || portparams[2].Equals("o"))
            {
                parity = Parity.Odd;
            }
            else
            {
                parity = Parity.None;
            }
            // Only the exact texts "2" and "1.5" are recognised; any other value, such as "3" or "
            // 2", gives one stop bit.
            if (portparams[3] == "2")
            {
                stopbits = StopBits.Two;
            }
            else if (portparams[3] == "1.5")
            {
                stopbits = StopBits.OnePointFive;
            }
            else
            {
                stopbits = StopBits.One;
            }
            InitNew(baudrate, databits, parity, stopbits);
        }

        /// <summary>
        /// Parity letters are always written in upper case, so lower-case input comes back
        /// normalised in the text.
        /// </summary>
        private void InitNew(int baudrate, int databits, Parity parity, StopBits stopbits)
        {
            theBaudRate = baudrate;
            theDataBits = databits;
            theParity = parity;
            theStopBits = stopbits;
            theConfigString = theBaudRate.ToString();
            theConfigString += ",";
            theConfigString += theDataBits.ToString();
            theConfigString += ",";
            switch (theParity)
            {
                case Parity.Even:
                    {
                        theConfigString += "E";
                        break;
                    }
                case Parity.Odd:
                    {
                        theConfigString += "O";
                        break;
                    }
                // Any parity other than Even or Odd is written as N.
                default:
                    {
                        theConfigString += "N";
                        break;
                    }
            }
            theConfigString += ",";
            switch (theStopBits)
            {
                case StopBits.Two:
                    {
                        theConfigString += "2";
                        break;
                    }
                case StopBits.OnePointFive:
                    {
                        theConfigString += "1.5";
                        break;
                    }
                // Any other stop-bit value is written as 1.
                default:
                    {
                        theConfigString += "1";
                        break;
                    }
            }
        }

        public int getBaudRate()
        {
            return theBaudRate;
        }

        public int getDataBits()
        {
            return theDataBits;
        }

        public Parity getParity()
        {
            return theParity;
        }

        public StopBits getStopBits()
        {
            return theStopBits;
        }

        /// <summary>
        /// Returns the text built at construction, in the layout the string constructor accepts.
        /// </summary>
        public string getConfiguration()
        {
            return theConfigString;
        }
    }
}
