using System;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.MELROREN;
using UnityEngine;

namespace MELROREN.IAP
{
    /// <summary>
    /// Checks the receipt of a store purchase: Google Play signs the purchase data with the key of the game's store listing
    /// (RSA with SHA-1 over the purchase JSON). A receipt that the key doesn't verify is reported.
    /// </summary>
    public class IAPValidationManager
    {
        private static IAPValidationManager _instance;

        private readonly string _publicKey;

        private IAPValidationManager(string publicKey)
        {
            _publicKey = publicKey;
        }

        public static IAPValidationManager Instance
        {
            get { return _instance ?? (_instance = new IAPValidationManager(AppData.ANDROID_PUBLIC_KEY)); }
        }

        public void AddPurchase(string productId, string orderId, string purchaseJson, string signature)
        {
            if (!IsSignedByStore(purchaseJson, signature))
            {
                Debug.LogErrorFormat("[IAPValidationManager] The receipt of order {0} ({1}) is not signed by the store.", orderId, productId);
            }
        }

        private bool IsSignedByStore(string purchaseJson, string signature)
        {
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(_publicKey), out _);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(purchaseJson), Convert.FromBase64String(signature),
                        HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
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
