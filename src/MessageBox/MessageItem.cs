/*
 * Holds the data for one message box: message text, caption, the buttons to show, which button is
 * the default, and the callback. The parameterless constructor gives empty strings, a single OK
 * button with Button1 as default, and leaves callback unset.
 */
using UnityEngine;
using UnityEngine.UI;
using MessageBox;

namespace MessageBox
{
    public class MessageItem
    {
        public Buttons buttons;
        public Callback callback;
        public string caption;
        public DefaultButton defaultButton;
        public string message;

        public MessageItem()
        {
            message = string.Empty;
            caption = string.Empty;
            buttons = Buttons.OK;
            defaultButton = DefaultButton.Button1;
        }

        public MessageItem(Callback call, string content, string cap, Buttons btns, DefaultButton defaultBtn)
        {
            callback = call;
            message = content;
            caption = cap;
            buttons = btns;
            defaultButton = defaultBtn;
        }
    }
}
