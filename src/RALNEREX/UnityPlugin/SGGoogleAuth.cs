/*
 * Drives Google sign-in through an Android Java plugin. Calls go out as static Java methods on jc,
 * and results come back asynchronously through the SGNativeCallback component on the same
 * GameObject, whose actions Start wires to the private handlers here. InitApi must be called, and
 * OnAuthConnected must report true, before Signin or Signout do anything. Each of those two clears
 * a finish flag, calls into Java, and starts a coroutine that polls the flag once per frame until
 * the matching handler sets it, then reports the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALNEREX.UnityPlugin
{
    

    public class SGGoogleAuth : ManualSingletonMono<SGGoogleAuth>
    {
        #region SGUTILS

        private AndroidJavaClass jc;

        [HideInInspector]
        public SGNativeCallback evt;

        public SGGoogleAccount account;

        public bool isApiConnected { get; set; }
        public bool isSignedIn { get; set; }

        private bool finishSigning;
        private bool finishSignout;

        void Start()
        {
            // SGNativeCallback must be on the same GameObject, because GetComponent only searches
            // here.
            evt = GetComponent<SGNativeCallback>();
            evt.OnAuthConnected         += OnAuthConnected;
            evt.OnHandleSignin          += OnHandleSignin;
            evt.OnSignout               += OnSignout;
            evt.OnRevokeAccess          += OnRevokeAccess;
            evt.OnGetAccountSigned      += OnGetAccountSigned;
            evt.OnGetAccountId          += OnGetAccountId;
            evt.OnGetAccountDisplayName += OnGetAccountDisplayName;
        }

        public void InitApi()
        {
            // Once the connection has been confirmed, repeated calls do nothing. A second call
            // made before the reply arrives creates the class again and repeats the init.
            if (isApiConnected) return;

            jc = new AndroidJavaClass("com.talritia.UnityPlugin");
            jc.CallStatic("InitGoogleAPI");
        }

        public void Signin(Action<bool> callback)
        {
            // When a call is refused, no coroutine starts and the callback is never invoked, so a
            // caller must not wait on it.
            if ((!isApiConnected) || ( isSignedIn)) return;
            // The flag is cleared before the Java call so that a stale true from an earlier
            // sign-in cannot end the new wait at once.
            finishSigning = false;
            jc.CallStatic("OnSignin");
            StartCoroutine(OnSigning_Coroutine(callback));
            
        }

        public void Signout(Action<bool> callback)
        {
            if ((!isApiConnected)||(!isSignedIn)) return;
            finishSignout = false;
            jc.CallStatic("OnSignout");
            StartCoroutine(OnSignout_Coroutine(callback));
            
        }

        public void DisconnectAPI()
        {
            jc.CallStatic("DisconnectGoogleAPI");
        }

        IEnumerator OnSigning_Coroutine(Action<bool> callback)
        {
            while (!finishSigning)
            {
                yield return null;
            }

            // The callback receives the sign-in state that OnHandleSignin has just written: true
            // means signed in.
            if (callback != null) callback(isSignedIn);

        }

        IEnumerator OnSignout_Coroutine(Action<bool> callback)
        {
            while (!finishSignout)
            {
                yield return null;
            }

            if (!isSignedIn) account = null;

            // The value is inverted, so true means the sign-out succeeded.
            if (callback != null) callback(!isSignedIn);
        }

        private void OnHandleSignin(bool result)
        {
            Debug.Log("OnHandleSignin: " + result);
            if (result)
            {
                isSignedIn = true;
            }
            else
            {
                isSignedIn = false;
            }

            finishSigning = true;
        }

        private void OnSignout(bool result)
        {
            Debug.Log("OnSignout: " + result);
            if (result) { isSignedIn = false; account = null; }
            else { isSignedIn = true; }
            
            finishSignout = true;
        }

        /// <summary>
        /// Unlike sign-in and sign-out, revoking sets no finish flag and leaves account as it is.
        /// </summary>
        private void OnRevokeAccess(bool result)
        {
            Debug.Log("OnRevokeAccess: " + result);
            if (result)
            {
                isSignedIn = false;
            }
            else
            {
                isSignedIn = true;
            }
        }

        private void OnAuthConnected(bool result)
        {
            isApiConnected = result;
        }

        private void OnGetAccountSigned(string jsonData)
        {
            // The whole account object is replaced, and JSON keys are matched to SGGoogleAccount
            // field names.
            account = JsonUtility.FromJson<SGGoogleAccount>(jsonData);
        }

        private void OnGetAccountId(string id)
        {
            // The id and display name can arrive separately and in either order, so each handler
            // creates the account when needed and then fills only its own field.
            if (account == null) account = new SGGoogleAccount();
            account.id = id;
        }

        private void OnGetAccountDisplayName(string displayName)
        {
            if (account == null) account = new SGGoogleAccount();
            account.displayName = displayName;
        }

        #endregion
    }

    /// <summary>
    /// Serializable so JsonUtility can fill it. Each public field maps to a JSON key with the same
    /// name.
    /// </summary>
    [System.Serializable]
    public class SGGoogleAccount
    {
        public string id;
        public string tokenId;
        public string displayName;
        public string pictureUrl;
    }
}
