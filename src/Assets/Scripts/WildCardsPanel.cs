/*
 * Provides an in-game overlay for choosing a wild card. Start builds one card per
 * AppConfig.WILD_CARDS entry inside a Carousel, one slot apart with index 6 at x = 0, and blacks
 * out cards that are out of stock. DressMe pauses the level timer and, after the frame ends,
 * refreshes each card's stock state and click handler. Choosing a card passes it to
 * Game.WildCardUsed, resumes the timer, decrements the item's quantity and hides the panel; the
 * close button resumes and hides without using a card. The side buttons step the carousel through
 * AddScroll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WildCardsPanel : MonoBehaviour
{

    public delegate void SendEvent(GameEventArgs event_data);
    public event SendEvent WildCardUsed;

    public GameObject game_go, hud_game_go;

    public GameObject close_btn_go, left_btn_go, right_btn_go;
    public GameObject card_cont_pf;

    public GameObject wild_cards_container;
    /// <summary>
    /// Cards are keyed by item name; _items maps each Card back to its WILD_CARDS id so its
    /// quantity can be found.
    /// </summary>
    private Dictionary<string, GameObject>  _wild_cards;
    private Dictionary<Card, string> _items;
    private bool _locked;
    private Game game;

    private Carousel _carousel;

    private float max_scale = 1.2f;
    private void Start()
    {
        ClickSender click_sender;
        click_sender = close_btn_go.GetComponent<ClickSender>();
        click_sender.DoubleHitArea();
        click_sender.MouseClick += CloseMe;

        click_sender = left_btn_go.GetComponent<ClickSender>();
        click_sender.DoubleHitArea();
        click_sender.MouseClick += SlideLeft;

        click_sender = right_btn_go.GetComponent<ClickSender>();
        click_sender.DoubleHitArea();
        click_sender.MouseClick += SlideRight;

        _wild_cards = new Dictionary<string, GameObject>();
        _items = new Dictionary<Card, string>();

        _carousel = wild_cards_container.GetComponent<Carousel>();
        _carousel.carousel_elements = new List<GameObject>();
        _carousel.element_positions = new List<int>(new int[] { -425, -385, -335, -270, -190, -100, 0, 100, 190, 270, 335, 385, 425});
        // The list is still empty here, so card press hooks come from the second Init after the
        // loop.
        _carousel.Init();

        for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
        {
            ItemVO item =  AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];

            GameObject prefab_card_cont = NGUITools.AddChild(wild_cards_container.gameObject, card_cont_pf);

            // With card_width 100 a slot is 100 * 1.2 + 5 = 125, so i = 0 sits at -750 and i = 6
            // at 0; scale uses Carousel's formula, giving 0.2 at i = 0.
            float x = (-6 + i) * (AppConfig.Instance.card_width * max_scale + 5);
            float max_x = 6 * (AppConfig.Instance.card_width * max_scale + 5);
            Vector3 scale = prefab_card_cont.transform.localScale;
            scale.x = max_scale - Mathf.Abs(x / max_x);
            scale.y = scale.x;

            prefab_card_cont.transform.localPosition = new Vector3(x, -AppConfig.Instance.card_height / 2f, -30);
            prefab_card_cont.transform.localScale = scale;
            // Dictionary.Add throws if two wild cards share an item name.
            _wild_cards.Add(item.name, prefab_card_cont);            

            Card card = prefab_card_cont.GetComponent<Card>();
            card.killed = false;
            card.AddCardFace(AppConfig.Instance.CardValue(i));
            card.WildMode(true);
            card.ApplyColor(3);
            card.ShowFace(true, false, false);
            
            // Cards with no stock are shown blacked out.
            if (item.quantity > 0)
            {
                card.BlackMe(false);
            }   else   {
                card.BlackMe(true);
            }                               
                      
            _items.Add(card, AppConfig.WILD_CARDS[i]);

            _carousel.carousel_elements.Add(prefab_card_cont);
            card.SetDepth(5);
        }
        _carousel.Init();
        StartCoroutine(InitPositions());
    }

    private IEnumerator InitPositions()
    {
        yield return new WaitForEndOfFrame();

        Vector3 pos = close_btn_go.transform.localPosition;
        // Screen pixels times pixelSize give UI units; the close button sits 40 * dialogsMulty in
        // from the top-right corner.
        pos.x = Screen.width / 2 * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty;
        pos.y = Screen.height / 2 * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty;
        close_btn_go.transform.localPosition = pos;
        pos = close_btn_go.GetComponent<BoxCollider>().center;
        pos.z = -1;
        close_btn_go.GetComponent<BoxCollider>().center = pos;

        pos = left_btn_go.transform.localPosition;
        pos.x = -Screen.width / 2 * AppConfig.Instance.pixelSize + 40 * AppConfig.Instance.dialogsMulty;
        pos.y = 0;
        left_btn_go.transform.localPosition = pos;
        // Doubles the current scale; this runs once, from Start.
        left_btn_go.transform.localScale *= 2f;

        pos = right_btn_go.transform.localPosition;
        pos.x = Screen.width / 2 * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty;
        pos.y = 0;
        right_btn_go.transform.localPosition = pos;
        right_btn_go.transform.localScale *= 2f;
    }
    public void DressMe()
    {
        game = game_go.GetComponent<Game>();
        // The level timer stays paused until CardClicked or CloseMe resumes it.
        game._level_time_cs.Pause();
        StartCoroutine(DressMeIE());
    }

    private IEnumerator DressMeIE()
    {
        yield return new WaitForEndOfFrame();

        if (_wild_cards != null)
        {
            for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
            {

                ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
                Card card = _wild_cards[item.name].GetComponent<Card>();

                if (item.quantity > 0)
                {
                    card.BlackMe(false);
                    ClickSender click_sender = card.gameObject.GetComponent<ClickSender>();
                    // Storing the card on the click event tells CardClicked which card was chosen.
                    click_sender.click_sender_event.card = card;
                    // Removing before adding keeps repeated DressMe calls from subscribing the
                    // handler twice.
                    click_sender.MouseClick -= CardClicked;
                    click_sender.MouseClick += CardClicked;
                }
                else
                {
                    card.BlackMe(true);
                }
            }
        }
    }

    private void CardClicked(ClickSenderEvent cse)
    {
        Card card = cse.card;
        ClickSender click_sender = card.GetComponent<ClickSender>();
        // Detaching prevents a second use; DressMe re-attaches it next time if stock remains.
        click_sender.MouseClick -= CardClicked;
        ItemVO item = AppModel.Instance.items_library[_items[card]];

        Game game = game_go.GetComponent<Game>();
        game.WildCardUsed(card);
        game._level_time_cs.Resume();
        // When this reaches 0, the next DressMe blacks the card out and leaves it unsubscribed.
        item.quantity--;
        NGUITools.SetActive(this.gameObject, false);
    }

    private void CardClickedOLD(Card c)
    {
        ItemVO item = AppModel.Instance.items_library[_items[c]];

        Game game = game_go.GetComponent<Game>();
        game.WildCardUsed(c);
        item.quantity--;
        NGUITools.SetActive(this.gameObject, false);
    }

    private void CloseMe(ClickSenderEvent cse)
    {
        Game game = game_go.GetComponent<Game>();
        game._level_time_cs.Resume();
        NGUITools.SetActive(this.gameObject, false);
    }

    private void SlideLeft(ClickSenderEvent cse)
    {
        // Direction -1 makes Carousel shift its elements right, bringing left-hand cards toward
        // the centre.
        _carousel.AddScroll(-1);
    }

    private void SlideRight(ClickSenderEvent cse)
    {
        _carousel.AddScroll(1);
    }
}
