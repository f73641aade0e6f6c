/*
 * Loads the License text asset from Resources at startup, shows its contents in the assigned
 * TextMeshPro label, then unloads the asset to free it.
 */
using TMPro;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class CreditLicense : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI text;

        static readonly string LicensePath = "License";

        void Start()
        {
            var licenseTextAsset = Resources.Load(LicensePath) as TextAsset;
            text.text = licenseTextAsset.text;
            // The text has already been copied into the label, so the asset can be released.
            Resources.UnloadAsset(licenseTextAsset);
            licenseTextAsset = null;
        }
    }
}
