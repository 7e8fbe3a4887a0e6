/*
 * Holds a platform certificate loaded from a file and turns it into a signed, time-stamped
 * authorization token made of an identifier, a UTC time and a base64 RSA signature;
 * LoadCertificate has to succeed before CreateTokenCertificate is called.
 */
using Sage.EdiPostFront.ComModels;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Sage.EdiPostFront
{
    internal class PlatformCertificateHelper : IPlatformCertificateHelper
    {
        /// <summary>
        /// Set only by LoadCertificate, and null until a load succeeds.
        /// </summary>
        private X509Certificate2 PrivateCertificate;
        private string Identifier { get; set; }

        string IPlatformCertificateHelper.Identifier
        {
            get
            {
                return this.Identifier;
            }
            set
            {
                this.Identifier = value;
            }
        }

        public bool LoadCertificate(string path, string password)
        {
            try
            {
                if(File.Exists(path))
                {
                    PrivateCertificate = new X509Certificate2(path, password, X509KeyStorageFlags.MachineKeySet);
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex.Message);
            }
            
            // Reached both when the file is missing and when loading threw, so either case logs
            // the path and returns false.
            if(PrivateCertificate == null)
            {
                Log.Error(string.Format("Certificat manquant : {0}", path));
            }

            return PrivateCertificate != null;
        }

        public string CreateTokenCertificate()
        {
            // Both strings come from the same UTC instant, so the time that is sent and the time
            // that is signed match.
            var dateTimeNow = DateTime.Now.ToUniversalTime();
            string dateTime = dateTimeNow.ToString(SecurityConstants.DateFormatForTokenGeneration);
            dateTime = dateTime.Replace(" ", "T");

            string dateTimeHash = dateTimeNow.ToString(SecurityConstants.DateFormatForTokenGenerationHash);
            dateTimeHash = dateTimeHash.Replace(" ", "E");

            if(PrivateCertificate != null)
            {
                // The signed data is the certificate serial number followed by the hash-format
                // time, signed with SHA-256.
                var bytes = Encoding.UTF8.GetBytes(PrivateCertificate.SerialNumber + dateTimeHash);
                byte[] signResult = ((RSACryptoServiceProvider)PrivateCertificate.PrivateKey).SignData(bytes, new SHA256CryptoServiceProvider());

                return Identifier + " " + dateTime + " " + Convert.ToBase64String(signResult);
            }
            else
            {
                throw new Exception("Certificat plateforme manquant");
            }
        }
    }
}
