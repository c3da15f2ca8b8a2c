namespace SolriVex.ClientStartup.Properties;

/// <summary>
/// A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
internal class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new global::System.Resources.ResourceManager("SolriVex.ClientStartup.Properties.Resources", typeof(Resources).Assembly);
            }

            return resourceMan;
        }
    }

    internal static System.Drawing.Bitmap solrivex_login_logo => (System.Drawing.Bitmap)ResourceManager.GetObject("solrivex_login_logo");

    internal static System.Drawing.Icon lm_WhiteOutlineIcon256x256 => (System.Drawing.Icon)ResourceManager.GetObject("lm_WhiteOutlineIcon256x256");

    /// <summary>
    /// The shipped default SolriVex.Location.Orig.Config.
    /// </summary>
    internal static string SolriVex_Location_Orig => ResourceManager.GetString("SolriVex_Location_Orig");
}
