/*
 * Deals a card layout onto the table and runs the effects that change cards after the deal:
 * clearing wax, infection, sand, ice, wood and cobwebs, showing or hiding cards, and flying
 * boosters onto cards. BuildMePuzzle fills the TableCardsContainer, wires each card's MouseOver to
 * the CardSelected event and seeds the per-obstacle counters. ShowCardsAnimation is meant to run
 * after that; it pauses the level and staggers the card animations. OnAnimFinished,
 * WaitForTutorial and AddCardBoosters then follow on timers and unpause the level. Most effects
 * spawn an NGUI child object, tween it, and finish the work in a tween callback that reads the
 * cards stored on that object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TableWithCards : MonoBehaviour {
    /// <summary>
    /// Raised through SelectedCard, which every card dealt by BuildMePuzzleDel feeds from its
    /// MouseOver event, so listeners get one call per card hover or click without subscribing to
    /// each card.
    /// </summary>
    public delegate void SendEvent (Card this_card);
    public event SendEvent CardSelected;

    // refs
    public GameObject table_cards_container;
    /// <summary>
    /// Prefabs spawned as children of this object: the cure_*_cont_pf objects run the first phase
    /// of a cure and the *_anim_cont_pf objects run the second phase. show_cards_pf is the flyer
    /// used for uncovering, covering and boosters.
    /// </summary>
    public GameObject card_cont_pf;
    public GameObject cure_wax_anim_cont_pf;
    public GameObject cure_infected_cont_pf;
    public GameObject cure_infected_anim_cont_pf;
    public GameObject cure_sand_cont_pf;
    public GameObject cure_sand_anim_cont_pf;
    public GameObject cure_ice_cont_pf;
    public GameObject cure_ice_anim_cont_pf;
    public GameObject show_cards_anim_pf;
    public GameObject show_cards_pf;
    public GameObject cure_wood_pf;
    public GameObject i_b_controller_go;
    public GameObject hud_game;
    /// <summary>
    /// min_depth is pushed into the container when a layout is built. max_depth is overwritten with
    /// the container's value at the end of the build, so values set in the inspector for max_depth
    /// do not last past a build.
    /// </summary>
    public int min_depth;
    public int max_depth;

    // vars
    [HideInInspector]
    public TableCardsContainer _tcc_cs;
    /// <summary>
    /// Counters for obstacles still in play, seeded from the container's lists at build time.
    /// Several Active_* properties below read the lists directly and only write these fields.
    /// </summary>
    private List<CardProperties> _cards_properties;
    private bool _start_animation_finished = false;
    int _cards_quantity = 5;
	int _active_cobweb_cards_quantity = 0;
	int _active_ice_cards_quantity = 0;
	int _active_infected_cards_quantity = 0;
	int _active_sand_cards_quantity = 0;
	int _active_wax_cards_quantity = 0;
    // hud
    HUDGame _hud_game;
    [HideInInspector]
    public PopUpsControllerGame _pop_ups_controller;

    /// <summary>
    /// Horizontal centre used for the sand and ice effects. It is only ever set to 0 in the shown
    /// code.
    /// </summary>
    int _cure_center_x = 0;

    void Start(){
        // Run as a coroutine so the screen size is read after the first frame has ended.
        StartCoroutine(InitSize());
    }
    IEnumerator InitSize(){
        yield return new WaitForEndOfFrame();
        int _width = Screen.width;
        int _height = Screen.height;
        // A ratio of 1.4 or less counts as a narrow screen and the table shrinks by 5%. For
        // example, 1024x768 gives 1.33 and is scaled, while 1920x1080 gives 1.78 and is left as
        // is. The scaling multiplies the current scale, so each call to Start shrinks the table
        // again.
        float _ratio = (float)_width/(float)_height;
        if (_ratio <= 1.4f){
            transform.localScale *= 0.95f;
        }
    }

    public void BuildMePuzzle(string[] faces, TaskInfo task_info, bool wild_cards_on){
        // Building is deferred through a coroutine. Anything read right after this call, such as
        // _tcc_cs or the counters, is not ready until about 0.07 s later.
        StartCoroutine(BuildMePuzzleDel(faces,task_info,wild_cards_on));
    }
    IEnumerator BuildMePuzzleDel(string[] faces, TaskInfo task_info, bool wild_cards_on){
        yield return new WaitForSeconds(0.07f);

        // Reset so that the next ShowCardsAnimation plays the full staggered deal for the new
        // layout.
        _start_animation_finished = false;

        _cure_center_x = 0;
        _cards_quantity = faces.Length;
        _tcc_cs = table_cards_container.GetComponent<TableCardsContainer>();
        _tcc_cs.min_depth = min_depth;
        _tcc_cs.task_info = task_info;
        // Blitz levels call AddCards twice; the second call adds the column cards that have no
        // puzzle cards above them.
        _tcc_cs.AddCards(LevelModel.Instance.level.cards, faces, card_cont_pf, wild_cards_on);
        if (LevelModel.Instance.level.mode == "blitz") _tcc_cs.AddCards(faces, card_cont_pf); // the columns (no puzzle cards above)

        // actions
        for (int i = 0; i < _cards_quantity; i++) {
            Card temp_card = _tcc_cs.GetCard(i);
            temp_card.table = this;
            temp_card.name = "card_" + i;
            temp_card.MouseOver += new Card.SendClick(SelectedCard);
        }

        _hud_game = hud_game.GetComponent<HUDGame>();
        // The HUD is told how many of each obstacle the new layout has, so that it can offer the
        // matching cures.
        _hud_game.SetCures(_tcc_cs.cobweb_cards.Count, _tcc_cs.ice_cards.Count, _tcc_cs.infected_cards.Count, _tcc_cs.sand_cards.Count, _tcc_cs.wax_cards.Count, _tcc_cs.wood_cards.Count);

        _pop_ups_controller = _hud_game.pop_ups_controller.GetComponent<PopUpsControllerGame>();

        // Active counters start equal to the container list sizes. The cure methods and property
        // setters lower them later.
        _active_cobweb_cards_quantity = _tcc_cs.cobweb_cards.Count;
        _active_ice_cards_quantity = _tcc_cs.ice_cards.Count;
        _active_infected_cards_quantity = _tcc_cs.infected_cards.Count;
        _active_sand_cards_quantity = _tcc_cs.sand_cards.Count;
        _active_wax_cards_quantity = _tcc_cs.wax_cards.Count;

        // Copied back so callers see the deepest layer the container reached while placing cards.
        max_depth = _tcc_cs.max_depth;
    }

    // Do main animation here
    public IEnumerator ShowCardsAnimation(){
        // The level stays paused from here until WaitForTutorial finishes, about 1.2 s after
        // OnAnimFinished fires. Input and timers that respect the pause are blocked for the whole
        // deal.
        LevelModel.Instance.PauseLevel(true);
        yield return new WaitForSeconds(0.1f);
        // invoke_delay starts at one card's animation length and grows by the last card's start
        // offset, so OnAnimFinished fires when the last card has finished. When the deal already
        // ran for this layout, only the single-card length is waited.
        float invoke_delay = AppConfig.Instance.Start_single_card_animation_duration;
        if (!_start_animation_finished) {
            // The table animation time minus one card's animation is spread evenly over the cards.
            // Example: 2.0 s table, 0.5 s card and 10 cards give delay 0.15. Card 9 starts at 1.35
            // s, so OnAnimFinished fires at 0.5 + 1.35 = 1.85 s.
            float delay = (AppConfig.Instance.Start_table_animation_duration - AppConfig.Instance.Start_single_card_animation_duration) / _tcc_cs.CardsQuantity();
            for (int i = 0; i < _cards_quantity; i++) {
                if (i == _cards_quantity - 1) {
                    _tcc_cs.GetCard(i).StartAnimation(delay * i, true);
                    invoke_delay += delay * i;
                } else {
                    _tcc_cs.GetCard(i).StartAnimation(delay * i, false);
                    // A deal sound plays for every third card (indices 0, 3, 6 and so on), timed
                    // to that card's start. The last card never triggers one because it takes the
                    // other branch.
                    if (i % 3 == 0) {
                        Invoke("PlayDealSound", delay*i);
                    }
                }
            }
        }
        // Invoke finds methods by name, so renaming OnAnimFinished, PlayDealSound or
        // AddCardBoosters would silently stop these timed calls.
        Invoke("OnAnimFinished", invoke_delay);
    }
    void OnAnimFinished(){
        _start_animation_finished = true;
        // Blitz levels wait for the dealt cards to land before checking the time line. Other modes
        // highlight matches at once.
        if (LevelModel.Instance.level.mode == "blitz") {
            StartCoroutine(WaitForAllCards());
        }else{
            _hud_game.game.HighlightMatchedCards();
        }
        StartCoroutine(WaitForTutorial());
        _hud_game.game.CheckHightLights();

        // Boosters are added 2 s after the deal finishes, which is after the tutorial coroutine
        // has unpaused the level at about 1.2 s.
        Invoke("AddCardBoosters",2.0f);
    }
    void AddCardBoosters(){
        // Boosters on cards are requested before the boosters tied to tasks.
        _hud_game.game.AddCardBoosters();

        _hud_game.game.AddBoostersAfterTasks();
    }
    IEnumerator WaitForTutorial () {

        // The 1 s wait lets the deal settle before a tutorial panel for the matching level number
        // is opened. Any other level number skips straight to the unpause.
        yield return new WaitForSeconds (1.0f);

        if (LevelModel.Instance.level.number == 2) {
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial7());
        } else if (LevelModel.Instance.level.number == 22){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial22());
        } else if (LevelModel.Instance.level.number == 32){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial32());
        } else if (LevelModel.Instance.level.number == 52){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial52());
        } else if (LevelModel.Instance.level.number == 62){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial62());
        } else if (LevelModel.Instance.level.number == 72){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial72());
        } else if (LevelModel.Instance.level.number == 92){
            NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
            _hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
            StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial92());
        }

        // A short extra wait after the tutorial is started, then the pause set in
        // ShowCardsAnimation is released for every level.
        yield return new WaitForSeconds(0.2f);

        LevelModel.Instance.PauseLevel(false);
    }
    IEnumerator WaitForAllCards() {
        // A fixed 3 s wait is used as the time for the dealt cards to land in blitz mode, rather
        // than a signal from the cards.
        yield return new WaitForSeconds(3f);

        CheckTimeLine(); // the dealt cards have landed
        _hud_game.game.Tut_Blitz();
    }
    
    void PlayDealSound() {
        // Every sound in this class checks the popup controller's AudioSource first, so a missing
        // source skips the sound and leaves the game logic running.
        if (_pop_ups_controller.Audio_Source != null) {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
        }
    }
    void SelectedCard(Card selected_card){
        // The null check skips the call when no listener is subscribed to CardSelected.
        if (CardSelected != null) {
            CardSelected(selected_card);
        }
    }

    public void UncoverNextCard(int card_id){
        Card c = _tcc_cs.GetCard(card_id);
        c.UncoverCard();
    }
    public void AddCoveringCard(int card_id){
        Card c = _tcc_cs.GetCard(card_id);
        // AddCoveringCard returns how many covering cards the card now has. A card that started
        // face up keeps its face visible even when covered.
        int no = c.AddCoveringCard();
        if(no > 0 && !c.initially_face_visible){
            // covering cards was added
            // cover it up
            c.ShowFace(false,false,false);  // show face not visible
        }
    }

    public void ReinitCard(GameObject cardgo){
    }

    IEnumerator ReinitCardDo(GameObject cardgo){
        NGUITools.SetActive(cardgo, false);
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(cardgo, true);
    }

    public bool CheckGameOver(){
        // Game-over rules are held in the container; this is a pass-through.
        return _tcc_cs.CheckGameOver();
    }

    #region wax cure
    /// <summary>
    /// Counts every index still in the wax list, including killed cards, so it can be higher than
    /// the number CureWax can still cure.
    /// </summary>
    public int GetWaxCardsCount(){
        return _tcc_cs.wax_cards.Count;
    }
    public int CureWax(){
        // Cures one wax card: the deepest card that is not killed. The list is scanned from the
        // end, candidates store indices into wax_cards, and max_ind indexes into candidates. With
        // depths [3,5,5], index 2 is met first with depth 5, and index 1 does not beat it, so the
        // equal-depth card with the higher index wins. Returns 0 when no live wax card is left,
        // even if killed entries remain in the list.
        List<int> c_w_c_candidates = new List<int>();
        Card c_w_c;
        int max_depth = -1;
        int max_ind = -1;
        for (int i = _tcc_cs.wax_cards.Count-1; i >=0; i--) {
            c_w_c = _tcc_cs.GetCard(_tcc_cs.wax_cards[i]);
            if (!c_w_c.killed) {
                c_w_c_candidates.Add(i);
                
                if (c_w_c.depth > max_depth) {
                    max_depth = c_w_c.depth;
                    max_ind = c_w_c_candidates.Count - 1;
                }
            }
        }

        if (max_ind == -1){
            return 0;
        }

        c_w_c = _tcc_cs.GetCard(_tcc_cs.wax_cards[c_w_c_candidates[max_ind]]);
        // The index is removed before the card is cured, so a card whose CureWax throws still
        // leaves the list and is not picked again.
        _tcc_cs.wax_cards.RemoveRange(c_w_c_candidates[max_ind],1);

        try {
            c_w_c.CureWax();
            if (_pop_ups_controller.Audio_Source != null) {
                _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));
            }
        } catch (Exception exc) {
            // Cure errors are reported to stats instead of thrown, so the counter update and
            // cleanup below still run.
            AppModel.Instance.SendStats_error("TableWithCards", "[TableWithCards] [OnFinishedCureWax] c.CureWax() error [" + exc.Message+"]");
        }

        // The decrement reads the getter (the list count) and passes that count minus one to the
        // setter. The setter stores it and turns off the HUD wax cure when the list is empty.
        Active_wax_cards_quantity--;

        // When the last wax card is gone, every card's wax-cure state is turned off.
        if(_tcc_cs.wax_cards.Count < 1){
            for(int i=0; i<_tcc_cs.CardsQuantity(); i++){
                _tcc_cs.GetCard(i).TurnWaxCure(false);
            }
        }


        return _tcc_cs.wax_cards.Count;
    }
    /// <summary>
    /// Tween callback for a wax-cure animation. It unsubscribes first so a replayed tween does not
    /// cure twice. The card comes from the WaxCureAnim on the tweened object.
    /// </summary>
    public virtual void OnFinishedCureWax(UITweener tween){
        if (tween != null) {
            tween.onFinished -= OnFinishedCureWax;
            Card c = tween.gameObject.GetComponent<WaxCureAnim>().card_to_cure;
            try{
                c.CureWax();
                if (_pop_ups_controller.Audio_Source != null) {
                    _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));
                }
            }catch(Exception exc){
                AppModel.Instance.SendStats_error("TableWithCards","[TableWithCards] [OnFinishedCureWax] c.CureWax() error [" + exc.Message+"]");
            }
            Active_wax_cards_quantity--;
        }
    }
    #endregion

    #region infected cure
    public int GetInfectedCardsCount(){
        return _tcc_cs.infected_cards.Count;
    }
    /// <summary>
    /// Cures all infection at once. Live infected cards are gathered, the container's list is
    /// emptied, and two effect objects are spawned. The second object gets the card list and a
    /// reference to the first through banana.
    /// </summary>
    public void CureAllInfected(){
        // get all infected cards
        List<Card> temp_inf_list = new List<Card>();
        Card _c = null;
        for (int i = _tcc_cs.infected_cards.Count-1; i >= 0; i--) {
            _c = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
            if (!_c.killed) {
                temp_inf_list.Add(_c);
            }
        }
        // remove all infected cards from table cards container
        _tcc_cs.infected_cards = new List<int>();
        
        // cure 1st party
        GameObject _c_w = NGUITools.AddChild(gameObject, cure_infected_cont_pf);
        // Effect positions are given in dialog units and scaled by dialogsMulty, like the other
        // cure effects.
        _c_w.transform.localPosition = new Vector3(0f, 70f, -10f) * AppConfig.Instance.dialogsMulty;
        InfectedCure _i_c = _c_w.GetComponent<InfectedCure>();
        UISprite _o_p1 = _i_c.infected_cure_pf.GetComponent<UISprite>();
        _o_p1.MakePixelPerfect();
        _o_p1.depth = _tcc_cs.max_depth;
        
        // cure 2nd party
        GameObject _c_w_2 = NGUITools.AddChild(gameObject, cure_infected_anim_cont_pf);
        _c_w_2.transform.localPosition = new Vector3(-340f, 400f, -30f) * AppConfig.Instance.dialogsMulty;
        InfectedCureAnim _c_w_2_c = _c_w_2.GetComponent<InfectedCureAnim>();
        _c_w_2_c.infected_cards = temp_inf_list;
        _c_w_2_c.banana = _c_w;

        // Setting the count to 0 goes through the setter. The list is now empty, so the HUD
        // infected cure is turned off.
        Active_infected_cards_quantity = 0;

        // Always true here because the list was just replaced, so every card's infected-cure state
        // is turned off.
        if (_tcc_cs.infected_cards.Count < 1) {
            for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
                _tcc_cs.GetCard(i).TurnInfectedCure(false);
            }
        }
    }
    /// <summary>
    /// Cures one infected card and returns how many indices remain. Scanning from the end puts the
    /// live card with the highest list index at candidates[0], and that card is the one cured. With
    /// a clicked card, a two-phase animation flies from the click. Without one, only the second
    /// phase plays and the counter drops to 0.
    /// </summary>
    public int CureInfected(Card clicked_card){
        List<int> c_w_i_candidates = new List<int>();
        Card c_w_i;
        for (int i = _tcc_cs.infected_cards.Count-1; i >=0; i--) {
            c_w_i = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
            if (!c_w_i.killed) {
                c_w_i_candidates.Add(i);
            }
        }

        if (c_w_i_candidates.Count < 1){
            return 0;
        }

        c_w_i = _tcc_cs.GetCard(_tcc_cs.infected_cards[c_w_i_candidates[0]]);
        _tcc_cs.infected_cards.RemoveRange(c_w_i_candidates[0],1);

        if (clicked_card != null) {
            // cure 1st party
            GameObject _c_w = NGUITools.AddChild(gameObject, cure_infected_cont_pf);
            InfectedCure _c = _c_w.GetComponent<InfectedCure>();
            _c.card_to_cure = c_w_i;
            UISprite _o_p1 = _c.infected_cure_pf.GetComponent<UISprite>();
            _o_p1.MakePixelPerfect();
            _o_p1.depth = _tcc_cs.max_depth;
            TweenPosition _p_1 = _c_w.GetComponent<TweenPosition>();
            if (_p_1 != null) {
                _p_1.duration = 0.5f;
                _p_1.method = UITweener.Method.EaseIn;
                // The flyer starts slightly left of and above the clicked card (offsets -35 and
                // +50, scaled by dialogsMulty). It eases in over 0.5 s to the same point where
                // CureAllInfected places its first effect.
                _p_1.from = new Vector3(clicked_card.iks - 35f * AppConfig.Instance.dialogsMulty, clicked_card.igrek + 50f * AppConfig.Instance.dialogsMulty, -10f);
                _p_1.to = new Vector3(0f,70f,-10f) * AppConfig.Instance.dialogsMulty;
                _p_1.onFinished += OnFinishedCureInfected;
                // Reset rewinds the tween so reused prefab settings play from the start; enabling
                // it starts playback.
                _p_1.Reset();
                _p_1.enabled = true;
            } else {
                OnFinishedCureInfected(_p_1);
            }

            Active_infected_cards_quantity--;
        } else {
            CureInfectedCardAnim(c_w_i);
            // The counter is set to 0 rather than lowered by one, and through the setter the HUD
            // cure is turned off only when the list is empty.
            Active_infected_cards_quantity = 0;

        }

        if (_tcc_cs.infected_cards.Count < 1) {
            for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
                _tcc_cs.GetCard(i).TurnInfectedCure(false);
            }
        }

        return _tcc_cs.infected_cards.Count;
    }

    /// <summary>
    /// Second phase of a single infected cure. The card to cure is taken from the first-phase
    /// object, and that object is passed along through banana.
    /// </summary>
    public virtual void OnFinishedCureInfected(UITweener tween){
        if (tween != null) {
            tween.onFinished -= OnFinishedCureInfected;
            // cure 2nd party
            GameObject _c_w_2 = NGUITools.AddChild(gameObject, cure_infected_anim_cont_pf);
            InfectedCureAnim _c_w_2_c = _c_w_2.GetComponent<InfectedCureAnim>();
            _c_w_2.transform.localPosition = new Vector3(-340f, 400f, -30f) * AppConfig.Instance.dialogsMulty;
            _c_w_2_c.card_to_cure = tween.gameObject.GetComponent<InfectedCure>().card_to_cure;
            _c_w_2_c.banana = tween.gameObject;
        }
    }
    /// <summary>
    /// Plays only the second-phase animation for one card, with the infected-cure sound.
    /// </summary>
    public void CureInfectedCardAnim(Card c){
        GameObject _c_w = NGUITools.AddChild(gameObject, cure_infected_anim_cont_pf);
        InfectedCureAnim _c = _c_w.GetComponent<InfectedCureAnim>();
        _c.card_to_cure = c;
        if (_pop_ups_controller.Audio_Source != null) {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("infected-cure"));
        }
    }
    #endregion

    #region sand cure
    // return n of sand cards
    public int GetSandCardsCount(){
        // Index count from the container; CureSand does not remove entries from this list.
        return _tcc_cs.sand_cards.Count;
    }
    public void CureSand(Card clicked_card){
        // The effect's y is the negated local y of the table, which shifts it opposite to the
        // table's own vertical offset, and x is the shared cure centre.
        GameObject _c_w = NGUITools.AddChild(gameObject, cure_sand_cont_pf);
        _c_w.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
        SandCure _s_c = _c_w.GetComponent<SandCure>();

        // The SandCure object gets the Card objects for every sand index, killed or not. The later
        // phases work from this copy.
        for (int i = 0; i < _tcc_cs.sand_cards.Count; i++) {
            _s_c.sand_cards.Add(_tcc_cs.GetCard(_tcc_cs.sand_cards[i]));
        }

        UISprite _o_p1 = _s_c.sand_cure_pf.GetComponent<UISprite>();
        _o_p1.depth = _tcc_cs.max_depth;

        // Grows from 0.1 to 1.5 over 1 s. The position tween below has equal from and to, so it
        // only acts as a 1 s timer that fires OnFinishedCureSand when the growth ends.
        _c_w.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        TweenScale _ts = TweenScale.Begin(_c_w, 1.0f, new Vector3(1.5f, 1.5f, 1.5f));
        TweenPosition p = _c_w.GetComponent<TweenPosition>();
        if (p != null) {
            p.duration = 1.0f;
            p.method = UITweener.Method.EaseIn;
            p.from = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
            p.to = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
            p.onFinished += OnFinishedCureSand;
            p.Reset();
            p.enabled = true;
        } else {
            OnFinishedCureSand(p);
        }


        if (_pop_ups_controller.Audio_Source) {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("sand-clear"));
        }

        // Every card's sand-cure state is turned off at once, without waiting for the animation.
        for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
            _tcc_cs.GetCard(i).TurnSandCure(false);
        }
    }
    /// <summary>
    /// Second sand phase: a new effect at (-450, 350) in dialog units receives the same sand card
    /// list and keeps the first object in honey.
    /// </summary>
    public virtual void OnFinishedCureSand(UITweener tween){
        if (tween != null) {
            tween.onFinished -= OnFinishedCureSand;

            GameObject _c_w = NGUITools.AddChild(gameObject, cure_sand_anim_cont_pf);
            _c_w.transform.localPosition = new Vector3(-450f, 350f, -30f) * AppConfig.Instance.dialogsMulty;
            SandCureAnim _c_w_sa = _c_w.GetComponent<SandCureAnim>();
            _c_w_sa.sand_cards = tween.gameObject.GetComponent<SandCure>().sand_cards;
            _c_w_sa.honey = tween.gameObject;

            if (_pop_ups_controller.Audio_Source) {
                _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("sand-cure"));
            }
        }
    }
    #endregion

    #region ice cure
    // return n of frozen cards
    public int GetFrozenCardsCount(){
        // Index count of frozen cards; the ice cure methods here read this list but never remove
        // from it.
        return _tcc_cs.ice_cards.Count;
    }
    public int CureIce(Card clicked_card){
        // Nothing happens once the active ice counter reaches 0, which a booster cure causes, so
        // later calls only return the list count.
        if(_active_ice_cards_quantity > 0){
            GameObject _c_w = NGUITools.AddChild(gameObject, cure_ice_cont_pf);
            _c_w.transform.localPosition = new Vector3(_cure_center_x, -gameObject.transform.localPosition.y, -10f);
            IceCure _i_c = _c_w.GetComponent<IceCure>();

            // is cure call from boosters
            if (clicked_card == null) {
                _i_c.final_cure = true;
                _active_ice_cards_quantity = 0;
            } else {
                _i_c.final_cure = false;
            }

            for (int i = 0; i < _tcc_cs.ice_cards.Count; i++) {
                _i_c.ice_cards.Add(_tcc_cs.GetCard(_tcc_cs.ice_cards[i]));
            }

            UISprite _o_p1 = _i_c.ice_cure_pf.GetComponent<UISprite>();
            _o_p1.depth = _tcc_cs.max_depth;

            // Both tweens must be on the prefab. Scale grows from 0.1 to 2 over 1 s, then the
            // rotation tween waits out that 1 s and swings from 15 to -15 degrees in 0.16 s.
            TweenScale _ts = _c_w.GetComponent<TweenScale>();
            TweenRotation _tr = _c_w.GetComponent<TweenRotation>();
            if (_ts != null && _tr != null) {
                _ts.duration = 1.0f;
                _ts.method = UITweener.Method.EaseIn;
                _ts.from = new Vector3(0.1f, 0.1f, 1f);
                _ts.to = new Vector3(2f, 2f, 1f);
                _ts.Reset();
                _ts.enabled = true;

                // Number of swings before the break animation. OnFinishedCureIce lowers it after
                // each swing, so 8 gives 8 swings, about 1.28 s of shaking.
                _i_c.shakes = 8;


                _tr.duration = 0.16f;
                _tr.delay = 1.0f;
                _tr.from = new Vector3(0f, 0f, 15f);
                _tr.to = new Vector3(0f, 0f, -15f);
                _tr.onFinished += OnFinishedCureIce;
                _tr.Reset();
                _tr.enabled = true;
            } else {
                OnFinishedCureIce(null);
            }

            // Only the final cure clears every card's ice-cure state; a click-driven cure leaves
            // it on.
            if (_i_c.final_cure) {
                for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
                    _tcc_cs.GetCard(i).TurnIceCure(false);
                }
            }
        }
            return _tcc_cs.ice_cards.Count;
    }
    public virtual void OnFinishedCureIce(UITweener tween){
        if (tween != null) {
            // Each swing end lowers shakes. While swings remain, the direction is flipped from the
            // sign of the current z rotation and the tween restarts with no delay. Ending at -15
            // gives a negative z, so the next swing goes from -15 to 15.
            tween.gameObject.GetComponent<IceCure>().shakes -= 1;
            if (tween.gameObject.GetComponent<IceCure>().shakes > 0) {
                TweenRotation tr = tween.gameObject.GetComponent<TweenRotation>();
                if (tween.gameObject.transform.localRotation.z < 0f) {
                    tr.from = new Vector3(0f, 0f, -15f);
                    tr.to = new Vector3(0f, 0f, 15f);
                } else {
                    tr.from = new Vector3(0f, 0f, 15f);
                    tr.to = new Vector3(0f, 0f, -15f);
                }
                tr.delay = 0f;
                tr.Reset();
                tr.enabled = true;
                return;
            }
            // The last swing removes this handler, hands final_cure and the ice card list to the
            // break animation, starts its GAF movie at frame 0, and destroys the shaking object.
            tween.onFinished -= OnFinishedCureIce;

            GameObject _c_w = NGUITools.AddChild(gameObject, cure_ice_anim_cont_pf);
            _c_w.transform.localPosition = new Vector3(-450f, 350f, -10f) * AppConfig.Instance.dialogsMulty;
            IceCureAnim _i_c_w_sa = _c_w.GetComponent<IceCureAnim>();
            _i_c_w_sa.final_cure = tween.gameObject.GetComponent<IceCure>().final_cure;
            _i_c_w_sa.ice_cards = tween.gameObject.GetComponent<IceCure>().ice_cards;

            _i_c_w_sa.GAFMovie.gotoAndPlay(0u);

            Destroy(tween.gameObject);

            if (_pop_ups_controller.Audio_Source != null) {
                _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("icebreak"));
            }
        }
    }

    #endregion

    #region wood cure
    /// <summary>
    /// Each wood card gets the level's current wood piece count, so the level model must be updated
    /// before this call.
    /// </summary>
    public void CureWood(){
        for (int i = 0; i < _tcc_cs.wood_cards.Count; i++) {
            Card wood_c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
            wood_c.CureWood(LevelModel.Instance.actual_wood_pieces);
        }
    }

    public int GetWoodCardsCount(){
        // Unlike the other count getters, this one changes state: an empty wood list resets the
        // level's wood pieces and marks wood as cured.
        if(_tcc_cs.wood_cards.Count < 1){
            LevelModel.Instance.actual_wood_pieces = 0;
            LevelModel.Instance.wood_cured = true;
        }
        return _tcc_cs.wood_cards.Count;
    }
    /// <summary>
    /// Each wood card is cured with 0.8 before the list is replaced with an empty one. Later
    /// CureWood and AddWood calls then loop over nothing.
    /// </summary>
    public void CureAllWood(){
        for (int i = 0; i < _tcc_cs.wood_cards.Count; i++) {
            Card wood_c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
            wood_c.CureAllWood(0.8f);
        }
        // disable playing
        _tcc_cs.wood_cards = new List<int>();

        LevelModel.Instance.actual_wood_pieces = 0;
        LevelModel.Instance.wood_cured = true;
    }
    /// <summary>
    /// Same loop as CureWood, passing the same level piece count to AddWood on each card.
    /// </summary>
    public void AddWood(){
        for (int i = 0; i < _tcc_cs.wood_cards.Count; i++) {
            Card wood_c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
            wood_c.AddWood(LevelModel.Instance.actual_wood_pieces);
        }
    }
    #endregion

    #region cobweb cure
    public int GetCobwebCardsCount(){
        // Asks every card whether it has a cobweb instead of using the container's cobweb list.
        // This can differ from Active_cobweb_cards_quantity, which reads that list.
        int count = 0;
        for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
            if (_tcc_cs.GetCard(i).Cobweb()) {
                count++;
            }
        }
        return count;
    }
    // no animation, now...
    public void CureAllCobweb(){
        // Calls CureCobweb on every card, with or without a cobweb, and zeroes the active counter
        // directly without going through the setter.
        for (int i = 0; i < _tcc_cs.CardsQuantity(); i++) {
            _tcc_cs.GetCard(i).CureCobweb();
        }
        _active_cobweb_cards_quantity = 0;
    }
    #endregion

    public IEnumerator ShuffleVisibleCards(){
        // The face data of the visible cards is captured and the cards are turned face down. After
        // 0.7 s the same data is dealt back as a random permutation.
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        List<MainCardProperties> props = new List<MainCardProperties>();
        for(int i=0; i<visible_cards.Count; i++){
            props.Add(visible_cards[i].GetMainProperties());
            visible_cards[i].ShowFace(false, true, false);
        }

        if (visible_cards.Count > 0) {
            if (_pop_ups_controller.Audio_Source != null) {
                _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("reshuffle"));
            }
        }

        yield return new WaitForSeconds(0.7f);
        for(int i=0; i<visible_cards.Count; i++){
            Card temp_card = visible_cards[i];
            // Drawing an index and removing it from props means each captured face is used exactly
            // once. With pA, pB and pC, the first card draws from 3, the second from the 2 left,
            // and the third gets the last one.
            int r = Mathf.FloorToInt(UnityEngine.Random.Range(0,props.Count));
            MainCardProperties mcp = props[r];
            temp_card.SetMainProperties(mcp);
            props.RemoveAt(r);
            temp_card.ShowFace(true, false, false);
        }
    }

    public void UncoverAllCards(){
        foreach (Card c in _tcc_cs.Cards()) {
            if (!c.killed) {
                // Marking the card as initially face up also makes AddCoveringCard keep it visible
                // when covering cards are added later.
                c.initially_face_visible = true;
                c.ShowFace(true, false, false);
            }
        }
    }
    // uncover card and add animation
    public void UncoverXCards(int quantity, Vector3 start_position){
        // The requested count is clamped to the hidden cards available. Each pick removes that
        // card from the pool, so no card is chosen twice.
        List<Card> cards = _tcc_cs.HiddenCards();
        if(quantity > cards.Count){
            quantity = cards.Count;
        }
        for(int i=0; i<quantity; i++){
            int r = Mathf.FloorToInt(UnityEngine.Random.Range(0,cards.Count));
            Card temp_card = cards[r];
            
            GameObject _c_w = NGUITools.AddChild(gameObject, show_cards_pf);
            // start_position is a struct copy, so setting z to -10 only changes the local copy
            // that the flyers start from.
            start_position.z = -10f;
            _c_w.transform.localPosition = start_position;
            _c_w.transform.localScale *= AppConfig.Instance.dialogsMulty;

            TweenContainer _tc = _c_w.GetComponent<TweenContainer>();
            _tc.needed_card = temp_card;
            _tc.needed_bool = true;

            // The card's face only changes when the 0.8 s flight reaches it, in MoveAnimCompleted;
            // needed_bool true means face up.
            TweenPosition _tp = TweenPosition.Begin(_c_w, 0.8f, temp_card.transform.localPosition);
            _tp.onFinished += MoveAnimCompleted;
            cards.RemoveAt(r);
        }
    }
    /// <summary>
    /// Applies the face state stored on the flyer to its target card, then destroys the flyer.
    /// </summary>
    void MoveAnimCompleted(UITweener ui_tween){
        ui_tween.gameObject.GetComponent<TweenContainer>().needed_card.ShowFace(ui_tween.gameObject.GetComponent<TweenContainer>().needed_bool, false, false);
        GameObject.Destroy(ui_tween.gameObject);
    }

    // cover card and add animation
    public void HideXCards(int quantity, Vector3 start_position){
        // Only face-up cards that are clean, have no booster, are not activated and have at least
        // one card over them stay in the pool. Removal runs backwards so earlier indices stay
        // valid.
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        Card temp_card;
        for(int i=visible_cards.Count-1; i>=0; i--){
            temp_card = visible_cards[i];

			if (!temp_card.IsClean() || !string.IsNullOrEmpty(temp_card.booster) || temp_card.activated || temp_card.Over_cards < 1) {
                visible_cards.RemoveAt(i);
            }
        }
        // Once the pool is empty, the remaining iterations do nothing, so fewer cards than
        // requested may be covered.
        for(int i=0; i<quantity; i++){
            if(visible_cards.Count > 0){
                int r = UnityEngine.Random.Range(0,visible_cards.Count);
                temp_card = visible_cards[r];
                GameObject _c_w = NGUITools.AddChild(gameObject, show_cards_pf);
                start_position.z = -10f;
                _c_w.transform.localPosition = start_position;
                _c_w.transform.localScale *= AppConfig.Instance.dialogsMulty;

                TweenContainer _tc = _c_w.GetComponent<TweenContainer>();
                _tc.needed_card = temp_card;
                _tc.needed_bool = false;

                TweenPosition _tp = TweenPosition.Begin(_c_w, 0.8f, temp_card.transform.localPosition);
                _tp.onFinished += MoveAnimCompleted;
                visible_cards.RemoveAt(r);
            }
        }
    }

    public void AddBoosterToCard(string booster_name){
		List<Card> visible_cards = _tcc_cs.VisibleCards();
        if (visible_cards.Count < 1) {
            Debug.LogError ("[AddBoosterToCard] No visible cards!");
            return;
        }

        Card target_card = null;

		// Cards in the top three layers are tried first. With a deepest visible depth of 7, depths
		// 7, 6 and 5 are searched; if none fits, 4 down to 0 are searched. A fitting card is
		// clean, has no booster and is not a goal.
		int max_depth = 0;
        for (int i = 0; i < visible_cards.Count; i++) {
            max_depth = Mathf.Max(max_depth, visible_cards[i].depth);
        }

        List<Card> vc = new List<Card> ();
		int depth_iter = Mathf.Max(0, max_depth - 2);

		for (int d = max_depth; d >= depth_iter; d--) {
			for (int j = 0; j < visible_cards.Count; j++) {
				if (visible_cards [j].IsClean() && visible_cards [j].depth == d && string.IsNullOrEmpty (visible_cards [j].booster) && !visible_cards[j].Goal()) {
					vc.Add (visible_cards [j]);
				}
			}
		}
		if (vc.Count > 0) {
			target_card = vc [UnityEngine.Random.Range (0, vc.Count)];
		}

		// The second pass runs only when the top band did not already reach depth 0.
		if (target_card == null && depth_iter > 0) {
			vc = new List<Card> ();
			for (int d = depth_iter-1; d >= 0; d--) {
				for (int j = 0; j < visible_cards.Count; j++) {
					if (visible_cards [j].IsClean() && visible_cards [j].depth == d && string.IsNullOrEmpty (visible_cards [j].booster) && !visible_cards[j].Goal()) {
						vc.Add (visible_cards [j]);
					}
				}
			}
			if (vc.Count > 0) {
				target_card = vc [UnityEngine.Random.Range (0, vc.Count)];
			}
		}
        if (target_card == null) {
            Debug.LogError("[AddBoosterToCard] No visible and activated cards!");
            return;
        }
        GameObject _c_w = NGUITools.AddChild(gameObject, show_cards_pf);
        // The flyer starts half a screen height below the table centre and reaches the card in 0.7
        // s. The booster is applied only on arrival.
        _c_w.transform.localPosition = new Vector3(0f, -Screen.height * 0.5f,-10f);
        _c_w.transform.localScale *= AppConfig.Instance.dialogsMulty;

        TweenContainer _tc = _c_w.GetComponent<TweenContainer>();
        _tc.needed_card = target_card;
        _tc.booster_name = booster_name;

        TweenPosition _tp = TweenPosition.Begin(_c_w, 0.7f, target_card.transform.localPosition);
        _tp.onFinished += MoveAnimToCardCompleted;
    }

    /// <summary>
    /// Handles only the four listed booster kinds and skips any others. Each handled booster goes
    /// to a different card, using the same top-three-layers search as AddBoosterToCard.
    /// </summary>
    public void AddBoostersToCard(List<string> boosters){
        if ( boosters.Count == 0) {
            return;
        }

        List<Card> visible_cards = _tcc_cs.VisibleCards();
        if (visible_cards.Count < 1) {
            Debug.LogError ("[AddBoosterToCard] No visible cards!");
            return;
        }
        List<Card> target_cards = new List<Card> ();
        for (int i = 0; i < boosters.Count; i++) {
            if (boosters [i] == AppConfig.BOOST_TAKE_AWAY_CARDS || boosters [i] == AppConfig.BOOST_SHOW_ALL_CARDS || boosters [i]== AppConfig.BOOST_ELF  || boosters [i]== AppConfig.BOOST_EXTRA_JOKER) {
                Card target_card = null;

                int max_depth = 0;
                for (int j = 0; j < visible_cards.Count; j++) {
                    max_depth = Mathf.Max(max_depth, visible_cards[j].depth);
                }

                List<Card> vc = new List<Card>();
                int depth_iter = Mathf.Max(0, max_depth - 2);
                for (int d = max_depth; d >= depth_iter; d--) {
                    for (int j = 0; j < visible_cards.Count; j++) {
                        // Cards already chosen in this call are excluded because the booster is
                        // set only when the flyer lands. Until then, the card still looks
                        // booster-free to this check.
                        if (visible_cards[j].IsClean() && visible_cards[j].depth == d && string.IsNullOrEmpty(visible_cards[j].booster) && !visible_cards[j].Goal() && !target_cards.Contains(visible_cards[j])) {
                            vc.Add(visible_cards[j]);
                        }
                    }
                }
                if (vc.Count > 0) {
                    target_card = vc[UnityEngine.Random.Range(0, vc.Count)];
                }

                if (target_card == null && depth_iter > 0) {
                    vc.Clear();
                    for (int d = depth_iter-1; d >= 0; d--) {
                        for (int j = 0; j < visible_cards.Count; j++) {
                            if (visible_cards[j].IsClean() && visible_cards[j].depth == d && string.IsNullOrEmpty(visible_cards[j].booster) && !visible_cards[j].Goal() && !target_cards.Contains(visible_cards[j])) {
                                vc.Add(visible_cards[j]);
                            }
                        }
                    }
                    if (vc.Count > 0) {
                        target_card = vc[UnityEngine.Random.Range(0, vc.Count)];
                    }
                }
                
                if (target_card == null) {
                    Debug.LogError("[AddBoosterToCard] No visible and activated cards!");
                    // A booster with no free card is logged and skipped; the remaining boosters
                    // are still placed.
                    continue;
                }
                target_cards.Add (target_card);
                AddBoosterToCard (target_card, boosters[i]);
            }//if
        }//for
    }

    /// <summary>
    /// Same flyer as the public AddBoosterToCard, with a fixed target and a 1.0 s flight.
    /// </summary>
    void AddBoosterToCard(Card target_card, string booster_name){
        GameObject _c_w = NGUITools.AddChild(gameObject, show_cards_pf);
        _c_w.transform.localPosition = new Vector3(0f, -Screen.height * 0.5f,-10f);
        _c_w.transform.localScale *= AppConfig.Instance.dialogsMulty;

        TweenContainer _tc = _c_w.GetComponent<TweenContainer>();
        _tc.needed_card = target_card;
        _tc.booster_name = booster_name;

        TweenPosition _tp = TweenPosition.Begin(_c_w, 1.0f, target_card.transform.localPosition);
        _tp.onFinished += MoveAnimToCardCompleted;
    }

    void MoveAnimToCardCompleted(UITweener ui_tween){
        // The card and booster name are read from the flyer before it is destroyed, then the
        // booster is set on the card.
        Card _c = ui_tween.gameObject.GetComponent<TweenContainer>().needed_card;
        string _b_n = ui_tween.gameObject.GetComponent<TweenContainer>().booster_name;
        GameObject.Destroy(ui_tween.gameObject);
        _c.SetBooster(_b_n);
    }

    public Card[] StrikeCards(int quantity){
        // Picks up to quantity distinct cards at random from those that are not killed and are
        // activated. The returned array holds fewer cards when not enough qualify.
        Card[] candidates = _tcc_cs.Cards();
        Card can;
        List<Card> cand = new List<Card>();
        for(int i = 0; i < candidates.Length; i++){
            can = candidates[i];
            if(!can.killed && can.activated){
                cand.Add(can);
            }
        }
        int r;
        int strike_count;
        if(quantity > cand.Count){
            strike_count = cand.Count;
        }else{
            strike_count = quantity;
        }
        Card[] tk = new Card[strike_count];
        for(int i = 0; i < strike_count; i++){
            r = UnityEngine.Random.Range(0, cand.Count);
            can = cand[r];
            cand.RemoveAt(r);
            tk[i] = can;
        }
        return tk;
    }

    // here is the magic...
    public void HighlightMatchingCards(string card_face){
        // Does nothing outside puzzle mode. In puzzle mode, each activated visible card is
        // highlighted on or off by whether it matches the face; other cards keep their current
        // highlight.
        if (LevelModel.Instance.level.mode != "puzzle") {
            return;
        }
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        CardOperations co = new CardOperations();
        for (int i = 0; i < visible_cards.Count; i++) {
            if (visible_cards [i].activated) {
                bool b = co.CompareCards (card_face, visible_cards [i].getFace());
                visible_cards [i].TurnHighlight (b);
            }
        }
    }

    // here is the magic 2...
    // check if user played wrong card
    public bool CheckMissedMove(string card_face){
        // Returns true if any activated visible card matched the played face, meaning a valid move
        // existed. Every matching card is shaken, not just the first.
        bool b;
        bool missed = false;
        CardOperations co = new CardOperations();
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        for(int i=0; i<visible_cards.Count; i++){
            if(visible_cards[i].activated){
                b = co.CompareCards(card_face, visible_cards[i].getFace()); // one match it's fine
                if(b){
                    visible_cards[i].ShakeMe();

                    // When the controller's card is one of the matches, the controller is shaken
                    // too so it matches the card's shake.
                    if (_hud_game.game.IB_Controller != null && _hud_game.game.IB_Controller.I_b_card == visible_cards[i]) {
                        _hud_game.game.IB_Controller.ShakeMe();
                    }
                    missed = true;
                }
            }
        }
        return missed;
    }

    /// <summary>
    /// Checks the if user can play the cards.
    /// </summary>
    /// <returns><c>true</c>, if player can play any card, <c>false</c> otherwise.</returns>
    /// <param name="open_cards_values">Open cards values.</param>
    public bool CheckMovePossibility(List<string> open_cards_values){
        // Returns on the first match of any open face against any activated visible card. An empty
        // face list or no activated cards gives false.
        bool b;
        CardOperations co = new CardOperations();
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        string o_c_v;
        for(int i=0; i<open_cards_values.Count; i++){
            o_c_v = open_cards_values[i];
            for(int j=0; j<visible_cards.Count; j++){
                if(visible_cards[j].activated){
                    b = co.CompareCards(o_c_v, visible_cards[j].getFace()); // one match it's fine
                    if(b){
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public int RemainingCards(){
        return _tcc_cs.RemainingCards();
    }

    // this method is used for two reasons:
    // 1. find matching cards
    // 2. find missmatching cards
    public List<Card> MatchingCards(string card_face){
        // Returns an empty list when called before the build has set the container. Otherwise it
        // lists every activated visible card whose face matches.
        List<Card> matching_cards = new List<Card>();
        if(_tcc_cs == null){
            return matching_cards;
        }
        List<Card> visible_cards = _tcc_cs.VisibleCards();
        CardOperations co = new CardOperations();
        for(int i=0; i<visible_cards.Count; i++){
            if(visible_cards[i].activated){  // we count only non-locked cards
                bool b = co.CompareCards(card_face, visible_cards[i].getFace()); // one match it's fine
                if(b)
                {
                    matching_cards.Add(visible_cards[i]);
                }
            }
        }
        return matching_cards;
    }

    public void ViewfindersMode(bool b){
        // Viewfinder mode is switched only on activated visible cards.
        List<Card> cards = _tcc_cs.VisibleCards();
        for(int i=0; i<cards.Count; i++){
            if(cards[i].activated){
                cards[i].ViewfinderMode(b, true);
            }
        }
    }

    #region BOOSTERS ERROR WORKAROUND

    // temp stuff for wax points
    public void PointsAnim(Card c, double points){
    }

    #endregion

    #region table getter & setters
    /// <summary>
    /// Set by OnAnimFinished and cleared at the start of each build.
    /// </summary>
    public bool Start_animation_finished{
        get{
            return _start_animation_finished;
        }
    }
    public int Active_cobweb_cards_quantity{
        get{
			// Reads the container's cobweb list, not the stored field. The setter stores the value
			// and turns off the HUD cobweb cure when that list is empty.
			return _tcc_cs.cobweb_cards.Count;
        }
        set{
            _active_cobweb_cards_quantity = value;
            if (_tcc_cs.cobweb_cards.Count < 1) {
                _hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_COBEWEB);
            }
        }
    }
    public int Active_ice_cards_quantity{
        get{
            // Reads the container's ice list; the setter only stores the value, with no HUD
            // update.
            return _tcc_cs.ice_cards.Count;
        }
        set{
            // _active_... isn't have any use: cured at once: OK
            _active_ice_cards_quantity = value;
        }
    }
    public int Active_infected_cards_quantity{
        get{
            // Unlike its siblings, this getter returns the stored counter, so it follows
            // CureInfected and CureAllInfected rather than the list size.
            return _active_infected_cards_quantity;
        }
        set{
            _active_infected_cards_quantity = value;
            if (_tcc_cs.infected_cards.Count < 1) {
                _hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_INFECTED);
            }
        }
    }
    public int Active_sand_cards_quantity{
        get{
            // Reads the container's sand list; the setter only stores the value.
            return _tcc_cs.sand_cards.Count;
        }
        set{
            // _active_... isn't have any use: cured at once: OK
            _active_sand_cards_quantity = value;
        }
    }
    public int Active_wax_cards_quantity{
        get{
            // Reads the wax list, so the decrement in CureWax yields the list size minus one.
            return _tcc_cs.wax_cards.Count;
        }
        set{
            // be aware! cards in _tcc_cs.wax_cards are removed in CURE WAX CALL
            _active_wax_cards_quantity = value;
            if (_tcc_cs.wax_cards.Count < 1) {
                _hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_WAX);
            }
        }
    }
    #endregion

    public void DisableKeyCards(){ 
        // key_cards holds Card objects directly, unlike the other obstacle lists, which hold card
        // indices.
        for(int i = 0; i < _tcc_cs.key_cards.Count; i++){
            Card c = _tcc_cs.key_cards[i];
            c.KeyMode(false);
        }
    }

    public bool CheckTimeLine() {
        return _tcc_cs.CheckTimeLine();
    }

    public void DeactivateCard(int card_id) {
        // The card is found by its index in the container.
        Card _c = _tcc_cs.GetCard(card_id);
        _c.Deactivate();
    }

    public void SetDepth(int my_depth) {
        // Only affects layouts built after this call, since BuildMePuzzleDel copies min_depth into
        // the container.
        min_depth = my_depth;
    }

    public List<Card> AddExplosivesHorizontal() {
        // Returns every card that is not killed and is activated, collected into a second list.
        Card[] candidates = _tcc_cs.Cards();
        Card can;
        List<Card> cand = new List<Card>();
        for(int i = 0; i < candidates.Length; i++){
            can = candidates[i];
            if(!can.killed && can.activated){
                cand.Add(can);
            }
        }
        List<Card> _exp_cards = new List<Card>();
        for (int i = 0; i < cand.Count; i++) {
            can = cand[i];
            _exp_cards.Add(can);
        }
        return _exp_cards;
    }
    public List<Card> AddExplosivesVertical() {
        return _tcc_cs.GetCardsLine(-1);
    }
}
