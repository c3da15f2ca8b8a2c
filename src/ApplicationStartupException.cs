using System;

namespace SolriVex.ClientStartup;

/// <summary>
/// A failure to start that the user is shown as it is.
/// </summary>
public class ApplicationStartupException : Exception
{
    public ApplicationStartupException(string message) : base(message)
    {
    }
}
