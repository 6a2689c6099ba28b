// Stand-in for TextMesh Pro's UI text (TMP_Text, TextMeshProUGUI) and its link lookup (TMP_TextUtilities, TMP_TextInfo,
// TMP_LinkInfo). Nothing is laid out or drawn: a change of the text is written out through StandIn.Show, and a point
// never falls on a link (FindIntersectingLink answers -1; textInfo lists no links).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string shown = "";

        public string text
        {
            get { return shown; }
            set { StandIn.ShowChange(this, ref shown, value); }
        }

        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        internal string id, linkText;
        public string GetLinkID() => id ?? "";
        public string GetLinkText() => linkText ?? "";
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
