// Stand-in for a SolriVex client program (another program of the maker): records the arguments it was started with
// and its working directory in SolriVex.Client.Arguments.txt beside it, then exits. Not the maker's code.
using System;
using System.IO;
using System.Linq;

namespace SolriVex.Client;

public static class Program
{
    public static void Main(string[] args)
    {
        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        File.WriteAllLines(Path.Combine(folder, "SolriVex.Client.Arguments.txt"), new[] { Environment.CurrentDirectory }.Concat(args));
    }
}
