using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.VisualBasic.FileIO;
using nVe.Utility;

namespace zenvoLin.Utility
{
    /// <summary>
    /// Zips project or log files into one archive, copying a file to a temporary path first where
    /// needed. Both methods return false and set errorMessage rather than throwing.
    /// </summary>
    public static class Archive
    {
        // Define filesToZipBase and filesToZipRelative.
        // filesToZipRelative contains project relative paths (e.g., "ZenvolinProjTest/FT1/Co1/FileSpec.xml").
        // filesToZipBase contains fully qualified paths of files that should be zipped.
        //   The version included in the archive will always have the file name part of the path.
        public static bool ArchiveLogFiles(string archiveName, string projectPath, List<string> filesToZipRelative, List<string> filesToZipBase, ref string errorMessage)
        {
            Stream zipFile = null;
            try
            {
                // FileMode.Create truncates an existing archive, so a failed run leaves a partial
                // or empty zip behind.
                zipFile = new FileStream(archiveName, FileMode.Create); // allows overwrite if file already exists
                // Update mode needs a seekable stream, which a FileStream is. The ZipArchive
                // disposes zipFile when it closes, so the later Dispose in finally runs a second
                // time.
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    // zip base files
                    if(filesToZipBase != null)
                    {
                        foreach(string path in filesToZipBase)
                        {
                            if( File.Exists( path ) )
                            {
                                var f = new FileInfo( path );
                                // The copy sits next to the source with "_logZip" appended, so
                                // that folder must be writable. A file that already has that name
                                // is overwritten and then deleted.
                                string tmpFile = f.FullName + "_logZip";

                                // The entry is built from a copy so that a source file held open
                                // by another process can still be read.
                                File.Copy( path, tmpFile, true );
                                // Remove ReadOnly attribute
                                var attributes = File.GetAttributes( tmpFile );
                                // The copy keeps the source's ReadOnly flag, and File.Delete below
                                // fails on a read-only file. That is why the flag is cleared
                                // first.
                                if( attributes.HasFlag( FileAttributes.ReadOnly ) )
                                {
                                    attributes = attributes & ~FileAttributes.ReadOnly;
                                    File.SetAttributes( tmpFile, attributes );
                                }
                                // Only the file name is kept, so two base files with the same name
                                // give two entries with the same name.
                                archive.CreateEntryFromFile( tmpFile, f.Name );

                                File.Delete( tmpFile );
                            }
                        }
                    }

                    // zip relative path files
                    if(filesToZipRelative != null)
                    {
                        foreach(string pathRel in filesToZipRelative)
                        {
                            // Joined with a backslash, so pathRel must not start with a separator.
                            // A pathRel that doesn't exist is skipped silently.
                            string path = projectPath + "\\" + pathRel;
                            if(File.Exists(path))
                            {
                                var f = new FileInfo( path );
                                string tmpFile = f.FullName + "_logZip";

                                File.Copy( path, tmpFile, true );
                                // Remove ReadOnly attribute
                                var attributes = File.GetAttributes( tmpFile );
                                if( attributes.HasFlag( FileAttributes.ReadOnly ) )
                                {
                                    attributes = attributes & ~FileAttributes.ReadOnly;
                                    File.SetAttributes( tmpFile, attributes );
                                }
                                // The entry name keeps the relative path as given, so its
                                // separators carry into the archive.
                                archive.CreateEntryFromFile( tmpFile, pathRel );

                                File.Delete( tmpFile );
                            }
                        }
                    }
                }
            }
            catch(System.Exception e)
            {
                errorMessage = e.Message + " Archive not built.";
                return false;
            }
            finally
            {
                zipFile?.Dispose();
            }
            return true;
        }
        // Preferred method where user has write permission in the project folder.
        // Define filesToZipRelative, which contains project relative paths
        //   (e.g., "ZenvolinProjTest/FT1/Co1/FileSpec.xml") of files to be zipped into the project archive.
        public static bool ArchiveProjectFiles( string archiveName, string projectPath, string projectName, List<string> filesToZipRelative, ref string errorMessage )
        {
            Stream zipFile = null;
            try
            {
                zipFile = new FileStream(archiveName, FileMode.Create); // allows overwrite if file already exists
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Create))
                {
                    // The ZipArchive now owns the stream and disposes it. Setting zipFile to null
                    // keeps the finally block from disposing it a second time.
                    zipFile = null;
                    // filesToZipRelative must not be null. A null list throws, and the catch below
                    // reports it as a failed archive.
                    foreach( string pathRel in filesToZipRelative )
                    {
                        string path = NetSimUtils.CombinePathClean( projectPath, pathRel );
                        if(File.Exists(path))
                        {
                            try
                            {
                                // Entries sit under a projectName folder, e.g.
                                // "Proj\FT1\Co1\FileSpec.xml".
                                archive.CreateEntryFromFile(path, Path.Combine(projectName, pathRel), CompressionLevel.Optimal);
                            }
                            catch(Exception )
                            {
                                // Zip file build fails when the .xml file is open in OPUS so save to the tmp file first
                                // Don't know if the issue is in nvecmd or NetSim
                                try
                                {
                                    // One fixed temporary name serves every fallback. It is
                                    // overwritten each time and deleted once its entry is written.
                                    string tmpPth = Path.Combine(projectPath, "tmpArchiveFile");
                                    // Use original file name so it is the name in the archive
                                    File.Copy(path, tmpPth, true);
                                    // proceed to archive the tmp file instead
                                    archive.CreateEntryFromFile(tmpPth, Path.Combine(projectName,pathRel), CompressionLevel.Optimal);
                                    File.Delete(tmpPth);
                                }
                                catch(Exception)
                                {
                                    throw;
                                }
                                // If the copy or the entry fails here, the exception leaves the
                                // whole method, and the archive is reported as not built.
                                continue;
                            }

                        }
                    }    // add all the files
                }
            } catch(System.Exception e) {
                errorMessage = e.Message + " Archive not built.";
                return false;
            }
            finally
            {
                zipFile?.Dispose();
            }
            return true;
        }
    }
}
