using System.Collections;
using System.Security.Cryptography;
using System.Web;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol;

namespace GoSignExample
{
    /// <summary>
    /// Example workflow named in GoSignMapping.xml: answers a "hashing" request with the hash of
    /// the uploaded document, using the algorithm given by the mapping's "algorithm" parameter.
    /// </summary>
    public class HashingWorkFlow
    {
        public GoSignResponse Hash(HttpContext a_objContext, GoSignRequest a_objRequest, Hashtable a_htParameters)
        {
            GoSignResponse objResponse = new GoSignResponse(GoSignResponse.SUCCESS);
            objResponse.SetRequestId(a_objRequest.GetRequestId());
            ResponseItem objHash = new ResponseItem(ResponseItem.HASH);
            using (HashAlgorithm objAlgorithm = HashAlgorithm.Create((string)a_htParameters["algorithm"]))
            {
                objHash.SetHash(objAlgorithm.ComputeHash(a_objRequest.GetDocument()));
            }
            objResponse.AddResponseItem(objHash);
            return objResponse;
        }
    }
}
