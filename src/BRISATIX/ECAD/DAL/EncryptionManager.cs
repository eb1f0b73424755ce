using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Encrypts and decrypts short texts, such as saved passwords, with the RSA key of the
    /// certificate whose thumbprint it is given. The certificate is looked up in the current user's
    /// personal store, then in the machine's; decrypting needs its private key.
    /// </summary>
    public class EncryptionManager
    {
        private readonly X509Certificate2 m_certificate;

        public EncryptionManager(string certificateThumbprint)
        {
            m_certificate = Find(StoreLocation.CurrentUser, certificateThumbprint)
                ?? Find(StoreLocation.LocalMachine, certificateThumbprint);
            if (m_certificate == null)
            {
                throw new CryptographicException("No certificate with thumbprint '" + certificateThumbprint + "' was found.");
            }
        }

        private static X509Certificate2 Find(StoreLocation location, string thumbprint)
        {
            X509Store store = new X509Store(StoreName.My, location);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint ?? string.Empty, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }

        public string Encrypt(string plain)
        {
            RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)m_certificate.PublicKey.Key;
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(plain), true));
        }

        public string Decrypt(string cipher)
        {
            RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)m_certificate.PrivateKey;
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), true));
        }
    }
}
