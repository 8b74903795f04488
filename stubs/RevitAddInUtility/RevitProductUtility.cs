/*
 * Stand-in for the add-in utility library that ships with Revit, which no registry serves.
 * The installed products come from the plain text file that the REVIT_PRODUCTS environment
 * variable names, read on each call: one product a line, "name|year|all-users add-in folder".
 * No setting or no file means that no product is installed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.RevitAddIns
{
    public enum RevitVersion { Revit2011, Revit2012, Revit2013, Revit2014 }

    public class RevitProduct
    {
        public string Name { get; internal set; }
        public RevitVersion Version { get; internal set; }
        public string AllUsersAddInFolder { get; internal set; }
    }

    public static class RevitProductUtility
    {
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            List<RevitProduct> products = new List<RevitProduct>();
            string file = Environment.GetEnvironmentVariable( "REVIT_PRODUCTS" );
            if ( string.IsNullOrEmpty( file ) || !File.Exists( file ) )
                return products;
            foreach ( string line in File.ReadAllLines( file ) )
            {
                if ( line.Trim().Length == 0 )
                    continue;
                string[] fields = line.Split( new[] { '|' }, 3 );
                products.Add( new RevitProduct
                {
                    Name = fields[0].Trim(),
                    Version = (RevitVersion)Enum.Parse( typeof( RevitVersion ), "Revit" + fields[1].Trim() ),
                    AllUsersAddInFolder = fields[2].Trim()
                } );
            }
            return products;
        }
    }
}
