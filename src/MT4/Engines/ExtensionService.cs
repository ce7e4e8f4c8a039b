/*
 * Static front over one Extension object, created on first use from the platform service's
 * extension directory. Load, Contains and Get each go through the Instance property, so whichever
 * is called first triggers creation.
 */
using ExtensionInterfaces;
using PlatformInterface;

namespace MT4.Engines
{
    public static class ExtensionService
    {
        private static Extension _instance;
        private static Extension Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Extension.Instance((Globals.Active.PlatformService.GetExtensionDirectory()));
                }
                return _instance;

            }
        }

        public static void Load()
        {
            // Passes the extension directory, fetched again from the platform service, to the
            // instance's Load.
            Instance.Load(Globals.Active.PlatformService.GetExtensionDirectory());
        }

        public static bool Contains(string name)
        {
            return Instance.Contains(name);
        }

        public static T Get<T>(string name)
        {
            return Instance.Get<T>(name);
        }

    }
}
