// Stand-in for the GAP design tool (GAP4.exe): opens the project or template named on its command
// line into an in-memory project and serves GAPAPI.IAPI at API.Uri(its process id) until Close.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using GAPAPI;

namespace GAP
{
    public static class Program
    {
        public static Project Project;
        public static readonly ManualResetEvent Closed = new ManualResetEvent(false);

        public static int Main(string[] args)
        {
            // Clients find GAP by its process name GAP4, and reach the one they started at
            // API.Uri(its id). Under Mono a program runs as "mono-sgen", so this process runs GAP on a
            // copy of the runtime named GAP4, which serves this process's address too, and waits for
            // it. Mono resolves GAP's references from the folder of the path it is given, hence '/'.
            string runtime = Process.GetCurrentProcess().MainModule.FileName;
            if (Type.GetType("Mono.Runtime") != null && Path.GetFileName(runtime) == "GAP4.exe")
            {
                // Linux only: the native bundle bin/native/GAP4.exe (mkbundle) for .NET clients, which
                // start GAP4.exe itself. .NET names a process after its argv[0] when /proc's comm begins
                // it, so started as ".../GAP4.exe" it is "GAP4.exe". It runs itself again in place (same
                // id) with argv[0] ".../GAP4", a link to itself that the bundle reads its program from,
                // and names itself GAP4; its executable stays GAP4.exe.
                string link = Path.Combine(Path.GetDirectoryName(runtime), "GAP4");
                if (File.ReadAllText("/proc/self/cmdline").Split('\0')[0] != link)
                    execv(runtime, new[] { link }.Concat(args).Concat(new string[] { null }).ToArray());
                prctl(15 /* PR_SET_NAME */, "GAP4");
            }
            else if (Type.GetType("Mono.Runtime") != null && Path.GetFileName(runtime) != "GAP4")
            {
                string exe = Assembly.GetEntryAssembly().Location.Replace('\\', '/');
                string gap4 = Path.Combine(Path.GetDirectoryName(exe), "GAP4");
                if (!File.Exists(gap4))
                    File.Copy(runtime, gap4);
                string arguments = string.Concat(args.Select(a => $" \"{a}\""));
                var gap = Process.Start(new ProcessStartInfo(gap4, $"\"{exe}\" -for {Process.GetCurrentProcess().Id}{arguments}") { UseShellExecute = false });
                gap.WaitForExit();
                return gap.ExitCode;
            }
            // WCF's listener threads would keep the process alive after Run.
            Environment.Exit(Run(args));
            return 0;
        }

        [DllImport("libc")] private static extern int execv(string path, string[] argv);
        [DllImport("libc")] private static extern int prctl(int option, string name);

        private static int Run(string[] args)
        {
            var ids = new[] { Process.GetCurrentProcess().Id }.ToList();
            if (args.FirstOrDefault() == "-for")
            {
                ids.Add(int.Parse(args[1]));
                args = args.Skip(2).ToArray();
            }

            // A template named without a folder is taken from the current folder, else from GAP's own.
            string fileName = args.FirstOrDefault();
            if (fileName != null && API.IsTemplateFileName(fileName) && !File.Exists(fileName))
                fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), fileName);
            try
            {
                Project = fileName == null ? new Project() : Project.Load(Path.GetFullPath(fileName), API.IsTemplateFileName(fileName));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"GAP: cannot open {fileName}: {e.Message}");
                return 1;
            }

            var host = new ServiceHost(new GapService());
            foreach (int id in ids)
                host.AddServiceEndpoint(typeof(IAPI), API.Binding(int.MaxValue), API.Uri(id));
            // Clients open a session per link and do not close them; Mono's default limits (10
            // sessions, 16 calls) would stop GAP answering after a few links.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = int.MaxValue, MaxConcurrentCalls = int.MaxValue, MaxConcurrentInstances = int.MaxValue });
            host.Open();
            Console.WriteLine($"GAP: {fileName ?? "(no project)"} served at {string.Join(", ", ids.Select(API.Uri))}");
            Closed.WaitOne();
            // Lets the reply to Close go out before the service stops.
            Thread.Sleep(250);
            host.Abort();
            return 0;
        }
    }
}
