/*
 * Each test lists products in a text file, with add-in folders under a temporary folder, and
 * points REVIT_PRODUCTS at that file. It then runs the built program with install or uninstall
 * arguments. Finally it checks which .addin files exist and which assembly path they name. Run
 * fails the test, showing the program's error output, when the exit code is not zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace RevitManifestRegistration.Tests
{
    // Runs the built program under Mono, against a products file and add-in folders made in a
    // temporary folder.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and deletes
        /// it in Dispose.
        /// </summary>
        readonly string root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(root, true);

        string Folder(string name) => Path.Combine(root, name);

        /// <summary>
        /// For example, product "A 2013" and year "2013" give root/A 2013/ATLExport2013.addin.
        /// </summary>
        string Manifest(string product, string year) => Path.Combine(Folder(product), "ATLExport" + year + ".addin");

        void Run(string products, params string[] args)
        {
            File.WriteAllText(Folder("products.txt"), products);
            var start = new ProcessStartInfo("mono") { RedirectStandardError = true };
            // The program path comes from assembly metadata keyed ProgramExe; Single throws if
            // that key is missing or repeated.
            start.ArgumentList.Add(typeof(ProgramTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "ProgramExe").Value);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["REVIT_PRODUCTS"] = Folder("products.txt");
            using Process process = Process.Start(start);
            // Error output is read to the end before waiting, so a full pipe cannot block the
            // program while the test waits for it.
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, error);
        }

        /// <summary>
        /// For example, "A 2013" gives "Revit A 2013|2013|root/A 2013"; the year is the word after
        /// the first space.
        /// </summary>
        string Products(params string[] productYears) =>
            string.Concat(productYears.Select(p => $"Revit {p}|{p.Split(' ')[1]}|{Folder(p)}\n"));

        /// <summary>
        /// Single throws unless exactly one AddIn element has Type Command.
        /// </summary>
        string Assembly(string manifest) =>
            XDocument.Load(manifest).Root.Elements("AddIn").Single(e => (string)e.Attribute("Type") == "Command")
                .Element("Assembly").Value;

        [Fact]
        public void InstallWritesTheManifestIntoEachProductOfThatYearAndNoOther()
        {
            // B's add-in folder is missing, and the program creates it.
            Directory.CreateDirectory(Folder("A 2013"));
            Directory.CreateDirectory(Folder("C 2012"));

            Run(Products("A 2013", "B 2013", "C 2012"), Folder("tool"), "2013");

            Assert.Equal(Folder("tool") + "\\ATL5Export.dll", Assembly(Manifest("A 2013", "2013")));
            Assert.Equal(File.ReadAllText(Manifest("A 2013", "2013")), File.ReadAllText(Manifest("B 2013", "2013")));
            Assert.Empty(Directory.GetFiles(Folder("C 2012")));
        }

        [Fact]
        public void UninstallRemovesTheManifestOfThatYearOnly()
        {
            string products = Products("A 2013", "C 2012");
            Run(products, Folder("tool"), "2013");
            // Both years are installed first, so the uninstall can be shown to leave 2012's
            // manifest.
            Run(products, Folder("tool"), "2012");

            Run(products, "-U", "2013");

            Assert.False(File.Exists(Manifest("A 2013", "2013")));
            Assert.True(File.Exists(Manifest("C 2012", "2012")));
        }

        [Fact]
        public void UninstallWithNoManifestPresentEndsWithoutError()
        {
            Directory.CreateDirectory(Folder("A 2013"));

            Run(Products("A 2013"), "-U", "2013");
        }

        [Fact]
        public void AFolderWithATrailingQuoteLosesTheQuote()
        {
            Run(Products("A 2013"), Folder("tool") + "\"", "2013");

            Assert.Equal(Folder("tool") + "\\ATL5Export.dll", Assembly(Manifest("A 2013", "2013")));
        }
    }
}
