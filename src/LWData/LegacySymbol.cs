/*
 * Holds a symbol reference as a set name and a symbol name, and moves it between three forms: a
 * "set::symbol" identifier string, a binary record of two strings, and a fillerSymbol XML element.
 * The Maybe helpers mark an absent symbol with a single empty string in place of the pair.
 * MaybeGetSize reports the byte count that MaybeSaveSymbol writes, so the two must stay in step.
 * POS is not read or written by any of these methods.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.LWData
{
    /// <summary>
    /// For legacy docs that reference symbols directly, we need to keep track
    /// of the symbols they reference so we can assign new unique identifiers
    /// to label elements, get button images from the symbols, etc.
    /// </summary>
    public class LegacySymbol
    {
        public PartOfSpeech POS { get; set; }

        public string SetName { get; set; }

        public string SymbolName { get; set; }

        /// <summary>
        /// With set "A" and symbol "B" this gives "A::B", which the string constructor splits back.
        /// </summary>
        public string Identifier { get { return string.Format( "{0}::{1}", SetName, SymbolName ); } }

        public LegacySymbol( ) { }

        public LegacySymbol( string set, string sym )
        {
            SetName = set;
            SymbolName = sym;
        }

        /// <summary>
        /// The split happens at the first "::", so "A::B::C" gives set "A" and symbol "B::C".
        /// </summary>
        public LegacySymbol( string symbolIdentifier )
        {
            int i = symbolIdentifier.IndexOf( "::" );
            SetName = symbolIdentifier.Substring( 0, i );
            SymbolName = symbolIdentifier.Substring( i + 2 );
        }

        public LegacySymbol( XPathNavigator node )
        {
            Load( node );
        }

        /// <summary>
        /// Only the two names are copied, and POS stays at its default.
        /// </summary>
        public LegacySymbol Clone( )
        {
            return new LegacySymbol( SetName, SymbolName );
        }

        public static bool IsValid( LegacySymbol sym )
        {
            return sym != null && sym.SetName != null && sym.SymbolName != null;
        }

        /// <summary>
        /// A failed read, including end of stream, returns false, and SetName may already have been
        /// replaced.
        /// </summary>
        public bool Load( BinaryReader br )
        {
            try
            {
                SetName = br.ReadString( );
                SymbolName = br.ReadString( );
                return true;
            }
            catch ( IOException )
            {
                // Ignore.
            }

            return false;
        }

        public bool Save( BinaryWriter bw )
        {
            try
            {
                bw.Write( SetName );
                bw.Write( SymbolName );
                return true;
            }
            catch ( IOException )
            {
                // Ignore.
            }

            return false;
        }

        public int GetSize( )
        {
            return FileObject.GetStringSize( SetName ) + FileObject.GetStringSize( SymbolName );
        }

        /// <summary>
        /// An empty set name ends the record after one string, matching what MaybeSaveSymbol writes
        /// for an absent symbol.
        /// </summary>
        public static LegacySymbol MaybeLoadSymbol( BinaryReader br )
        {
            string set = br.ReadString( );

            if ( set == null || set.Length == 0 )
                return null;

            string symbol = br.ReadString( );

            return new LegacySymbol( set, symbol );
        }

        public static void MaybeSaveSymbol( BinaryWriter bw, LegacySymbol sym )
        {
            // A null symbol or an empty set name writes a single empty string, so MaybeLoadSymbol
            // reads back null.
            if ( sym == null || sym.SetName == "" )
                bw.Write( "" );
            else
                sym.Save( bw );
        }

        /// <summary>
        /// This must equal the bytes MaybeSaveSymbol writes in each case.
        /// </summary>
        public static int MaybeGetSize( LegacySymbol sym )
        {
            if ( sym == null || sym.SetName == "" )
                return FileObject.GetStringSize( "" );
            return sym.GetSize( );
        }

        /// <summary>
        /// Only direct element children whose names match exactly are used, and other children are
        /// ignored. A missing child leaves the old value, and a repeated one keeps the last.
        /// </summary>
        public void Load( XPathNavigator node )
        {
            var children = node.SelectChildren( XPathNodeType.Element );

            while ( children.MoveNext( ) )
            {
                if ( string.Equals( children.Current.Name, "setName" ) )
                    SetName = children.Current.Value;
                else if ( string.Equals( children.Current.Name, "symbolName" ) )
                    SymbolName = children.Current.Value;
            }
        }

        /// <summary>
        /// Load reads this element's children, so it must be given the fillerSymbol element itself.
        /// </summary>
        public void Save( XmlWriter xmlWriter )
        {
            xmlWriter.WriteStartElement( "fillerSymbol" );
            xmlWriter.WriteElementString( "setName", SetName );
            xmlWriter.WriteElementString( "symbolName", SymbolName );
            xmlWriter.WriteEndElement( );
        }
    }
}
