// Stand-in for the licensing library's online activation (NetLicense.Logic.Classes.LicenseActivator), which asks the
// vendor's licence server whether a licence (by the hash of its file) is activated. There is no licence server here,
// so every activation is refused.
using System.Threading.Tasks;

namespace NetLicense.Logic.Classes
{
    public class LicenseActivator
    {
        public Task<bool> ActivateLicense(string licenseHash, string subscriptionCode)
        {
            return Task.FromResult(false);
        }
    }
}
