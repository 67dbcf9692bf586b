using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Seltezo.DataFunction.Preferences;
using Spotfire.Dxp.Application;

namespace Seltezo.DataFunction.License
{
    /// <summary>
    /// Checks the licence key of the general preferences. A key is "payload.signature", both in
    /// Base64: the payload is "provider|yyyy-MM-dd" (the provider's name and the expiry date) and
    /// the signature is the maker's RSA signature (SHA-256, PKCS#1) of it, checked with the public
    /// key below.
    /// </summary>
    public static class LicenseHelper
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>xRXtlQtcd7dsXkBmERVc7exfHKVD7rp2kKS3/d4vBlYIrTG8MN3mJFZcv8540ZnUAyP0zI9FR85WCo2pWr93LqRQzHLDfjG35QCy6QLQTFJfCQsYttGuaGeD6YDBkyUsFvjwK6XS/jwiP/WAhtvLT4sFQO8Oed2QDmzJ2LZkjw91EJEZRGXbIqHBnkKbm7wsCtqXfdhDqJgikORQiWMs0uYYbXXku+0HuxuQinS/3THchJFnVmEHu+PuAVSH54H1ZWMRC1qnN1BDJxk34223Hj0B9408zRY36Zzbywe9Fbm8uCYqfs/aftADMXmj5kxPsTMTfQ1aRFF9pUsFEe3Z6Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// True when the key is signed by the maker, names the provider and has not expired.
        /// </summary>
        public static bool CheckLicense(string p_providerName, GeneralDataFunctionPreferences p_preferences, AnalysisApplication p_application = null)
        {
            string licenseKey = p_preferences?.LicenseKey;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                return false;
            }
            try
            {
                string[] parts = licenseKey.Trim().Split('.');
                if (parts.Length != 2)
                {
                    return false;
                }
                byte[] payload = Convert.FromBase64String(parts[0]);
                using (RSA rsa = RSA.Create())
                {
                    rsa.FromXmlString(PublicKey);
                    if (!rsa.VerifyData(payload, Convert.FromBase64String(parts[1]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    {
                        return false;
                    }
                }
                string[] fields = Encoding.UTF8.GetString(payload).Split('|');
                DateTime expiry;
                return fields.Length == 2
                    && string.Equals(fields[0], p_providerName, StringComparison.OrdinalIgnoreCase)
                    && DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry)
                    && expiry >= DateTime.Today;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
