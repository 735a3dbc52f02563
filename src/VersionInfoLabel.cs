/*
 * Fills a text label at Start with the version from a VersionInfoData asset, falling back to
 * Application.version when that asset is absent or its Version is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionInfoLabel : MonoBehaviour {

    [SerializeField]
    private Text _text;

    [SerializeField]
    private VersionInfoData _versionInfoData;

	public VersionInfoLabel(){} //provide explicit parameterless constructor
	
    private void Start()
    {
        // Without a text target nothing is set.
        if (_text != null)
        {
            if (_versionInfoData != null && !string.IsNullOrEmpty(_versionInfoData.Version))
            {
                _text.text = _versionInfoData.Version;
            }
            else
            {
                _text.text = Application.version;
            }
        }
    }
}
