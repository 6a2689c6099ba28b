/*
 * Turns native string messages into typed C# actions. Each handler takes the single string a
 * message carries. The four status handlers parse it as a bool, and the account handlers pass it
 * through unchanged. SGGoogleAuth subscribes to these actions in its Start.
 */
using System;
using UnityEngine;

namespace RALNEREX.UnityPlugin
{
    public class SGNativeCallback : MonoBehaviour
    {
        public Action<bool>     OnSignout;
        public Action<bool>     OnHandleSignin;
        public Action<bool>     OnRevokeAccess;
        public Action<bool>     OnAuthConnected;
        public Action<string>   OnGetAccountSigned;
        public Action<string>   OnGetAccountId;
        public Action<string>   OnGetAccountDisplayName;

        /// <summary>
        /// The method names form the contract with the native side, so renaming any of them stops
        /// its messages from arriving.
        /// </summary>
        void CallbackSignout(string value)
        {
            bool boolValue = false;
            // bool.TryParse accepts "true" or "false" in any letter case. Any other text,
            // including null or empty, leaves boolValue false, so it is reported as failure.
            bool.TryParse(value, out boolValue);

            // With no subscriber the message is dropped and nothing throws.
            if (OnSignout != null) OnSignout(boolValue);
        }

        void CallbackHandleSignin(string value)
        {
            bool boolValue = false;
            bool.TryParse(value, out boolValue);

            if (OnHandleSignin != null) OnHandleSignin(boolValue);
        }

        void CallbackRevokeAccess(string value)
        {
            bool boolValue = false;
            bool.TryParse(value, out boolValue);

            if (OnRevokeAccess != null) OnRevokeAccess(boolValue);
        }

        void AuthConnected(string value)
        {
            bool boolValue = false;
            bool.TryParse(value, out boolValue);

            if (OnAuthConnected != null) OnAuthConnected(boolValue);
        }

        void GetGoogleSigninAccount(string jsonData)
        {
            if (OnGetAccountSigned != null) OnGetAccountSigned(jsonData);
        }

        private void CallbackGoogleAccountId(string id)
        {
            if (OnGetAccountId != null) OnGetAccountId(id);
        }

        private void CallbackGoogleAccountName(string displayName)
        {
            if (OnGetAccountDisplayName != null) OnGetAccountDisplayName(displayName);
        }
    }
}
