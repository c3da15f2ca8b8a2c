using System;
using System.Security.Cryptography;
using System.Text;

namespace SolriVex.Protect;

/// <summary>
/// Encrypts what ClientStartup hands a client on its command line (the /loginkey).
/// </summary>
public class ProtectLibrary
{
    public enum Store
    {
        /// <summary>Windows data protection for the local machine, the key as entropy.</summary>
        DataProtection
    }

    /// <summary>
    /// DataProtection is the only store there is.
    /// </summary>
    public ProtectLibrary(Store store)
    {
    }

    /// <summary>
    /// Returns the data protected in the store, as base64.
    /// </summary>
    public string Encrypt(string data, string key)
    {
        byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(key), DataProtectionScope.LocalMachine);
        return Convert.ToBase64String(protectedBytes);
    }
}
