using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DRATAVIO.Catalog;

// points the add-in's settings at the catalog stand-in, started on a free local port, and at the
// designer stand-in beside the tests
static class StandIns
{
    static StandIns()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Settings.GetSettings().WebsiteURL = String.Format("http://localhost:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
        probe.Stop();
        CatalogServer.Program.Start(Settings.GetSettings().WebsiteURL);
        Settings.GetSettings().MixerInstallDir = AppDomain.CurrentDomain.BaseDirectory;
    }

    // a project path in a new folder of its own
    public static string NewProject()
    {
        return Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "house.rvt");
    }
}
