using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using nVe.Utils;
using VWF;
using VWF.VWF_Common;
using Xunit;

// The engine stand-in is one static engine per process: the test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace DataServices.Tests
{
    /// <summary>
    /// A project folder in the engine's project format (stubs/VWF/Engine.cs): a .nveprj file and a
    /// .nvenode file for each node, under a temp folder deleted on Dispose (which also closes the
    /// engine's project).
    /// </summary>
    public sealed class TestProject : IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "nve_ds_tests_" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// Before any engine call: the engine's data folder (log) goes under Root.
        /// </summary>
        [ModuleInitializer]
        internal static void Init() => Environment.SetEnvironmentVariable("nveAppData", Path.Combine(Root, "AppData"));

        public readonly string Dir;
        public readonly string File;
        int _nodes;

        public TestProject(string name = "Demo", string description = "Demo project")
        {
            Dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File = Path.Combine(Dir, name + "." + NetsimDataConst.NVEPRJEXT);
            Write(Path.GetFileName(File), "[Project]\nname=" + name + "\ndescription=" + description + "\n");
        }

        /// <summary>
        /// Adds [NodeN] to the project file and writes the node file cfg (relative to Dir, default
        /// name.nvenode) with nodeFile's text.
        /// </summary>
        public TestProject Node(string name, EvwNodeType type, string nodeFile = "[startup]\n", string cfg = null)
        {
            cfg = cfg ?? name + "." + NetsimDataConst.NVENODEEXT;
            System.IO.File.AppendAllText(File, "[Node" + ++_nodes + "]\nnodename=" + name + "\nnodetype=" + type + "\nconfigfile=" + cfg + "\n");
            Write(cfg, nodeFile);
            return this;
        }

        /// <summary>
        /// Writes a file relative to the project folder and returns its full path.
        /// </summary>
        public string Write(string file, string text)
        {
            var path = Path.Combine(Dir, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            NativeMethodAccessors.CloseProject(string.Empty);
            NativeMethodAccessors.SetNveStatus(NveStatus.Closed);
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Runs data service jobs; what they return says when a job did not call its callback.
    /// </summary>
    public static class Jobs
    {
        /// <summary>
        /// Runs a job and returns the error its callback got.
        /// </summary>
        public static NveException Run(Action<Action<NveException>> job)
        {
            NveException error = new NveException("callback not called");
            job(e => error = e);
            return error;
        }

        public static void Ok(Action<Action<NveException>> job) => Assert.Null(Run(job));

        public static void Fails(string message, Action<Action<NveException>> job) => Assert.Equal(message, Run(job)?.Message);

        /// <summary>
        /// Runs a job and returns the value and the error its callback got.
        /// </summary>
        public static (T Value, NveException Error) Got<T>(Action<Action<T, NveException>> job)
        {
            var got = (default(T), new NveException("callback not called"));
            job((v, e) => got = (v, e));
            return got;
        }
    }
}
