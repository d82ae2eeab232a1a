using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument
{
    /// <summary>
    /// Start arguments of the automatic signing flow.
    /// </summary>
    public class YouSignSbrArguments
    {
        public int UserId { get; set; }
        /// <summary>Replaced by the heartbeat with every refreshed token.</summary>
        public string UserToken { get; set; }
        public List<int> DocumentsToSign { get; set; } = new List<int>();
        public int ExternalId { get; set; }
        /// <summary>Further named values: DSUrl, UseDallanixDSS, DallanixDSSUrl, Policy.</summary>
        public List<KeyValuePair<string, string>> Values { get; set; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Reads arguments of the form Name=Value (the value may hold further '=' signs).
        /// UserId, UserToken, ExternalId and DocumentsToSign (ids separated by commas) fill their
        /// properties; every other pair goes to Values. An argument without '=' is refused.
        /// </summary>
        public static YouSignSbrArguments Parse(string[] args)
        {
            var result = new YouSignSbrArguments();
            foreach (var arg in args)
            {
                var separator = arg.IndexOf('=');
                if (separator <= 0)
                {
                    throw new ArgumentException($"Start argument is not of the form Name=Value: {arg}");
                }
                var name = arg.Substring(0, separator);
                var value = arg.Substring(separator + 1);
                switch (name)
                {
                    case nameof(UserId):
                        result.UserId = int.Parse(value);
                        break;
                    case nameof(UserToken):
                        result.UserToken = value;
                        break;
                    case nameof(ExternalId):
                        result.ExternalId = int.Parse(value);
                        break;
                    case nameof(DocumentsToSign):
                        result.DocumentsToSign = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        break;
                    default:
                        result.Values.Add(new KeyValuePair<string, string>(name, value));
                        break;
                }
            }
            return result;
        }
    }
}
