/*
 * Stand-in for the add-in utility library that ships with Revit, which no registry serves.
 * A manifest holds external commands and saves them as an .addin XML file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    public enum LanguageType { DotNet }

    /// <summary>
    /// Only AlwaysVisible exists in this stub; Revit's enum also has modes that hide a command in
    /// some contexts.
    /// </summary>
    public enum VisibilityMode { AlwaysVisible }

    public class RevitAddInCommand
    {
        internal readonly string assembly;
        internal readonly Guid addInId;
        internal readonly string fullClassName;
        internal readonly string vendorId;

        public RevitAddInCommand( string assembly, Guid addInId, string fullClassName, string vendorId )
        {
            this.assembly = assembly;
            this.addInId = addInId;
            this.fullClassName = fullClassName;
            this.vendorId = vendorId;
        }

        public string Description { get; set; }
        public string Text { get; set; }
        public LanguageType LanguageType { get; set; }
        public VisibilityMode VisibilityMode { get; set; }
        public string LongDescription { get; set; }
    }

    public class RevitAddInManifest
    {
        /// <summary>
        /// Only commands are kept and saved by this stub; Revit's manifest also holds application
        /// lists.
        /// </summary>
        public List<RevitAddInCommand> AddInCommands { get; } = new List<RevitAddInCommand>();

        public void SaveAs( string path )
        {
            XElement root = new XElement( "RevitAddIns" );
            foreach ( RevitAddInCommand command in AddInCommands )
            {
                root.Add( new XElement( "AddIn", new XAttribute( "Type", "Command" ),
                    new XElement( "Assembly", command.assembly ),
                    new XElement( "AddInId", command.addInId ),
                    new XElement( "FullClassName", command.fullClassName ),
                    new XElement( "VendorId", command.vendorId ),
                    new XElement( "Text", command.Text ),
                    new XElement( "Description", command.Description ),
                    new XElement( "LongDescription", command.LongDescription ),
                    new XElement( "VisibilityMode", command.VisibilityMode ),
                    new XElement( "LanguageType", command.LanguageType ) ) );
            }
            new XDocument( root ).Save( path );
        }
    }
}
