using TelvaBex;
using TelvaBex.CalnoTor;
using TMPro;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The credits link's address (a placeholder: the real one is not part of these scripts).</summary>
        public const string CreditLinkUrl = "https://example.com/credit-link";

        /// <summary>The credits: the licence text, the back button and the link button.</summary>
        public static void Credit()
        {
            var canvas = Ui("Canvas", null, 640, 360, 1280, 720);
            var back = Button("BackButton", canvas.transform, 100, 650);
            var link = Button("LinkButton", canvas.transform, 1150, 650);
            var openUrl = Add<OpenURL>(link.gameObject, "urlNameForIOS", CreditLinkUrl, "urlNameForAndroid", CreditLinkUrl);
            link.onClick.AddListener(openUrl.Run);

            var license = Ui("LicenseText", canvas.transform, 640, 330, 1000, 500).AddComponent<TextMeshProUGUI>();
            Add<CreditLicense>(license.gameObject, "text", license);

            Add<CreditControl>(Obj("CreditControl"),
                "backButton", back,
                "playableDirectorTo", Director("ToTimeline", null, 0.5),
                "playableDirectorFrom", Director("FromTimeline", null, 1.0));
        }
    }
}
