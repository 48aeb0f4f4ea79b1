using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GAPAPI;
using GAPPowerShell;
using Xunit;

namespace GAPPowerShell.Tests
{
    /// <summary>
    /// Runs Start-GAPClient as PowerShell does, against the native GAP stand-in (stubs/GAP/bin/native)
    /// over net.tcp, on projects in a temp folder; kills every GAP it started.
    /// </summary>
    public sealed class StartGAPClientTests : IDisposable
    {
        private static readonly string ExePath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GAP/bin/native"));
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GAPPowerShell.Tests." + Guid.NewGuid().ToString("N"))).FullName;
        private readonly List<APIClient> _started = new List<APIClient>();

        public StartGAPClientTests() => Environment.SetEnvironmentVariable("GAP_API_TRANSPORT", "net.tcp");

        public void Dispose()
        {
            foreach (var client in _started)
                try { client.GetProcess().Kill(); } catch (InvalidOperationException) { }
            Directory.Delete(_folder, true);
        }

        /// <summary>A project in the stand-in's file format, with module Demo1 of one sheet.</summary>
        private string WriteProject(string name)
        {
            string fileName = Path.Combine(_folder, name);
            File.WriteAllText(fileName, "<Project><BlockType Name=\"A_NAME\" Inputs=\"IN\" /><Module Name=\"Demo1\"><Sheet /></Module></Project>");
            return fileName;
        }

        private APIClient StartGAPClient(string name, out ErrorRecord error)
        {
            var iss = InitialSessionState.CreateDefault2();
            iss.Commands.Add(new SessionStateCmdletEntry("Start-GAPClient", typeof(StartGAPCmdLet), null));
            using (var ps = PowerShell.Create(iss))
            {
                var client = ps.AddCommand("Start-GAPClient").AddParameter("Name", name).AddParameter("ExePath", ExePath).Invoke().Single()?.BaseObject as APIClient;
                error = ps.Streams.Error.FirstOrDefault();
                if (client != null)
                    _started.Add(client);
                return client;
            }
        }

        [Fact]
        public void StartGAPClient_StartsGapWithTheProject()
        {
            string project = WriteProject("demo.GAP4");
            var client = StartGAPClient(project, out var error);
            Assert.Null(error);
            Assert.Equal(ResultCode.Success, client.Ping().ResultCode);
            Assert.Equal(project, client.GetProjectFileName().Value);
            Assert.Equal(ResultCode.Success, client.CreateBlock("A_NAME", "PUMP.SPEED", "Demo1", 1, 100, 200).ResultCode);
            Assert.Equal(new[] { "PUMP.SPEED" }, client.GetBlockNames().Value);
        }

        [Fact]
        public void StartGAPClient_FindsTheRunningGapWithTheProject()
        {
            string project = WriteProject("demo.GAP4");
            var first = StartGAPClient(project, out _);
            var other = StartGAPClient(WriteProject("other.GAP4"), out _);
            Assert.Equal(first.GetProcess().Id, StartGAPClient(project, out _).GetProcess().Id);
            Assert.NotEqual(first.GetProcess().Id, other.GetProcess().Id);
        }

        [Fact]
        public void StartGAPClient_MissingProject_WritesError()
        {
            string project = Path.Combine(_folder, "none.GAP4");
            Assert.Null(StartGAPClient(project, out var error));
            Assert.Equal($"Project '{project}' not found", error.Exception.Message);
        }

        [Fact]
        public void Client_AfterGapClosed_ReturnsInvokeError()
        {
            var client = StartGAPClient(WriteProject("demo.GAP4"), out _);
            Assert.Equal(ResultCode.Success, client.Close().ResultCode);
            client.GetProcess().WaitForExit();
            var result = client.GetProjectFileName().Result;
            Assert.Equal(ResultCode.InvokeError, result.ResultCode);
            Assert.Equal($"Process for '{client.Uri}' has exited", result.Details);
        }
    }
}
