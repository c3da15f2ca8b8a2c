// Stand-in for SolriVex.WindowsService.exe, the Windows service that hosts the SolriVex Admin Service (can't be had
// here): serves the remoting types of its config file until it is stopped. Not the maker's code.
using System;
using System.Runtime.Remoting;
using System.Threading;

namespace SolriVex.WindowsService;

public static class Program
{
    public static void Main()
    {
        RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
        Console.WriteLine("SolriVex Admin Service stand-in is serving.");
        Thread.Sleep(Timeout.Infinite);
    }
}
