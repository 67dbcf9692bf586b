/*
 * Holds one provider's connection state and the choices the user made about it, and notifies
 * listeners of every change. Subclasses do the provider work: login and logout, catalog and
 * function loading. They report success through the protected IsAuthenticated setter. In memory
 * the password stays plain text. Only EncryptedPassword sends it through the AES helpers, and text
 * it produced decrypts only under the same model key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Seltezo.DataFunction.Models
{
    /// <summary>
    /// A provider's model: its credentials, its catalog and its functions. Each setter raises
    /// PropertyChanged with the property's name.
    /// </summary>
    public abstract class BaseProviderModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The key the stored password is encrypted with.
        /// </summary>
        private readonly string _encryptionKey;

        private string _providerName;
        private string _username;
        private string _password;
        private bool _saveCredentials;
        private bool _isAuthenticated;
        private string _defaultLibraryPath;

        protected BaseProviderModel() : this(string.Empty)
        {
        }

        protected BaseProviderModel(string p_encryptionKey)
        {
            _encryptionKey = p_encryptionKey;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string p_propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p_propertyName));
        }

        #region Properties

        public string ProviderName
        {
            get { return _providerName; }
            set
            {
                _providerName = value;
                OnPropertyChanged();
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The password encrypted with the model's key, as it is stored in the preferences. Setting
        /// it sets Password; a blank value stays blank.
        /// </summary>
        public string EncryptedPassword
        {
            // Encrypts on every read with a new random IV, so two reads of the same password give
            // different text, and both decrypt to it.
            get { return Encrypt(Password); }
            set
            {
                // Raises PropertyChanged twice: first for Password through its setter, then for
                // EncryptedPassword. Text that is not Base64 makes Decrypt throw FormatException,
                // and Password is then left unchanged.
                Password = Decrypt(value);
                OnPropertyChanged();
            }
        }

        public bool SaveCredentials
        {
            get { return _saveCredentials; }
            set
            {
                _saveCredentials = value;
                OnPropertyChanged();
            }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            // Only subclasses change it. The presenter copies it after each Login and Logout call.
            protected set
            {
                _isAuthenticated = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The library folder a function of this provider is saved in by default.
        /// </summary>
        public string DefaultLibraryPath
        {
            get { return _defaultLibraryPath; }
            set
            {
                _defaultLibraryPath = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Provider operations

        public abstract void Initialize(string p_defaultLibraryPath);

        public abstract bool Validate();

        public abstract IList<CatalogElement> LoadCatalogFromProvider(CatalogElement p_rootElement = null);

        public abstract void LoadProviderFunction(ProviderFunctionCatalogElement p_functionElement);

        public abstract void Login();

        public abstract void Logout();

        /// <summary>
        /// Does nothing unless a subclass overrides it. The presenter still raises AfterDelete and
        /// reloads the catalog after it returns.
        /// </summary>
        public virtual void Delete(ProviderFunctionCatalogElement p_functionElement)
        {
        }

        protected virtual void LoadInputParameters(ProviderFunctionCatalogElement p_functionElement)
        {
        }

        protected virtual void LoadOutputParameters(ProviderFunctionCatalogElement p_functionElement)
        {
        }

        #endregion Provider operations

        #region Password encryption

        /// <summary>
        /// AES with a key derived from the model's key; the random IV leads the Base64 text.
        /// </summary>
        private string Encrypt(string p_text)
        {
            if (string.IsNullOrEmpty(p_text))
            {
                return p_text;
            }
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    // The output is the IV, then the ciphertext. For example, a 5-byte password
                    // pads to one 16-byte block, which gives 16 + 16 = 32 bytes, or 44 Base64
                    // characters.
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray so that it writes its final
                    // padded block. Disposing it also closes the MemoryStream, but ToArray still
                    // works on a closed MemoryStream.
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(p_text);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        private string Decrypt(string p_encryptedText)
        {
            if (string.IsNullOrEmpty(p_encryptedText))
            {
                return p_encryptedText;
            }
            byte[] data = Convert.FromBase64String(p_encryptedText);
            using (Aes aes = CreateAes())
            {
                // BlockSize is 128 bits, so the first 16 bytes are the IV that Encrypt wrote and
                // the rest is ciphertext. Data shorter than 16 bytes makes Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, so the key is AES-256 whatever the length of the model
                // key. The same key string always gives the same key, which is what lets Decrypt
                // read what Encrypt wrote. A null model key makes GetBytes throw.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(_encryptionKey));
            }
            return aes;
        }

        #endregion Password encryption
    }
}
