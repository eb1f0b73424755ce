/*
 * Loads an address profile: a text file of address lines that may end in a logo marker holding two
 * coordinates and a file name, split into Content, X, Y and LogoFileName on construction. The
 * constructor resolves the path and first copies Default.txt from the common address folder when
 * the file is missing. Save writes Content back line by line and then a rebuilt marker line. Any
 * failure while reading is caught, leaving the fields at whatever values were set so far.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL.FileAccess
{
    public class AddressFile
    {
        private const string AddessSubPath = "Config\\Profiles\\Address Files";

        private string m_strFileName;
        public double X;
        public double Y;
        public string[] Content = new string[0];
        public string LogoFileName = "Empty";
        private string m_strFullPath = string.Empty;
        private string m_strDirectoryPath = string.Empty;


        public AddressFile( string filename )
        {
            // With a null or empty name the constructor stops here, so both paths stay empty, the
            // name stays null and nothing is read.
            if ( filename == "" || filename == null )
                return;
            // A name containing a backslash is taken as a full path; otherwise it is a bare name
            // resolved to a .txt file in the common address folder.
            if ( filename.Contains( "\\" ) == true )
            {
                m_strFullPath = filename;
                m_strFileName = Path.GetFileNameWithoutExtension( filename ); ;
                m_strDirectoryPath = Path.GetDirectoryName( filename );
            }
            else
            {
                m_strFileName = filename;

                m_strDirectoryPath = BaseUtility.ApplicationConfiguration.DMACombine( BaseUtility.ApplicationConfiguration.GetCommonDataPath(), AddessSubPath );
                m_strFullPath = Path.Combine( m_strDirectoryPath, m_strFileName + ".txt" );
            }

            StreamReader sr = null;

            try
            {
                if ( !File.Exists( m_strFullPath ) )
                {
                    // The copy always comes from the common address folder, even when the target
                    // lies in another directory.
                    File.Copy( Path.Combine( BaseUtility.ApplicationConfiguration.DMACombine( BaseUtility.ApplicationConfiguration.GetCommonDataPath(), AddessSubPath ), "Default.txt" ), m_strFullPath );
                }

                sr = new StreamReader( m_strFullPath );
                string xmlstring = sr.ReadToEnd();
                int index = xmlstring.IndexOf( "$Logo$:" );

                if ( index > -1 )
                {
                    // Skips the seven marker characters. For "$Logo$:1.5,2,a.dgn" the split gives
                    // "1.5", "2" and "a.dgn", and the name starts after 3 + 1 + 2 = 6 characters,
                    // so commas inside the name survive and Trim drops the trailing line end.
                    string logostr = xmlstring.Substring( index + 7 );
                    string[] logoItems = logostr.Split( new char[] { ',' } );
                    // Invariant culture matches what Save writes, so "1.5" parses the same under
                    // any locale; fewer than two commas throws, and the catch ends reading with
                    // Content still empty.
                    X = Convert.ToDouble( logoItems[0], CultureInfo.InvariantCulture );
                    Y = Convert.ToDouble( logoItems[1], CultureInfo.InvariantCulture );
                    LogoFileName = logostr.Substring( logoItems[0].Length + logoItems[1].Length + 2 ).Trim();
                    // Everything from the marker on is cut from the content, so the logo line
                    // never appears as address text; the line end before it goes too, as Save
                    // writes it back.
                    xmlstring = xmlstring.Substring( 0, index );
                    if ( xmlstring.EndsWith( Environment.NewLine ) )
                        xmlstring = xmlstring.Substring( 0, xmlstring.Length - Environment.NewLine.Length );
                }

                Content = xmlstring.Split( new string[] { Environment.NewLine }, StringSplitOptions.None );
                sr.Close();
            }
            catch
            {
                if ( sr != null )
                    sr.Close();
            }
        }
        private string GetCompletePath()
        {
            return ( Path.Combine( BaseUtility.ApplicationConfiguration.DMACombine( BaseUtility.ApplicationConfiguration.GetCommonDataPath(), AddessSubPath ), m_strFileName + ".txt" ) );
        }

        public void Save()
        {
            // Overwrites the whole file, with the marker line always last, where the constructor
            // looks for it.
            StreamWriter sr = new StreamWriter( m_strFullPath );

            foreach ( string content in Content )
            {
                sr.WriteLine( content );
            }
            sr.WriteLine( String.Format( CultureInfo.InvariantCulture, "$Logo$:{0},{1},{2}", X, Y, LogoFileName ) );
            sr.Flush();
            sr.Close();
        }

        public string ShortFileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
                // Only retargets the path inside the current directory; the existing file is not
                // renamed.
                m_strFullPath = Path.Combine( m_strDirectoryPath, m_strFileName + ".txt" );
            }
        }

        public string DirectoryPath
        {
            get
            {
                return m_strDirectoryPath;
            }
        }

        public string[] GetAllLogoFile()
        {
            return Directory.GetFiles( m_strDirectoryPath, "*" + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension() );
        }
    }
}
