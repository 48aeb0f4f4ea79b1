using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace zenvoLin.Utility.Tests
{
    public class ArchiveTests
    {
        private static string[] Entries(string zip)
        {
            using (var archive = ZipFile.OpenRead(zip))
            {
                return archive.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToArray();
            }
        }

        [Fact]
        public void ArchiveLogFiles_zips_base_files_by_name_and_project_files_by_relative_path()
        {
            using (var files = new TestFiles())
            {
                Directory.CreateDirectory(files.PathOf("FT1"));
                File.WriteAllText(files.PathOf("nVe.log"), "log");
                File.WriteAllText(files.PathOf(Path.Combine("FT1", "FileSpec.xml")), "<spec/>");
                string zip = files.PathOf("logs.zip");
                string error = null;

                Assert.True(Archive.ArchiveLogFiles(zip, files.Dir, new List<string> { "FT1/FileSpec.xml", "FT1/missing.xml" },
                    new List<string> { files.PathOf("nVe.log") }, ref error), error);
                Assert.Equal(new[] { "FT1/FileSpec.xml", "nVe.log" }, Entries(zip));
                Assert.False(File.Exists(files.PathOf("nVe.log_logZip")));
            }
        }

        [Fact]
        public void ArchiveProjectFiles_puts_the_files_under_the_project_name()
        {
            using (var files = new TestFiles())
            {
                Directory.CreateDirectory(files.PathOf("FT1"));
                File.WriteAllText(files.PathOf("Proj.nve"), "project");
                File.WriteAllText(files.PathOf(Path.Combine("FT1", "FileSpec.xml")), "<spec/>");
                string zip = files.PathOf("proj.zip");
                string error = null;

                Assert.True(Archive.ArchiveProjectFiles(zip, files.Dir, "Proj", new List<string> { "Proj.nve", "FT1/FileSpec.xml" }, ref error), error);
                Assert.Equal(new[] { "Proj/FT1/FileSpec.xml", "Proj/Proj.nve" }, Entries(zip));
                Assert.False(Archive.ArchiveProjectFiles(zip, files.Dir, "Proj", null, ref error));
                Assert.EndsWith(" Archive not built.", error);
            }
        }

        [Fact]
        public void WriteNodeList_then_ReadNodeList_gives_the_nodes_back()
        {
            using (var files = new TestFiles())
            {
                // Under Mono the application data folder follows XDG_CONFIG_HOME.
                string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", files.Dir);
                try
                {
                    Directory.CreateDirectory(VWF.ZenvolinDataConst.ZenvolinAppDataLocation);
                    var nodes = new List<string> { "old" };

                    Assert.True(ProjectNodes.ReadNodeList(ref nodes));
                    Assert.Empty(nodes);
                    Assert.True(ProjectNodes.WriteNodeList(new List<string> { "CE1", "Model" }));
                    Assert.True(ProjectNodes.ReadNodeList(ref nodes));
                    Assert.Equal(new[] { "CE1", "Model" }, nodes);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
                }
            }
        }
    }
}
