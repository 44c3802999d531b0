/*
 * Switches the double-daily-bonus panel between purchased and not-purchased states. Owned hides
 * the buy button, its icon, the double-bonus graphic and the first label, then shows localized
 * permanent-bonus text with the POWERUP_BONUS value. NotOwned shows those objects again and fills
 * the label and buy button with localized text.
 */
using UnityEngine;

public class DoubleDailyBonus : MonoBehaviour
{
    public GameObject buy_btn_go, buy_icon_go, double_bonus_go, double_bonus_big_go;
    public GameObject label_txt_1_go, label_txt_2_go, label_txt_3_go;
    public bool owned;

    public void Owned()
    {
        owned = true;
        NGUITools.SetActive(buy_btn_go, false);
        NGUITools.SetActive(buy_icon_go, false);
        NGUITools.SetActive(double_bonus_go, false);

        NGUITools.SetActive(label_txt_1_go, false);

        UILabel lbl = label_txt_2_go.GetComponent<UILabel>();
        lbl.text = TextUtil.Instance.GetText("text_permanentBonus");
        lbl = label_txt_3_go.GetComponent<UILabel>();
        lbl.text = "" + AppConfig.Instance.POWERUP_BONUS;
    }

    public void NotOwned()
    {
        owned = false;
        NGUITools.SetActive(buy_btn_go, true);
        NGUITools.SetActive(buy_icon_go, true);
        NGUITools.SetActive(double_bonus_go, true);
        NGUITools.SetActive(label_txt_1_go, true);

        UILabel lbl = label_txt_1_go.GetComponent<UILabel>();
        lbl.text = TextUtil.Instance.GetText("text_doubleBonus");
        ClickSender cs = buy_btn_go.GetComponent<ClickSender>();
        cs.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), "");
    }
}
