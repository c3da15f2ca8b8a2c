/*
 * Checks CredentialCache on a fresh cache file: loading before any update throws, a later update
 * of a service replaces its earlier entry, a password comes back only when it was remembered, and
 * an unknown service yields null.
 */
using System;
using System.IO;
using Xunit;

namespace SolriVex.ClientStartup.Tests;

public class CredentialCacheTests
{
    [Fact]
    public void KeepsAPasswordOnlyWhenRememberedAndNothingForAnUnknownService()
    {
        // Points the user's application-data folder at a new random folder, so no cache file
        // exists and the first Load throws.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        CredentialCache cache = new CredentialCache();
        Assert.ThrowsAny<Exception>(() => cache.Load("Ledger (current client)"));

        cache.Update("Ledger (current client)", false, true, "alice", "example_1234");
        cache.Update("Payroll (legacy client)", false, false, "bob", "secret");
        // Replaces alice's Ledger entry, so the later Load must return carol's settings and
        // password.
        cache.Update("Ledger (current client)", true, true, "carol", "other");

        CredentialCache.CredentialOptions forgotten = cache.Load("Payroll (legacy client)");
        Assert.Equal("bob", forgotten.UserName);
        Assert.Null(forgotten.Password);
        Assert.False(forgotten.UseWindowsAuth);
        CredentialCache.CredentialOptions replaced = cache.Load("Ledger (current client)");
        Assert.Equal("other", replaced.Password);
        Assert.True(replaced.UseWindowsAuth);
        Assert.Null(cache.Load("Unknown"));
    }
}
