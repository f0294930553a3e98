/*
 * Represents an INI file in memory as a manager that owns named sections, and each section owns
 * key/value entries, all held in dictionaries keyed by name. IniFileManager.fromFile reads a file
 * line by line. It creates a section on each bracketed line and adds key=value pairs to the most
 * recent section. Malformed, duplicated or out-of-section lines go into an error list instead of
 * stopping the read. toFile writes the structure back section by section. Each class has a close()
 * that cascades down from manager to sections to entries; once closed, most members log an error
 * and return an empty string, null or false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    /// <summary>
    /// Holds one key/value pair of a section; the key is fixed at construction, while the value can
    /// be replaced through item.
    /// </summary>
    public class IniFileEntry
    {
    	private string locKey;
        private string locItem;

        /// <summary>
        /// Set once by close(); every accessor checks it first, so a closed entry never exposes its
        /// cleared fields.
        /// </summary>
        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'IniFileEntry' object already closed";


        // Default constructor
        public IniFileEntry( string key, string item )
        {
        	locClosing = false;
            locKey   = key;
            locItem = item;
        }

        /// <summary>
        /// Clears key and value; a second call only logs an error, because the flag is already set.
        /// </summary>
        public void close( )
        {
        	if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return;
            }
            locClosing = true;

            locKey = null;
            locItem = null;
        }

        public string key
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return "";
                }

                return locKey;
            }
        }

        /// <summary>
        /// Value half of the pair; after close, the setter ignores new values apart from logging
        /// the error.
        /// </summary>
        public string item
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return "";
                }

                return locItem;
            }
            set
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return;
                }

                locItem = value;
            }
        }

        /// <summary>
        /// Builds the line written to disk with no spaces around '=', unlike ToString, which pads
        /// the sign. For example, key Port and value 3 give "Port=3".
        /// </summary>
        public string toIniFIle()
        {
            if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return "";
            }

            return locKey + "=" + locItem;
        }

        /// <summary>
        /// Returns the error text itself rather than an empty string when closed, so the message
        /// appears wherever the entry is displayed.
        /// </summary>
        public override string ToString( )
        {
            if ( locClosing )
            {
                string s = ERR_OBJECT_CLOSED;
                Logger.LogError( s );
                return s;
            }

            return locKey + " = " + locItem;
        }

    }

    /// <summary>
    /// A named section that owns its entries in a dictionary keyed by the exact key text, so keys
    /// that differ only in case are distinct entries.
    /// </summary>
    public class IniFileSection
    {
    	private string locName;
        private Dictionary<string, IniFileEntry> locItems;

        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'IniFileSection' object already closed";


        // Default constructor
        public IniFileSection( string name )
        {
        	locClosing = false;
            locName   = name;
            locItems = new Dictionary<string, IniFileEntry>( );
        }

        /// <summary>
        /// Closes every owned entry before dropping the dictionary, so references to those entries
        /// held elsewhere also become closed.
        /// </summary>
        public void close( )
        {
        	if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return;
            }
            locClosing = true;

            locName = null;
            if ( locItems != null )
            {
                foreach ( IniFileEntry entry in locItems.Values )
                {
                    entry.close( );
                }

                locItems.Clear( );
            }
            locItems = null;
        }

        public string name
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return "";
                }

                return locName;
            }
        }

        /// <summary>
        /// Exposes the live dictionary, not a copy, so callers that add or remove through it change
        /// the section directly; returns null once closed.
        /// </summary>
        public Dictionary<string, IniFileEntry> items
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return null;
                }

                return locItems;
            }
        }


        // Search IniFileEntry by Key
        public IniFileEntry this[string key]
        {
            // Looks the key up as given and, if it is missing, retries with its upper-case form.
            // For example, "port" finds an entry stored as "PORT" but not one stored as "Port".
            // Any failure, including a null key, ends in null rather than an exception.
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return null;
                }

                try
                {
                    return locItems[key];
                }
                catch ( Exception )
                {
                    try
                    {
                        return locItems[key.ToUpper( )];
                    }
                    catch ( Exception )
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the entry and adds it under its key. A duplicate key makes Dictionary.Add throw,
        /// which becomes a null return that fromFile reports as a duplicated key; the existing
        /// entry stays unchanged.
        /// </summary>
        public IniFileEntry addItem( string itemKey, string itemValue )
        {
            if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return null;
            }

            IniFileEntry item = new IniFileEntry( itemKey, itemValue );
            try
            {
                locItems.Add( item.key, item );
                return item;
            }
            catch ( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Produces only the header line, such as "[Serial]"; IniFileManager.toFile writes the
        /// entries separately.
        /// </summary>
        public string toIniFIle()
        {
            if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return "";
            }

            return "[" + locName + "]";
        }

        public override string ToString( )
        {
            if ( locClosing )
            {
                string s = ERR_OBJECT_CLOSED;
                Logger.LogError( s );
                return s;
            }

            return locName;
        }
    }

    /// <summary>
    /// Root of the structure: owns the sections by exact name and is the only class here that reads
    /// or writes files.
    /// </summary>
    public class IniFileManager : ICloseable
    {
    	private bool locClosing;

        private string locName;
        private Dictionary<string, IniFileSection> locSections;


        private const string ERR_OBJECT_CLOSED = "'IniFileManager' object already closed";


        // Default constructor
        public IniFileManager( )
        {
        	locClosing = false;

            locName   = "";
            locSections = new Dictionary<string, IniFileSection>( );
        }

        /// <summary>
        /// Cascades close to every section, and each section closes its entries; a repeated call
        /// only logs.
        /// </summary>
        public void close( )
        {
        	if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return;
            }
            locClosing = true;

            if ( locSections != null )
            {
                foreach ( IniFileSection sec in locSections.Values )
                {
                    sec.close( );
                }

                locSections.Clear( );
            }
            locSections = null;

            locName = null;
        }

        public string name
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return null;
                }

                return locName;
            }
        }

        /// <summary>
        /// Like the section's items, returns the live dictionary, or null after close.
        /// </summary>
        public Dictionary<string, IniFileSection> items
        {
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return null;
                }

                return locSections;
            }
        }


        // Search IniFileSection by Name
        public IniFileSection this[string key]
        {
            // Unlike the section indexer, matches the name exactly, with no upper-case retry; an
            // unknown or null name yields null.
            get
            {
                if ( locClosing )
                {
                    Logger.LogError( ERR_OBJECT_CLOSED );
                    return null;
                }

                try
                {
                    return locSections[key];
                }

                catch ( Exception )
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Returns null only when the filename is null or the file cannot be read. Every other
        /// problem is added to errorMessages and its line is skipped, so a partly valid file still
        /// yields a manager. Messages come from a template whose %1, %2 and %3 placeholders take
        /// the file name, the line number and the specific error text.
        /// </summary>
        public static IniFileManager fromFile( string filename, ErrorUtil errorMessages, Languages languages )
        {
            IniFileManager iniFile = new IniFileManager( );
            if ( filename == null )
            {
                if ( errorMessages != null && languages != null )
                {
                    errorMessages.Add( languages.getMessage( "MessageBrd", "ErrorIn" ).Replace( "%1", "" ).Replace( "%2", "" ).Replace( "%3", languages.getMessage( "MessageBrd", "ErrorReading" ) ) );
                }

                return null;
            }

            // The manager's name is the file name without folder or extension; for example,
            // "C:\cfg\board.ini" gives "board".
            iniFile.locName = Path.GetFileNameWithoutExtension( filename );

            string[] myLines = null;
            // Any read failure, such as a missing file, leaves myLines null, and the check below
            // reports it instead of throwing.
            try
            {
                // Read file's lines
                myLines = File.ReadAllLines( filename );
            }
            catch ( Exception )
            {
            }

            if ( myLines == null )
            {
                if ( errorMessages != null && languages != null )
                {
                    errorMessages.Add( languages.getMessage( "MessageBrd", "ErrorIn" ).Replace( "%1", filename ).Replace( "%2", "" ).Replace( "%3", languages.getMessage( "MessageBrd", "ErrorReading" ) ) );
                }

                return null;
            }

            // First Pass, Load Sections:
            IniFileSection  currSection = null;
            int             currLine    = 0;
            // currLine counts every physical line, blank and comment lines included, so reported
            // numbers match the line positions in the file.
            foreach ( string fileLine in myLines )
            {
                currLine++;
                string line = fileLine.Trim( );

                // Only a ';' at the first non-blank character marks a comment; a ';' later on a
                // line stays part of the value.
                if ( line.Equals( "" ) || line.IndexOf( ';' ) == 0 )
                {
                    // Skip empty lines or comments
                    continue;
                }

                // Error Message Prefix
                string errMessage = "";
                // Builds the prefix with file name and line number filled in, leaving %3 open for
                // the specific error below. Without languages it stays empty, but the error
                // branches only run when languages is given.
                if ( languages != null )
                {
                    errMessage = languages.getMessage( "MessageBrd", "ErrorIn" ).Replace( "%1", filename ).Replace( "%2", currLine.ToString( CultureInfo.InvariantCulture ) );
                }

                // Load Section
                if ( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
                {
                    // Section found
                    string sectionName = line.Substring( 1, line.Length - 2 );
                    // The section name is the text between the brackets, untrimmed, so "[ Serial
                    // ]" yields " Serial ".
                    currSection = new IniFileSection( sectionName );

                    try
                    {
                        // add section
                        iniFile.locSections.Add( currSection.name, currSection );
                    }

                    catch( Exception )
                    {
                        // Clearing the current section makes the keys that follow a duplicate
                        // header report as out of section, instead of merging them into the first
                        // section of that name.
                        currSection = null;
                        if ( errorMessages != null && languages != null )
                        {
                            string errorMsg = languages.getMessage( "MessageBrd", "DuplicatedSection" ).Replace( "%1", sectionName );
                            errorMessages.Add( errMessage.Replace( "%3", errorMsg ) );
                        }
                    }
                }
                else
                {
                    // Key=Value Line
                    string[] splitLine = StringUtil.splitOnFirstEqual( line );
                    // splitOnFirstEqual returns a single element when the line has no '=', so such
                    // a line is reported as malformed.
                    if ( splitLine.Length < 2 )
                    {
                        // Error on line
                        if ( errorMessages != null && languages != null )
                        {
                            string errorMsg = languages.getMessage( "MessageBrd", "WrongLine" );
                            errorMessages.Add( errMessage.Replace( "%3", errorMsg ) );
                        }
                    }
                    else
                    {
                        // Only the first '=' splits, and both halves are trimmed. For example,
                        // "Cmd = a=b" gives key "Cmd" and value "a=b".
                        string item = splitLine[ 0 ].Trim( );
                        string val  = splitLine[ 1 ].Trim( );

                       // Keys before the first header, or after a duplicated header, have no
                       // section to go into and are reported.
                       if ( currSection == null )
                        {
                            // out of section error
                            if ( errorMessages != null && languages != null )
                            {
                                string errorMsg = languages.getMessage( "MessageBrd", "KeyOutOfSection" ).Replace( "%1", item );
                                errorMessages.Add( errMessage.Replace( "%3", errorMsg ) );
                            }
                        }
                        else
                        {
                            // A null result means the key already exists in this section; the
                            // first value is kept and the later line is reported.
                            if ( currSection.addItem( item, val ) == null )
                            {
                                // Duplicated Key 
                                if ( errorMessages != null && languages != null )
                                {
                                    string errorMsg = languages.getMessage( "MessageBrd", "DuplicatedKey" ).Replace( "%1", item ).Replace( "%2", currSection.name ).Replace( "%3", line );
                                    errorMessages.Add( errMessage.Replace( "%3", errorMsg ) );
                                }
                            }
                        }
                    }
                }
            }

            return iniFile;
        }

        /// <summary>
        /// Writes all sections and their entries as UTF-16 text, replacing any existing file.
        /// Returns false if the manager is closed or the write throws.
        /// </summary>
        public bool toFile( string fileName)
        {
        	if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return false;
            }

            List<string> lines = new List<string>( );

            // Load Sections
            foreach ( IniFileSection sec in locSections.Values )
            {
            	// Puts a blank line before every section except the first, so the output has no
            	// leading blank line.
            	if ( lines.Count != 0 )
                {
                    lines.Add( "" );
                }

                // Sections and entries are written in dictionary enumeration order, and comments
                // or blank lines skipped by fromFile are not kept.
                lines.Add( sec.toIniFIle( ) );

                // Load Keys
                foreach ( IniFileEntry entry in sec.items.Values )
                {
                    lines.Add( entry.toIniFIle( ) );
                }
            }

            try
            {
                File.WriteAllLines( fileName, lines.ToArray( ), System.Text.Encoding.Unicode );
            }
            catch ( Exception )
            {
                Logger.LogError( "Error saving file name" );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds an empty section by name; a duplicate name logs an error and returns null, leaving
        /// the existing section in place.
        /// </summary>
        public IniFileSection addSection( string sectionName )
        {
            if ( locClosing )
            {
                Logger.LogError( ERR_OBJECT_CLOSED );
                return null;
            }

            IniFileSection section = new IniFileSection( sectionName );
            try
            {
                locSections.Add( section.name, section );
                return section;
            }
            catch ( Exception )
            {
                Logger.LogError( "Duplicated section '" + sectionName + "'" );
                return null;
            }
        }
    }
}
