/*
 * Init stores the language code, sets the label and scales the flag to 40 units (256 × 0.15625)
 * times dialogsMulty; Start takes the checkbox from this object.
 */
using UnityEngine;

public class LanguageItem : MonoBehaviour 
{
    public UITexture flag;
    public UILabel label;
    public UICheckbox checkbox;
    [HideInInspector]
    public string language;

    void Start()
    {
        this.checkbox = this.gameObject.GetComponent<UICheckbox>();
    }

    public void Init(string lang, string title)
    {
        this.language = lang;
        Vector3 size = new Vector3(256, 256, 1f);
        this.flag.transform.localScale = size * AppConfig.Instance.dialogsMulty * 0.15625f;
        this.label.text = title;
    }
}
