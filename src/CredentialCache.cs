using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace SolriVex.ClientStartup;

/// <summary>
/// The credentials last used for each application service, kept in one file for the current user; a password only when
/// it is to be remembered, and then protected for the current user.
/// </summary>
public class CredentialCache
{
    private static string CacheFileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SolriVex", "ClientStartup", "CredentialCache.xml");

    public class CredentialOptions
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public bool UseWindowsAuth { get; set; }

        public bool RememberCredentials { get; set; }
    }

    /// <summary>
    /// The entry of the service, or null when there is none; throws while no cache file exists.
    /// </summary>
    public CredentialOptions Load(string serviceName)
    {
        XElement entry = Entries(XDocument.Load(CacheFileName), serviceName).FirstOrDefault();
        if (entry == null)
        {
            return null;
        }

        string password = (string)entry.Attribute("Password");
        return new CredentialOptions
        {
            UserName = (string)entry.Attribute("UserName"),
            Password = password == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser)),
            UseWindowsAuth = (bool)entry.Attribute("UseWindowsAuth"),
            RememberCredentials = (bool)entry.Attribute("RememberCredentials")
        };
    }

    public void Update(string serviceName, bool useWindowsAuth, bool rememberCredentials, string userName, string password)
    {
        XDocument cache = File.Exists(CacheFileName) ? XDocument.Load(CacheFileName) : new XDocument(new XElement("CredentialCache"));
        Entries(cache, serviceName).Remove();
        XElement entry = new XElement("Service", new XAttribute("Name", serviceName), new XAttribute("UseWindowsAuth", useWindowsAuth), new XAttribute("RememberCredentials", rememberCredentials), new XAttribute("UserName", userName));
        if (rememberCredentials)
        {
            entry.Add(new XAttribute("Password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser))));
        }

        cache.Root.Add(entry);
        Directory.CreateDirectory(Path.GetDirectoryName(CacheFileName));
        cache.Save(CacheFileName);
    }

    private static IEnumerable<XElement> Entries(XDocument cache, string serviceName)
    {
        return cache.Root.Elements("Service").Where(entry => (string)entry.Attribute("Name") == serviceName);
    }
}
