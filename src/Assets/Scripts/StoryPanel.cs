/*
 * Runs a swipeable storyboard of story images with captions. Start asks for the first image and
 * waits for its download event, then the SetPositions coroutine starts every download, lays out
 * captions, grid, colliders and buttons over a few frames, and slides the container in from the
 * right. The arrow buttons and the drag-centering callback all go through SelectItemByIdx, which
 * clamps the page index, springs the panel to that page and toggles the arrows. Closing loads the
 * map scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class StoryPanel : MonoBehaviour {
	public GameObject container;
	public UIDraggablePanel panel;
	
	public UIGrid grid;
	
	public GameObject waiting_go;
	
	public GameObject close_btn_go;
	public GameObject arrow_left_btn_go;
	public GameObject arrow_right_btn_go;
	
	public StoryImg [] _imgs;
	public UILabel [] _labels;

	public SpringPanel.OnFinished onFinished;

	private string panelTitle = string.Empty;

	private UICenterOnChild _centering;
	private int _selectedIdx = 0;
	
	private int totalImages = 4;
	
	private Vector3 _fromPos;

	
	private void Start () {
		// One screen width to the right in UI units, so ShowTransitionIn slides the container in
		// from off-screen right.
		_fromPos = new Vector3(0.0f + Mathf.RoundToInt( (Screen.width) * AppConfig.Instance.pixelSize ), 0.0f, 0.0f);
		close_btn_go.GetComponentInChildren<UISprite>().MakePixelPerfect();
		arrow_left_btn_go.GetComponentInChildren<UISprite>().MakePixelPerfect();
		arrow_right_btn_go.GetComponentInChildren<UISprite>().MakePixelPerfect();
		// The handler is attached before the download starts so the completion event is not
		// missed; all further setup waits on this first image.
		_imgs[0].ImgDownloaded += new StoryImg.SendGameEvent(ImgDownloaded);
		_imgs[0].DownloadImg(1);
	}
	
	private void ImgDownloaded(GameEventArgs gea){
		// Detaching makes the handler run once; SetPositions requests image 1 again, and a
		// still-attached handler could start a second SetPositions.
		_imgs[0].ImgDownloaded -= new StoryImg.SendGameEvent(ImgDownloaded);
		StartCoroutine(SetPositions());
	}
	
	IEnumerator SetPositions ()	{
		for (int i = 0; i < _imgs.Length; i++){
			_imgs[i].DownloadImg(i + 1);
			if(_labels[i] != null){
				// Caption keys are 1-based: index 0 reads "story_board_1".
				_labels[i].text = TextUtil.Instance.GetText("story_board_" + (i + 1), new string[]{});
				_labels[i].MakePixelPerfect();
				
				Vector3 pos = _labels[i].gameObject.transform.localPosition;
				
				// Puts each caption 70 scaled units above the bottom edge of the screen, since the
				// screen's vertical centre is local y 0.
				pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize + 70.0f * AppConfig.Instance.dialogsMulty;
				
				_labels[i].gameObject.transform.localPosition = pos;
				_labels[i].lineWidth = Mathf.RoundToInt(Screen.width * AppConfig.Instance.pixelSize * 0.7f);
			}
		}
		
		// The grid below reads _imgs[0]'s scale, so layout waits two frames after the downloads
		// are requested.
		yield return new WaitForEndOfFrame();		
		
		yield return new WaitForEndOfFrame();
		
		if (grid != null && _imgs[0] != null){
			// Every cell takes the first image's scale; SelectItemByIdx computes page offsets from
			// this cellWidth.
			grid.cellWidth = _imgs[0].transform.localScale.x;
			grid.cellHeight = _imgs[0].transform.localScale.y;
			grid.Reposition();
		}
		
		
		for (int i = 0; i < _imgs.Length; i++){
			BoxCollider bc = _imgs[i].gameObject.GetComponentInParent<BoxCollider>();
			if(bc != null){
				// The collider on the image or its parent becomes a full screen in UI units, so a
				// drag anywhere on the page hits it.
				bc.size = new Vector3(Screen.width * AppConfig.Instance.pixelSize, Screen.height * AppConfig.Instance.pixelSize, 1.0f);
			}
		}
		
		ClickSender click_sender = close_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += CloseMe;
		click_sender = arrow_right_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += GoRight;
		click_sender = arrow_left_btn_go.GetComponent<ClickSender>();
		click_sender.MouseClick += GoLeft;
		
		yield return new WaitForEndOfFrame();	
		ResizeList();
		ShowTransitionIn();
		
		if(grid != null){
			// SelectItemByIdx hands onFinished to every spring it starts; the centering callback
			// maps a finished drag back to a page index.
			onFinished += OnSnapFinished;
			_centering = grid.GetComponent<UICenterOnChild>();
			if (_centering != null){
				_centering.onFinished += OnCenteringFinished;
			}
		}
		
		// The story opens on the first page, so there is nothing to the left.
		NGUITools.SetActive(arrow_left_btn_go, false);		
		
		NGUITools.SetActive(waiting_go, false);
	}
	
	private void GoRight (ClickSenderEvent cse){
		SelectItemByIdx(_selectedIdx + 1);
	}
	
	private void GoLeft (ClickSenderEvent cse){
		SelectItemByIdx(_selectedIdx - 1);
	}
	
	private void MoveCore(){
	}
	
	private void OnDestroy()
	{
		_imgs = null;

		onFinished -= OnSnapFinished;
		if (_centering != null){
			_centering.onFinished -= OnCenteringFinished;
			_centering = null;
		}
	}
	
	private void ResizeList(){
		if(panel != null){
			UIPanel uipanel = panel.gameObject.GetComponent<UIPanel>();
			if(uipanel != null){
				Vector4 clip_range = uipanel.clipRange;
				clip_range.z = Mathf.Round(Screen.width * AppConfig.Instance.pixelSize);
				uipanel.clipRange = clip_range;
			}
		}
	}
	
	private void SetInitialPosition(){
		SelectItemByIdx(0);
	}

	private void OnSnapFinished()
	{
	}

	private void OnCenteringFinished()
	{
		if (_centering != null && (_centering.centeredObject != null)){
			
			
			// The centered child is matched against _imgs by reference; the match re-selects that
			// index so _selectedIdx and the arrows follow a drag.
			StoryImg centered_img = _centering.centeredObject.GetComponentInChildren<StoryImg>();
			if(centered_img != null){

				
				for (int i = 0; i < _imgs.Length; i++){
					
					if(_imgs[i] == centered_img){
						SelectItemByIdx(i);
						break;
					}
					
				}
			}
			
		}
	}
	
	private void SelectItemByIdx(int idx){
		
		// Without this guard the clamp below would yield -1 and _imgs[0] would be read on an empty
		// array.
		if(_imgs.Length == 0){ return; }

		// Clamps to the valid range: with 4 images, GoRight on index 3 asks for 4 and stays on 3.
		idx = Mathf.Max(idx, 0);
		idx = Mathf.Min(idx, _imgs.Length - 1);
		_selectedIdx = idx;


		Vector3 constrained = panel.gameObject.transform.localPosition;
		// Page offset: with cellWidth 480, index 2 and the first image at x 0, the panel goes to x
		// -960.
		constrained.x = (-_selectedIdx * grid.cellWidth) - _imgs[0].transform.localPosition.x;

		SpringPanel sp = SpringPanel.Begin(panel.gameObject, constrained, 8.0f);
		sp.onFinished = onFinished;
		
		NGUITools.SetActive(arrow_left_btn_go, _selectedIdx > 0);
		// The right arrow follows totalImages (4), not _imgs.Length.
		NGUITools.SetActive(arrow_right_btn_go, _selectedIdx < totalImages - 1);
	}
	
	protected void ShowTransitionIn(){
		if ( container != null ){
			
			
			TweenPosition tw = container.GetComponent<TweenPosition>();
			if(tw != null){
				
				tw.duration = 0.5f;
				tw.from = _fromPos;
				tw.to = new Vector3(0.0f, 0.0f, 0.0f);
				
				// OnFinishedTransitionIn removes this handler, so replaying the tween does not
				// stack subscriptions.
				tw.onFinished += OnFinishedTransitionIn;
				// Reset followed by enabling replays the tween from _fromPos even if it has
				// already run.
				tw.Reset();
				tw.enabled = true;
				
			}else{
				OnFinishedTransitionIn(null);	
			}
			
		}		
	}
	
	protected void OnFinishedTransitionIn (UITweener tween){
		
		if (tween != null)
		{
			tween.onFinished -= this.OnFinishedTransitionIn;
		}
	}
	
	private void CloseMe (ClickSenderEvent cse){
		Application.LoadLevel("MapScene");
	}

}
