/*
 * Moves a horizontal row of elements in response to touch drags or scripted steps, and shrinks
 * each element as it moves away from x = 0. Presses on the container's collider (OnPress) or on
 * any element's ClickSender (hooked up by Init) start and stop dragging. While dragging, Update
 * shifts every element by the finger's horizontal movement since the last applied frame. The shift
 * is clamped so the first element stops at 0 when moving right and the last element stops at 0
 * when moving left. AddScroll fakes a one-frame drag by offsetting the remembered touch position.
 * Init must run after carousel_elements is filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Carousel : MonoBehaviour
{
    /// <summary>
    /// Scale of an element at x = 0; scale drops linearly with distance from the centre.
    /// </summary>
    public float max_scale = 1.2f;

    public List<GameObject> carousel_elements;
    public List<int> element_positions;

    private float _start_x;
    private float _prev_x;
    private float _fin_x;
    /// <summary>
    /// removeDrag marks a drag started by AddScroll, which ends after a single Update.
    /// </summary>
    private bool _drag_me, removeDrag;
    private float _pressed_time;

    private int _division;

    private void Start()
    {
        _drag_me = false;
        _division = 100;

        BoxCollider col = gameObject.GetComponent<BoxCollider>();
        // Sizing the collider to the screen lets presses anywhere on it reach OnPress.
        col.size = new Vector3(Screen.width, Screen.height, 1);
    }

    public void Init()
    {
        for (int i = 0; i < carousel_elements.Count; i++)
        {
            ClickSender card = carousel_elements[i].GetComponent<ClickSender>();
            card.Press += OnCardPress;
        }
    }

    public void AddScroll(int direction)
    {
        _drag_me = true;
        removeDrag = true;
        _pressed_time = 0.5f;
        // With the touch unchanged, the next Update sees diff_x = -160 * direction * dialogsMulty,
        // so direction 1 shifts elements left by one step and -1 shifts them right.
        _prev_x = UICamera.lastTouchPosition.x + (160 * direction * AppConfig.Instance.dialogsMulty);

    }

    private void Update()
    {
        if (_drag_me)
        {
            _pressed_time += Time.deltaTime;

            float cur_x = UICamera.lastTouchPosition.x;

            int diff_x = Mathf.FloorToInt(cur_x - _prev_x);
            int i;

            // Rightward moves apply only while the first element is left of 0; for example, first
            // at -30 with diff 50 is cut to 30, landing it exactly on 0.
            if (carousel_elements[0].transform.localPosition.x < 0 && diff_x > 0)
            {
                if (carousel_elements[0].transform.localPosition.x + diff_x > 0)
                {
                    diff_x = (int) Mathf.Abs(carousel_elements[0].transform.localPosition.x);
                }
                for (i = 0; i < carousel_elements.Count; i++)
                {
                    GameObject card = carousel_elements[i];

                    Vector3 pos = card.transform.localPosition;
                    pos.x += diff_x;
                    card.transform.localPosition = pos;

                    // max_x spans six card slots, so with max_scale 1.2 an element six slots from
                    // centre gets scale 0.2.
                    float max_x = 6 * (AppConfig.Instance.card_width * max_scale + 5);
                    Vector3 scale = card.transform.localScale;
                    scale.x = max_scale - Mathf.Abs(pos.x / max_x);
                    scale.y = scale.x;

                    card.transform.localScale = scale;
                }
                // _prev_x advances only when a move was applied; a blocked frame keeps measuring
                // from the last applied position.
                _prev_x = cur_x;
            }
            else if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x > 0 && diff_x < 0)
            {
                if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x + diff_x < 0)
                {
                    diff_x = (int) carousel_elements[carousel_elements.Count - 1].transform.localPosition.x * -1;
                }              
                for (i = 0; i < carousel_elements.Count; i++)
                {
                    GameObject card = carousel_elements[i];

                    Vector3 pos = card.transform.localPosition;
                    pos.x += diff_x;
                    card.transform.localPosition = pos;

                    float max_x = 6 * (AppConfig.Instance.card_width * max_scale + 5);
                    Vector3 scale = card.transform.localScale;
                    scale.x = max_scale - Mathf.Abs(pos.x / max_x);
                    scale.y = scale.x;

                    card.transform.localScale = scale;
                }
                _prev_x = cur_x;
            }

            // A scripted scroll lasts exactly this one frame.
            if (removeDrag)
            {
                removeDrag = false;
                _drag_me = false;
            }
        }
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            // press down
            _drag_me = true;
            _start_x = UICamera.lastTouchPosition.x;
            _prev_x = _start_x;

            return;
        }

        // press up
        _fin_x = UICamera.lastTouchPosition.x;
        _drag_me = false;
    }

    /// <summary>
    /// Same handling as OnPress for presses that land on an element; bool_var carries the down or
    /// up state.
    /// </summary>
    private void OnCardPress(ClickSenderEvent cse)
    {
        if (cse.bool_var)
        {
            // press down
            _drag_me = true;
            _start_x = UICamera.lastTouchPosition.x;
            _prev_x = _start_x;

            return;
        }

        // press up
        _fin_x = UICamera.lastTouchPosition.x;
        _drag_me = false;
    }

    /// <summary>
    /// Turns the last movement into a fling: the distance is scaled by MOD / _pressed_time, so
    /// shorter presses travel further; for example, diff 20 after 0.5 s moves 20 * 4 / 0.5 = 160.
    /// </summary>
    private void CreateTween()
    {
        int diff_x = Mathf.FloorToInt(_fin_x - _prev_x);

        int i;
        GameObject card;
        Vector3 pos;

        const int MOD = 4;

        card = carousel_elements[0];
        pos = card.transform.localPosition;
        pos.x += diff_x * MOD / _pressed_time;
        if (diff_x > 0 && pos.x >= 0)
        {
            // Back-computes diff_x so that, once it is scaled by MOD / _pressed_time again, the
            // edge element lands near 0.
            diff_x = Mathf.FloorToInt((0 - card.transform.localPosition.x) * _pressed_time / MOD);
        }
        card = carousel_elements[carousel_elements.Count - 1];
        pos = card.transform.localPosition;
        pos.x += diff_x * MOD / _pressed_time;
        if (diff_x < 0 && pos.x <= 0)
        {
            diff_x = Mathf.FloorToInt((0 - card.transform.localPosition.x) * _pressed_time / MOD);
        }

        for (i = 0; i < carousel_elements.Count; i++)
        {   
            card = carousel_elements[i];
            pos = card.transform.localPosition;
            pos.x += diff_x * MOD / _pressed_time;
                
            TweenPosition tween_pos = TweenPosition.Begin(card, 0.5f, pos);
            card.transform.localPosition = pos;
        }
        _pressed_time = 0;        
    }
}
