using System.Linq;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities
{
   public static class YouSignSbrArgumentsExtensions
   {
      public static bool DallanixDSSRequested(this YouSignSbrArguments a)
      {
         // Both keys are needed. UseDallanixDSS must equal $"{true}", which is "True" with exact
         // case, and DallanixDSSUrl must be non-empty.
         return a.Values.Any(kvp => kvp.Key == "UseDallanixDSS" && kvp.Value == $"{true}") &&
            a.Values.Any(kvp => kvp.Key == "DallanixDSSUrl" && !string.IsNullOrEmpty(kvp.Value));
      }

      public static string DallanixURL(this YouSignSbrArguments a)
      {
         // Throws when the key is missing, so call this only after DallanixDSSRequested returns
         // true.
         return a.Values.First(kvp => kvp.Key == "DallanixDSSUrl").Value;
      }
      public static string DigitalServicesSUrl(this YouSignSbrArguments a)
      {
         // Throws when DSUrl is missing. ServiceClientFactory relies on this value for every
         // client.
         return a.Values.First(kvp => kvp.Key == "DSUrl").Value;
      }

      public static string SigningPolicy(this YouSignSbrArguments a)
      {
         // For a missing key, FirstOrDefault returns a default pair whose Key is null, and that
         // case is reported as an empty string.
         var result = a.Values.FirstOrDefault(kvp => kvp.Key == "Policy");
         if (!string.IsNullOrEmpty(result.Key))
         {
            return result.Value;
         }
         return string.Empty;
      }
   }
}
