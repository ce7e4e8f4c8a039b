// Stand-in for the Nevron UI library's licensing (a commercial library that cannot be had here).
// The key is only recorded: nothing in this module is gated by it.
namespace Nevron
{
    public class NLicense
    {
        public NLicense(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public class NLicenseManager
    {
        public static readonly NLicenseManager Instance = new NLicenseManager();

        public NLicense License { get; private set; }

        public bool LockLicense { get; set; }

        public void SetLicense(NLicense license)
        {
            if (!LockLicense) License = license;
        }
    }
}
