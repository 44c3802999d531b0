/*
 * Shows the flag matching the current UI language. Start maps eleven language codes to entries of
 * materials by index. InitFlag waits for the frame end, applies the matching material and hides
 * the texture, then waits one second before rescaling and showing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlagButtonManager : MonoBehaviour {

    public UITexture flagTexture;
    public Material[] materials;
    private Dictionary<string, Material> localeToMaterial;
    
    void Start () {
        localeToMaterial = new Dictionary<string, Material>();
        // materials must hold at least eleven entries in exactly this code order.
        localeToMaterial.Add("en", materials[0]);
        localeToMaterial.Add("de", materials[1]);
        localeToMaterial.Add("fr", materials[2]);
        localeToMaterial.Add("pt", materials[3]);
        localeToMaterial.Add("it", materials[4]);
        localeToMaterial.Add("el", materials[5]);
        localeToMaterial.Add("es", materials[6]);
        localeToMaterial.Add("tr", materials[7]);
        localeToMaterial.Add("sv", materials[8]);
        localeToMaterial.Add("nl", materials[9]);
        localeToMaterial.Add("nb", materials[10]);

        StartCoroutine(InitFlag());
    }

    IEnumerator InitFlag()
    {
        yield return new WaitForEndOfFrame();

        // A language code missing from the map makes the dictionary indexer throw
        // KeyNotFoundException.
        flagTexture.material = localeToMaterial[TextUtil.Instance.current_language];
        flagTexture.enabled = false;

        yield return new WaitForSeconds(1f);
        Vector3 sc = new Vector3(40, 40, 1);
        flagTexture.transform.localScale = sc * AppConfig.Instance.dialogsMulty;
        flagTexture.enabled = true;
    }
}
