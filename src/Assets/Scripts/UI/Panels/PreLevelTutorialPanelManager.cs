/*
 * Runs the pre-level booster tutorials. Each public StartTutorialN coroutine points at one booster
 * of preLevelPanel with a circle, an arrow and a text panel, then waits for clicks. Progress is
 * carried by two action-name strings: OnClickAction, which OnClick dispatches for clicks on this
 * object, and the actionStep set on the circle or boxes highlight, whose values match the cases of
 * BoxClicked. The first step selects the booster through preLevelPanel.SelectBooster and moves the
 * highlight to the play button; the second calls preLevelPanel.Play and hides this object. Layout
 * values are multiplied by AppConfig.Instance.dialogsMulty and differ when tablet_mode is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one tutorial at a time. OnClickAction, tutorial1BoxesSize and the highlights' actionStep
/// values are shared by every tutorial, so two StartTutorial coroutines running together would
/// overwrite each other's state.
/// </summary>
public class PreLevelTutorialPanelManager : MonoBehaviour
{
    /// <summary>
    /// Reads preLevelPanel.tablet_mode, so preLevelPanel must be assigned before Unity calls Start;
    /// otherwise this throws a NullReferenceException.
    /// </summary>
    private void Start()
    {
        // Resets the position to z = -48 before the tablet shift, so the shift is applied once
        // from a known origin and does not add up across repeated Starts.
        transform.localPosition = new Vector3(0f, 0f, -48f);
        if (this.preLevelPanel.tablet_mode)
        {
            // With dialogsMulty = 1, the panel ends at (130, 0, -48) in tablet mode and at (0, 0,
            // -48) otherwise.
            transform.localPosition += new Vector3(130f, 0f, 0f)*AppConfig.Instance.dialogsMulty;
        }
    }

    /// <summary>
    /// NGUI sends OnClick to this object when its collider is clicked. The method maps the stored
    /// OnClickAction string to a hint, a close or nothing, so each tutorial step changes what a
    /// click does by changing that string.
    /// </summary>
    private void OnClick()
    {
        // The string comparison is case-sensitive. An unassigned OnClickAction (null) matches no
        // case and falls through to the warning below.
        switch (this.OnClickAction)
        {
            // This is the idle state that each step sets while it waits or moves highlights, so
            // clicks during those pauses do nothing.
            case "none":
            {
                break;
            }
            case "close":
            {
                // Hides the whole tutorial panel. Coroutines that Unity started on this
                // MonoBehaviour stop when its GameObject is deactivated.
                NGUITools.SetActive(gameObject, false);
                break;
            }
            // Set by every StartTutorial once the circle is in place. A click anywhere on this
            // object then pulses the circle to show where to tap.
            case "Tutorial5Step1Help":
            {
                this.Tutorial5Step1Help();
                break;
            }
            // Set once the boxes highlight is over the play button, so stray clicks pulse that
            // highlight instead.
            case "Tutorial5Step1HelpBox":
            {
                this.Tutorial5Step1HelpBox();
                break;
            }
            default:
            {
                // Reports an action name that no case handles; the click is otherwise ignored.
                Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
                break;
            }
        }
    }

    /// <summary>
    /// Routes a highlight's actionStep name to the matching step. Names ending in Step1Action start
    /// coroutines, because those steps wait between moving highlights. Names ending in Step2Action
    /// run at once and start the level. Every tutorial takes the path Step1 then Step2: circle
    /// click, then play-button click.
    /// </summary>
    public void BoxClicked(int targetField, string actionName, string targetType = "box")
    {
        // targetField and targetType are not read by any case here. The dispatch depends only on
        // actionName.
        switch (actionName)
        {
            case "none":
            {
                break;
            }
            // Started from StartTutorial7. The tutorial numbers in the step names differ from
            // those of the StartTutorial methods; for example, StartTutorial9 leads to Tutorial10,
            // 13 to 20, and 16 to 54.
            case "Tutorial5Step1Action":
            {
                base.StartCoroutine(this.Tutorial5Step1Action());
                break;
            }
            // Every Step2 method has the same body: start the level and hide this panel.
            case "Tutorial5Step2Action":
            {
                this.Tutorial5Step2Action();
                break;
            }
            case "Tutorial10Step1Action":
            {
                base.StartCoroutine(this.Tutorial10Step1Action());
                break;
            }
            case "Tutorial10Step2Action":
            {
                this.Tutorial10Step2Action();
                break;
            }
            case "Tutorial20Step1Action":
            {
                base.StartCoroutine(this.Tutorial20Step1Action());
                break;
            }
            case "Tutorial20Step2Action":
            {
                this.Tutorial20Step2Action();
                break;
            }
            case "Tutorial54Step1Action":
            {
                base.StartCoroutine(this.Tutorial54Step1Action());
                break;
            }
            case "Tutorial54Step2Action":
            {
                this.Tutorial54Step2Action();
                break;
            }
            case "Tutorial19Step1Action":
            {
                base.StartCoroutine(this.Tutorial19Step1Action());
                break;
            }
            case "Tutorial19Step2Action":
            {
                this.Tutorial19Step2Action();
                break;
            }
            case "Tutorial42Step1Action":
            {
                base.StartCoroutine(this.Tutorial42Step1Action());
                break;
            }
            case "Tutorial42Step2Action":
            {
                this.Tutorial42Step2Action();
                break;
            }
            default:
            {
                // An unknown name is only logged. The highlight keeps whatever actionStep it had.
                Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
                break;
            }
        }
    }

    /// <summary>
    /// Tutorial for booster_1. Because this is an iterator, calling it directly runs nothing; it
    /// must be started as a coroutine. It hands off to Tutorial5Step1Action through the circle's
    /// actionStep.
    /// </summary>
    public IEnumerator StartTutorial7()
    {
        // Clearing both action names first means clicks that arrive during the waits below hit the
        // "none" cases and do nothing until the layout is finished.
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        // The short wait before InitForTutorial gives the panel one tick of frames before the
        // booster is prepared and measured.
        yield return new WaitForSeconds(0.1f);
        this.preLevelPanel.booster_1.InitForTutorial();
        // The two offsets add to 215 units up. With dialogsMulty = 1 and the booster at (x, y),
        // the circle starts at (x, y + 215). In phone mode it moves down 135 to y + 80; in tablet
        // mode it is reset onto the booster itself.
        Vector3 pos = this.preLevelPanel.booster_1.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        // z = -10 keeps the circle in front of the booster along the z axis. Every highlight,
        // arrow and text panel in this class uses the same z.
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        // The final scale is 0.9 × 0.84 = 0.756 × dialogsMulty in phone mode, or 0.9 × 0.7 = 0.63
        // × dialogsMulty in tablet mode.
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        // The collider is 300 × 300 × dialogsMulty in local units, so it grows and shrinks with
        // the circle's scale.
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        // Tablet mode drops the upward offset and places the circle directly on the booster; pos
        // is overwritten, so the arrow and text below are placed from the booster too.
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_1.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f*AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        // The circle is shown only after it has been placed and scaled, so it never appears at the
        // previous tutorial's spot.
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        // targetField -1 is the value every step here assigns to a highlight before giving it an
        // actionStep.
        this.tutorialCircle.targetField = -1;
        // This name is a BoxClicked case; from here the circle is armed to advance the tutorial.
        this.tutorialCircle.actionStep = "Tutorial5Step1Action";
        // From now on, clicks on this object pulse the circle through Tutorial5Step1Help.
        this.OnClickAction = "Tutorial5Step1Help";
        // Phone, dialogsMulty = 1, booster at (x, y): pos.y becomes y + 80 − 90 = y − 10. The
        // arrow goes to y + 200 and the text panel to y + 170. In tablet mode pos.y is y − 90,
        // giving the arrow y + 120 and the text y + 90.
        pos.y -= 90f*AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        // Here the text panel sits 200 units left of the circle in tablet mode and 200 units right
        // in phone mode.
        if (this.preLevelPanel.tablet_mode)
        {
            this.textPanel.transform.localPosition = new Vector3(pos.x - 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        }
        else
        {
            this.textPanel.transform.localPosition = new Vector3(pos.x + 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        }
        // Both texts come from TextUtil keys with no format arguments, so each key must exist in
        // the loaded texts.
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_strike_cards", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_strike_cards", new string[0]));
        yield break;
    }

    /// <summary>
    /// Pulses the circle to half its current scale for 0.5 s. If a pulse is still running, its
    /// iTween is destroyed and the saved base scale is put back first. Without that, a click in the
    /// middle of a pulse would record the inflated scale as the new base and the circle would grow
    /// with each click.
    /// </summary>
    private void Tutorial5Step1Help()
    {
        // iTween runs the pulse as a component on the target object, so finding one means an
        // earlier pulse has not finished.
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            // tutorial1BoxesSize is the one field shared by the circle and the boxes. It holds
            // whichever highlight's scale was recorded last.
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
        }
        // On the first click no iTween exists and the field has no saved value yet, so the current
        // scale becomes the base. On later clicks this is the restored base again.
        this.tutorial1BoxesSize = this.tutorialCircle.transform.localScale;
        Hashtable args = new Hashtable();
        // For a circle at scale 0.756, the punch amount is 0.378 per axis. iTween PunchScale
        // swings the scale by that amount and settles back to the starting scale over 0.5 s.
        args.Add("amount", this.tutorialCircle.transform.localScale * 0.5f);
        args.Add("islocal", true);
        args.Add("time", 0.5f);
        iTween.PunchScale(this.tutorialCircle.gameObject, args);
    }

    /// <summary>
    /// Works the same way as Tutorial5Step1Help, but on the boxes highlight over the play button.
    /// It shares tutorial1BoxesSize, so the saved base is switched to the boxes' scale.
    /// </summary>
    private void Tutorial5Step1HelpBox()
    {
        iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
        }
        // This is only safe as a base because the step-1 coroutines restore the circle's scale
        // before handing tutorial1BoxesSize over to the boxes.
        this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;
        Hashtable args = new Hashtable();
        args.Add("amount", this.tutorial1Boxes.transform.localScale * 0.5f);
        args.Add("islocal", true);
        args.Add("time", 0.5f);
        iTween.PunchScale(this.tutorial1Boxes.gameObject, args);
    }

    /// <summary>
    /// Handles the circle click for booster_1. It disarms clicks, waits, ends any pulse, hides the
    /// circle, selects booster index 0, moves the boxes highlight over the play button, and then
    /// arms the boxes with Tutorial5Step2Action. The five other Step1Action coroutines differ only
    /// in the booster id and the next step name.
    /// </summary>
    private IEnumerator Tutorial5Step1Action()
    {
        // Disarming first keeps a second click during the waits from pulsing or advancing the
        // tutorial again.
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        // The 0.2 s pause lets the click play out before the circle is removed.
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        // If a pulse is still running, the circle's scale is restored from the saved base and the
        // code waits 0.1 s more. Hiding it mid-pulse would leave it at an inflated scale the next
        // time it is shown.
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        // The circle stays hidden from here on; only the next StartTutorial call shows it again.
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        // id_int is the booster slot, numbered from 0: booster_1 is 0 and booster_6 is 5, matching
        // the StartTutorial that armed this step. id is the matching AppConfig booster constant.
        ClickSenderEvent cse = new ClickSenderEvent();
        cse.id_int = 0;
        cse.id = AppConfig.BOOST_TAKE_AWAY_CARDS;
        this.preLevelPanel.SelectBooster(cse);

        // With dialogsMulty = 1 and the play button at (x, y), the boxes start at y + 239. Phone
        // mode then moves them to y + 239 − 164 = y + 75; tablet mode puts them on the button
        // itself.
        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        // This scale is kept only in tablet mode. Phone mode replaces it with (1, 0.8, 1) ×
        // dialogsMulty below.
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f)*AppConfig.Instance.dialogsMulty;
        // A 420 × 160 collider gives the boxes a wide, short hit area that matches the button
        // shape, unlike the square 300 × 300 of the circle.
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f)*AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        // As with the circle, tablet mode places the highlight on the element itself, and the
        // arrow follows from the reset pos.
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            // The boxes are placed once before this branch and again inside it; only the last
            // placement and scale in each branch take effect.
            pos.y -= 164f*AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        // The arrow is deactivated while it moves and reactivated after. Phone mode puts it at y +
        // 75 + 90 = y + 165; tablet mode puts it at y + 90 above the button.
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f*AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        // The booster description is hidden once the booster is selected; only the arrow and boxes
        // guide the play step.
        NGUITools.SetActive(this.textPanel.gameObject, false);
        // The boxes stay unarmed for 0.3 s after appearing, so the click that selected the booster
        // cannot also press play.
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        // Clicking the boxes now leads to BoxClicked("Tutorial5Step2Action"), which starts the
        // level.
        this.tutorial1Boxes.actionStep = "Tutorial5Step2Action";
        // From now on, clicks on this object pulse the boxes instead of the hidden circle.
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// The final step for booster_1. Play receives null, and this tutorial object is then
    /// deactivated. Deactivating it stops any coroutine this component still has running.
    /// </summary>
    private void Tutorial5Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Tutorial for booster_2. Its circle leads to Tutorial10Step1Action. Unlike StartTutorial7,
    /// the text panel here goes to the right of the circle in tablet mode as well as in phone mode.
    /// </summary>
    public IEnumerator StartTutorial9()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        // The steps below follow StartTutorial7 with booster_2 in place of booster_1. The same
        // worked offsets apply: the circle at y + 80 in phone mode, and on the booster in tablet
        // mode.
        this.preLevelPanel.booster_2.InitForTutorial();
        Vector3 pos = this.preLevelPanel.booster_2.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_2.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f * AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        this.tutorialCircle.targetField = -1;
        this.tutorialCircle.actionStep = "Tutorial10Step1Action";
        // The circle hint reuses the Tutorial5Step1Help action shared by all six tutorials.
        this.OnClickAction = "Tutorial5Step1Help";
        pos.y -= 90f * AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        // With dialogsMulty = 1 in phone mode, the text sits at (x + 200, y + 170) relative to the
        // booster at (x, y).
        this.textPanel.transform.localPosition = new Vector3(pos.x + 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_joker", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_joker", new string[0]));
        yield break;
    }

    /// <summary>
    /// Circle step for booster_2. It is the same as Tutorial5Step1Action except that it selects
    /// slot 1 with BOOST_EXTRA_JOKER and arms Tutorial10Step2Action.
    /// </summary>
    private IEnumerator Tutorial10Step1Action()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        ClickSenderEvent cse = new ClickSenderEvent();
        // Slot 1 corresponds to booster_2, which StartTutorial9 highlighted.
        cse.id_int = 1;
        cse.id = AppConfig.BOOST_EXTRA_JOKER;
        this.preLevelPanel.SelectBooster(cse);

        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            pos.y -= 164f * AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        NGUITools.SetActive(this.textPanel.gameObject, false);
        // The same 0.3 s guard keeps the selecting click from also reaching the play highlight.
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial10Step2Action";
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// Final step of the booster_2 tutorial: starts the level and hides this panel.
    /// </summary>
    private void Tutorial10Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Tutorial for booster_3. It leads to Tutorial20Step1Action. The text panel is placed to the
    /// left of the circle in both modes.
    /// </summary>
    public IEnumerator StartTutorial13()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        // InitForTutorial is called on booster_3 before its position is read, so the circle is
        // placed relative to wherever the booster is after that call.
        this.preLevelPanel.booster_3.InitForTutorial();
        Vector3 pos = this.preLevelPanel.booster_3.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_3.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f * AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        this.tutorialCircle.targetField = -1;
        this.tutorialCircle.actionStep = "Tutorial20Step1Action";
        this.OnClickAction = "Tutorial5Step1Help";
        pos.y -= 90f * AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        // With dialogsMulty = 1, phone mode puts the text at (x − 200, y + 170) relative to the
        // booster.
        this.textPanel.transform.localPosition = new Vector3(pos.x - 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_show_x_cards", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_show_x_cards", new string[0]));
        yield break;
    }

    /// <summary>
    /// Circle step for booster_3: selects slot 2 with BOOST_SHOW_ALL_CARDS, then arms
    /// Tutorial20Step2Action on the play-button boxes.
    /// </summary>
    private IEnumerator Tutorial20Step1Action()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        ClickSenderEvent cse = new ClickSenderEvent();
        // Slot 2 corresponds to booster_3.
        cse.id_int = 2;
        cse.id = AppConfig.BOOST_SHOW_ALL_CARDS;
        this.preLevelPanel.SelectBooster(cse);

        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            pos.y -= 164f * AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        NGUITools.SetActive(this.textPanel.gameObject, false);
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        // The actionStep name must match a BoxClicked case exactly, or the click is only logged as
        // a parse error.
        this.tutorial1Boxes.actionStep = "Tutorial20Step2Action";
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// Final step of the booster_3 tutorial: starts the level and hides this panel.
    /// </summary>
    private void Tutorial20Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Tutorial for booster_4. It leads to Tutorial54Step1Action. The text panel is placed to the
    /// left of the circle in both modes.
    /// </summary>
    public IEnumerator StartTutorial16()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        this.preLevelPanel.booster_4.InitForTutorial();
        Vector3 pos = this.preLevelPanel.booster_4.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_4.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f * AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        this.tutorialCircle.targetField = -1;
        // This name is the BoxClicked case that starts Tutorial54Step1Action.
        this.tutorialCircle.actionStep = "Tutorial54Step1Action";
        this.OnClickAction = "Tutorial5Step1Help";
        pos.y -= 90f * AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        // Left placement: x − 200 × dialogsMulty, and 180 × dialogsMulty above the already lowered
        // pos.y.
        this.textPanel.transform.localPosition = new Vector3(pos.x - 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_cards", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_cards", new string[0]));
        yield break;
    }

    /// <summary>
    /// Circle step for booster_4: selects slot 3 with BOOST_EXTRA_CARDS, then arms
    /// Tutorial54Step2Action.
    /// </summary>
    private IEnumerator Tutorial54Step1Action()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        ClickSenderEvent cse = new ClickSenderEvent();
        // Slot 3 corresponds to booster_4.
        cse.id_int = 3;
        cse.id = AppConfig.BOOST_EXTRA_CARDS;
        this.preLevelPanel.SelectBooster(cse);

        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            pos.y -= 164f * AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        NGUITools.SetActive(this.textPanel.gameObject, false);
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial54Step2Action";
        // Hint clicks now pulse the boxes. tutorial1BoxesSize still holds the circle's base until
        // the first such click records the boxes' scale.
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// Final step of the booster_4 tutorial: starts the level and hides this panel.
    /// </summary>
    private void Tutorial54Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Tutorial for booster_5. It leads to Tutorial19Step1Action. The text panel is placed to the
    /// left of the circle in both modes.
    /// </summary>
    public IEnumerator StartTutorial19()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        this.preLevelPanel.booster_5.InitForTutorial();
        Vector3 pos = this.preLevelPanel.booster_5.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_5.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f * AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        this.tutorialCircle.targetField = -1;
        // Arms the circle; the matching BoxClicked case starts Tutorial19Step1Action.
        this.tutorialCircle.actionStep = "Tutorial19Step1Action";
        this.OnClickAction = "Tutorial5Step1Help";
        pos.y -= 90f * AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        this.textPanel.transform.localPosition = new Vector3(pos.x - 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_remove_selected_card", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_remove_selected_card", new string[0]));
        yield break;
    }

    /// <summary>
    /// Circle step for booster_5: selects slot 4 with BOOST_ELF, then arms Tutorial19Step2Action.
    /// </summary>
    private IEnumerator Tutorial19Step1Action()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        ClickSenderEvent cse = new ClickSenderEvent();
        // Slot 4 corresponds to booster_5.
        cse.id_int = 4;
        cse.id = AppConfig.BOOST_ELF;
        this.preLevelPanel.SelectBooster(cse);

        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            pos.y -= 164f * AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        NGUITools.SetActive(this.textPanel.gameObject, false);
        // The 0.3 s wait is the only thing separating the selecting click from the play click.
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        this.tutorial1Boxes.actionStep = "Tutorial19Step2Action";
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// Final step of the booster_5 tutorial: starts the level and hides this panel.
    /// </summary>
    private void Tutorial19Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Tutorial for booster_6. It leads to Tutorial42Step1Action. The text panel is placed to the
    /// left of the circle in both modes.
    /// </summary>
    public IEnumerator StartTutorial42()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        this.preLevelPanel.booster_6.InitForTutorial();
        Vector3 pos = this.preLevelPanel.booster_6.transform.localPosition + new Vector3(0f, 190f, 0f) * AppConfig.Instance.dialogsMulty + new Vector3(0f, 25f, 0f) * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorialCircle.transform.localPosition = pos;
        this.tutorialCircle.transform.localScale = new Vector3(0.9f, 0.9f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300f, 300f, 1f) * AppConfig.Instance.dialogsMulty;
        if (this.preLevelPanel.tablet_mode)
        {
            this.tutorialCircle.transform.localScale *= 0.7f;
            pos = this.preLevelPanel.booster_6.transform.localPosition;
            pos.z = -10f;
            this.tutorialCircle.transform.localPosition = pos;
        }
        else
        {
            this.tutorialCircle.transform.localScale *= 0.84f;
            pos.y -= 135f * AppConfig.Instance.dialogsMulty;
            this.tutorialCircle.transform.localPosition = pos;
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        this.tutorialCircle.targetField = -1;
        // Arms the circle; the matching BoxClicked case starts Tutorial42Step1Action.
        this.tutorialCircle.actionStep = "Tutorial42Step1Action";
        this.OnClickAction = "Tutorial5Step1Help";
        pos.y -= 90f * AppConfig.Instance.dialogsMulty;
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 210f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        this.textPanel.transform.localPosition = new Vector3(pos.x - 200f * AppConfig.Instance.dialogsMulty, pos.y + 180f * AppConfig.Instance.dialogsMulty, -10f);
        this.textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_time", new string[0]));
        this.textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_time", new string[0]));
        yield break;
    }

    /// <summary>
    /// Circle step for booster_6: selects slot 5 with BOOST_EXTRA_TIME, then arms
    /// Tutorial42Step2Action.
    /// </summary>
    private IEnumerator Tutorial42Step1Action()
    {
        this.OnClickAction = "none";
        this.tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.2f);
        iTween tw = this.tutorialCircle.gameObject.GetComponent<iTween>();
        if (tw != null)
        {
            UnityEngine.Object.Destroy(tw);
            this.tutorialCircle.transform.localScale = this.tutorial1BoxesSize;
            yield return new WaitForSeconds(0.1f);
        }
        NGUITools.SetActive(this.tutorialCircle.gameObject, false);

        ClickSenderEvent cse = new ClickSenderEvent();
        // Slot 5 corresponds to booster_6, the last booster slot used by these tutorials.
        cse.id_int = 5;
        cse.id = AppConfig.BOOST_EXTRA_TIME;
        this.preLevelPanel.SelectBooster(cse);

        Vector3 pos = this.preLevelPanel.play_btn.transform.localPosition;
        pos.y += 239f * AppConfig.Instance.dialogsMulty;
        pos.z = -10f;
        this.tutorial1Boxes.transform.localPosition = pos;
        this.tutorial1Boxes.transform.localScale = new Vector3(0.85f, 0.7f, 1f) * AppConfig.Instance.dialogsMulty;
        this.tutorial1Boxes.gameObject.GetComponent<BoxCollider>().size = new Vector3(420f, 160f, 1f) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
        if (this.preLevelPanel.tablet_mode)
        {
            pos = this.preLevelPanel.play_btn.transform.localPosition;
            pos.z = -10f;
            this.tutorial1Boxes.transform.localPosition = pos;
        }
        else
        {
            pos.y -= 164f * AppConfig.Instance.dialogsMulty;
            this.tutorial1Boxes.transform.localPosition = pos;
            this.tutorial1Boxes.transform.localScale = new Vector3(1f, 0.8f, 1f) * AppConfig.Instance.dialogsMulty;
        }
        NGUITools.SetActive(this.arrow.gameObject, false);
        this.arrow.localPosition = new Vector3(pos.x, pos.y + 90f * AppConfig.Instance.dialogsMulty, -10f);
        NGUITools.SetActive(this.arrow.gameObject, true);
        NGUITools.SetActive(this.textPanel.gameObject, false);
        yield return new WaitForSeconds(0.3f);
        this.tutorial1Boxes.targetField = -1;
        // Clicking the boxes now leads to BoxClicked("Tutorial42Step2Action"), which starts the
        // level.
        this.tutorial1Boxes.actionStep = "Tutorial42Step2Action";
        this.OnClickAction = "Tutorial5Step1HelpBox";
        yield break;
    }

    /// <summary>
    /// Final step of the booster_6 tutorial: starts the level and hides this panel.
    /// </summary>
    private void Tutorial42Step2Action()
    {
        this.preLevelPanel.Play(null);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Hidden from the Inspector, so it is not set there. Start and every tutorial step read it,
    /// which means it must be assigned before this component starts.
    /// </summary>
    [HideInInspector]
    public PreLevelPuzzle preLevelPanel;

    /// <summary>
    /// Pointer that is moved above the circle and then above the play-button boxes. It is
    /// deactivated while being moved between the two.
    /// </summary>
    public Transform arrow;

    /// <summary>
    /// Shows the booster title and description next to the circle; step 1 hides it.
    /// </summary>
    public TutorialTextPanelManager textPanel;

    public UISprite background;

    /// <summary>
    /// First highlight, placed over the booster. It is scaled and punched, and its actionStep picks
    /// the BoxClicked case for step 1.
    /// </summary>
    public TutorialCircleManager tutorialCircle;

    /// <summary>
    /// Second highlight, placed over the play button. Its actionStep picks the BoxClicked case that
    /// starts the level.
    /// </summary>
    public TutorialBoxesManager tutorial1Boxes;

    /// <summary>
    /// Base scale saved before a pulse and restored when a pulse is cut short. It is shared by the
    /// circle and the boxes, so it holds whichever one pulsed most recently.
    /// </summary>
    private Vector3 tutorial1BoxesSize;

    /// <summary>
    /// Current click mode for OnClick: "none", "close", or one of the two hint actions. Each step
    /// changes it to switch what a click on this object does.
    /// </summary>
    private string OnClickAction;
}
