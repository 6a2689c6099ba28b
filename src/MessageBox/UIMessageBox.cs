using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MessageBox
{
    /// <summary>
    /// The message box view. It shows one MessageItem at a time in guiControlLocation (caption,
    /// text and one or two buttons) and queues the ones that come while it is open. The buttons
    /// are wired to OnClickedButton1 and OnClickedButton2.
    /// </summary>
    public class UIMessageBox : MonoBehaviour
    {
        /// <summary>
        /// The panel holding the box. It is active only while a message is shown; hiding it from
        /// outside (on a scene change) drops the shown message, and the next one shows at once.
        /// </summary>
        public GameObject guiControlLocation;
        public Text lbCaption;
        public Text lbMessage;
        public GameObject button2;
        public Text lbButton1;
        public Text lbButton2;

        private Queue<MessageItem> queueMessages = new Queue<MessageItem>();
        private MessageItem currentMessage;
        private DialogResult resultButton1;
        private DialogResult resultButton2;

        void Awake()
        {
            guiControlLocation.SetActive(false);
        }

        public void Show(MessageItem item)
        {
            queueMessages.Enqueue(item);
            if (!guiControlLocation.activeSelf)
            {
                ShowNext();
            }
        }

        public void OnClickedButton1()
        {
            OnClickedButton(resultButton1);
        }

        public void OnClickedButton2()
        {
            OnClickedButton(resultButton2);
        }

        /// <summary>
        /// The callback decides whether the box closes. A message queued by the callback itself
        /// shows after this one closes.
        /// </summary>
        void OnClickedButton(DialogResult result)
        {
            if (currentMessage == null || !guiControlLocation.activeSelf || result == DialogResult.None)
            {
                return;
            }
            if (currentMessage.callback != null && !currentMessage.callback(result))
            {
                return;
            }
            ShowNext();
        }

        void ShowNext()
        {
            if (queueMessages.Count == 0)
            {
                currentMessage = null;
                // The texts are emptied so that the same message shown again is seen again.
                lbCaption.text = string.Empty;
                lbMessage.text = string.Empty;
                guiControlLocation.SetActive(false);
                return;
            }
            currentMessage = queueMessages.Dequeue();
            guiControlLocation.SetActive(true);
            lbCaption.text = currentMessage.caption;
            lbMessage.text = currentMessage.message;

            switch (currentMessage.buttons)
            {
                case Buttons.OKCancel:
                    SetButtons(DialogResult.Ok, "OK", DialogResult.Cancel, "CANCEL");
                    break;
                case Buttons.YesNo:
                    SetButtons(DialogResult.Yes, "YES", DialogResult.No, "NO");
                    break;
                case Buttons.RetryCancel:
                    SetButtons(DialogResult.Retry, "RETRY", DialogResult.Cancel, "CANCEL");
                    break;
                case Buttons.RetryOffline:
                    // Offline is the cancel side: the caller loads the local data and goes on offline.
                    SetButtons(DialogResult.Retry, "RETRY", DialogResult.Cancel, "OFFLINE");
                    break;
                default:
                    SetButtons(DialogResult.Ok, "OK", DialogResult.None, string.Empty);
                    break;
            }
        }

        void SetButtons(DialogResult result1, string label1, DialogResult result2, string label2)
        {
            resultButton1 = result1;
            resultButton2 = result2;
            lbButton1.text = label1;
            lbButton2.text = label2;
            button2.SetActive(result2 != DialogResult.None);
        }
    }
}
