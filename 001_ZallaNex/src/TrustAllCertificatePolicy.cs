/*
 * Certificate policy whose check accepts a server certificate only when the reported problem code
 * is zero and rejects it otherwise.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ZallaNex
{
    public class TrustAllCertificatePolicy: ICertificatePolicy
    {
        public TrustAllCertificatePolicy()
        {

        }
        public bool CheckValidationResult(ServicePoint sp, X509Certificate cert, System.Net.WebRequest req, int problem)
        {
            return problem == 0;
        }
    }
}
