/*
 * Displays one daily-bonus slot. At the end of the first frame it rescales the first label to 40
 * by 40 times dialogsMulty. GrayMe(true) dims the panel to half alpha and greys the coin, and
 * GrayMe(false) restores both.
 */
using UnityEngine;
using System.Collections;

public class DailyBonusSlot : MonoBehaviour
{
    public UISprite border, back, coin;
    public GameObject label_1_txt_go, label_2_txt_go, label_3_txt_go;
    public GameObject bg_go, coin_go;
    
    private void Start()
    {
        StartCoroutine(InitNumSize());
    }

    private IEnumerator InitNumSize()
    {
        yield return new WaitForEndOfFrame();
        label_1_txt_go.transform.localScale = new Vector3(40, 40, 1) * AppConfig.Instance.dialogsMulty;
    }

    public void GrayMe(bool b)
    {
        UIPanel up = GetComponent<UIPanel>();

        if (b)
        {
            up.alpha = 0.5f;
            coin.color = Color.gray;
        }
        else
        {
            up.alpha = 1f;
            coin.color = Color.white;
        }
    }
}
