/*
 * Registers or removes an external command manifest for the installed Revit products of one given
 * year, driven entirely by two command-line arguments. Main takes either "-U" and a year, or a
 * folder and a year. productMatchesVersion filters the products that RevitProductUtility reports,
 * and addinFilename names the per-year manifest file in each product's all-users add-in folder.
 * Install builds a single manifest pointing at ATL5Export.dll in the given folder and saves it
 * once per matching product, while uninstall deletes the same per-year file names.
 */
using System;
using System.Collections.Generic;
using Autodesk.RevitAddIns;
using System.IO;

namespace RevitManifestRegistration
{
    /// <summary>
    /// This program is to run when install and uninstall Revit ATLExport Command Manifest Registration 
    /// </summary>    
    class Program
    {

        /// <summary>
        /// just a way to keep messages abbreviated
        /// </summary>
        /// <param name="text">text to be shown in the debug message</param>
        static void message(
          string text )
        {
        }

        /// <summary>
        /// Program entrance,
        /// depending on args[0] to exec install or uninstall, 
        /// args[0]=="-U" for uninstall,
        /// other for install, later this case 
        /// args[0]=[folder path to store the dll]
        /// args[1]=[RevitYear]
        /// </summary>
        static void Main( string[] args )
        {
            // Both arguments are read before any branch, so a call with fewer than two arguments
            // throws IndexOutOfRangeException here.
            message( "Main Entry : args = " + args[0] + " " + args[1] );
            // The uninstall switch is matched exactly and case-sensitively, so "-u" would be taken
            // as an install folder.
            if ( args[0] == "-U" )
            {
                message( "Removing addin files start ..." );
                string version = args[1];
                //remove addin files
                List<RevitProduct> products
                    = RevitProductUtility.GetAllInstalledRevitProducts();
                foreach ( RevitProduct product in products )
                {
                    // A year outside 2011 to 2014 matches no product, so the loop deletes nothing.
                    if ( productMatchesVersion( product, version ) )
                    {
                        string path = product.AllUsersAddInFolder;
                        // The file name comes from the same addinFilename used at install, so
                        // uninstall removes exactly the file that install wrote for that year.
                        path = path + "\\" + addinFilename( product );
                        FileInfo info = new FileInfo( path );
                        // Checking first lets uninstall finish without error when no manifest
                        // exists.
                        if ( info.Exists )
                        {
                            info.Delete( );
                        }
                    }
                }
                message( "Removing addin files end" );
            }
            else
            {
                string filename = args[0];
                string version = args[1];
                // Windows argument parsing turns a quoted folder ending in a backslash, such as
                // "C:\Tools\", into C:\Tools" with a stray quote, and dropping that quote before
                // adding the separator yields C:\Tools\ATL5Export.dll.
                if ( filename.EndsWith( "\"" ) )
                {
                    filename = filename.Substring( 0, filename.Length - 1 )
                        + "\\ATL5Export.dll";
                }
                else
                {
                    filename = filename + "\\ATL5Export.dll";
                }
                message( "Filename = " + filename );

                message( "Creating manifest and add commands start ..." );
                RevitAddInManifest manifest = new RevitAddInManifest( );
                // NewGuid runs only once, so every manifest saved below carries the same command
                // Guid.
                RevitAddInCommand command = new RevitAddInCommand(
                    filename,
                    System.Guid.NewGuid( ),  // the command Guid
                    "Revit.SDK.ATLExport.Command",   // the implemented IExternalCommand
                    "GARDENOR_"  // the client name
                    );

                command.Description = "Export to Artlantis Render-Studio 5.0 ATL format";
                command.Text = "@Export to Artlantis Render-Studio 5.0";
                command.LanguageType = LanguageType.DotNet;
                command.VisibilityMode = VisibilityMode.AlwaysVisible;
                command.LongDescription = "LongDescription";

                manifest.AddInCommands.Add( command );

                message( "Creating manifest and add commands end" );

                message( "Creating addin files start ..." );
                //find all install revit, and save manifest files into it
                List<RevitProduct> products
                    = RevitProductUtility.GetAllInstalledRevitProducts( );
                foreach ( RevitProduct product in products )
                {
                    message( "Installed product = " + product.Name );
                    if ( productMatchesVersion( product, version ) )
                    {
                        // We want an AddIn in the All-Users folder.
                        // This way, all Revit users will have access to it.
                        string path = product.AllUsersAddInFolder;
                        // The folder is created when missing so that SaveAs has a directory to
                        // write into.
                        if ( !Directory.Exists( path ) )
                        {
                            Directory.CreateDirectory( path );
                        }
                        if ( Directory.Exists( path ) )
                        {
                            path = path + "\\" + addinFilename( product );
                            message( "Saving to " + path );

                            manifest.SaveAs( path );
                        }
                    }
                }
                message( "Creating addin files end" );
            }

            message( "Main exit" );
        }

        /// <summary>
        /// check whether a product matches a version string
        /// </summary>
        private static bool productMatchesVersion(
          RevitProduct product,
          String version )
        {
            // Each check pairs a literal year with its RevitVersion value, and any other string,
            // such as "2015", returns false.
            if ( version.CompareTo( "2011" ) == 0 && product.Version == RevitVersion.Revit2011 )
                return true;
            if ( version.CompareTo( "2012" ) == 0 && product.Version == RevitVersion.Revit2012 )
                return true;
            if ( version.CompareTo( "2013" ) == 0 && product.Version == RevitVersion.Revit2013 )
                return true;
            if ( version.CompareTo( "2014" ) == 0 && product.Version == RevitVersion.Revit2014 )
                return true;
            return false;
        }

        /// <summary>
        /// return filename depending on the product version
        /// </summary>
        private static String addinFilename(
          RevitProduct product )
        {
            // Main calls this only for products that passed productMatchesVersion, so these four
            // cases cover every call and Main never uses the empty result.
            if ( product.Version == RevitVersion.Revit2011 )
                return "ATLExport2011.addin";
            if ( product.Version == RevitVersion.Revit2012 )
                return "ATLExport2012.addin";
            if ( product.Version == RevitVersion.Revit2013 )
                return "ATLExport2013.addin";
            if ( product.Version == RevitVersion.Revit2014 )
                return "ATLExport2014.addin";
            return "";
        }
    }
}
