/*
 * Signs an Office test document and checks that the verifier returns exactly one signature line,
 * carrying the expected setup id, whose signature XML also contains that id.
 */
using System.Collections.Generic;
using Com.Dallanix.ADSS.Client.API.Util;
using Xunit;

namespace Security.Tests.RalleNia
{
    public class OfficeUtilTests
    {
        [Fact]
        public void VerifiedSignatureLineIsListedWithItsSignature()
        {
            List<SignatureLineContent> lines = OfficeUtil.GetVerifiedOfficeSignatures(OfficeTestDocs.Sign(OfficeTestDocs.Make(true), true));
            Assert.Equal(OfficeTestDocs.SetupId, Assert.Single(lines).SetupID);
            Assert.Contains(OfficeTestDocs.SetupId, lines[0].SignatureXml);
        }
    }
}
