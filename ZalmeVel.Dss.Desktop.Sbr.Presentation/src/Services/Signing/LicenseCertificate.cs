using System;
using System.Security.Cryptography.X509Certificates;

namespace ZalmeVel.Dss.Desktop.Sbr.Services.Signing
{
    /// <summary>
    /// The certificate licence files are signed against. Only the public certificate is kept here; its private key
    /// was never kept, so no licence file can be made with it.
    /// </summary>
    public static class LicenseCertificate
    {
        private const string CertificateBase64 =
            "MIIDHzCCAgegAwIBAgIUKC1qT8znpOtfctSDBMMNnzdc9i4wDQYJKoZIhvcNAQELBQAwHzEdMBsGA1UEAwwUWW91U2lnbiBTYnIgbGljZW50aWUwHhcNMjYxMjE0MDIzMzE1WhcNNDYxMjA5MDIzMzE1WjAfMR0wGwYDVQQDDBRZb3VTaWduIFNiciBsaWNlbnRpZTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAK1UA9GVrcXuCP8JQRyCRxvZLiL9/HBkSUcFz3LNz8JAa5RiyLje6HkRiAGBj+t6LD6pacV/PLknaAJ1ETQD5sXQuTOyytdQlvDLYy832fu5WlZUSgR9gkZ5qVwjHJXFiYDnAOhlhYu1IJqaGn8uzM6wFIlFfCeHZCuF5ubqLB9o1PnYUeLE2O5QOXjd9gRg5ykINiOlltmRQ9J9wiNmFPjDi0kJCo7TB5I9TBB3elxc1v9ie8WpJqvycj/XcGldJGXGbvZSv1wMR+D4iqR8jx0CSeB8IlKm/p68WM1aFyzewY8YTADi+uxhr7ygLKpZ2jhQNKrHa7QvDz+hxJLmTtsCAwEAAaNTMFEwHQYDVR0OBBYEFIGOKYnx0fMsvPiqKmH7X8DsqRdqMB8GA1UdIwQYMBaAFIGOKYnx0fMsvPiqKmH7X8DsqRdqMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADggEBAB6vruTLhpJINNW6yj8BWVflQCj3+Q90QoCAnzDOXXhrvwoA8eKEayadr/opG42wDRw8zN07X7OoIw7DcbLVaGsbteN0Yq3Dg1Qx5AHhcYTUl7IjZCfSP/ghYwc2sK7METmq8ZTQD9TsFZX6MSNAbCrRSd8twTUCJqobKCo6tupSE5SfP/rnfn4ZLj15nSY46pubEbkPphPOq25wcFMFO2BiF/v6XravE/WkKDFM8Hdayhw0rpqdmhCnxX3kxmKAb9uCD2UpEtZvXPlP6QnDJbSuekITgUsvgH18AId3dqRPQhYJCa/T1R9Mia5h1keY4eA7fytC6qPD8u/hB/UE5/0=";

        public static X509Certificate2 Certificate => new X509Certificate2(Convert.FromBase64String(CertificateBase64));
    }
}
