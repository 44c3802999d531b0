/*
 * Full-screen story viewer that pages through images 1 to 4, each with the localized text
 * "story_board_" plus its number. Start shows page 1's text. SetPositions loads page 1's image,
 * wires the buttons, pins them to the screen edges and hides the left arrow; it waits frames
 * between steps, so the buttons do nothing until it has run. GoRight and GoLeft clamp the page to
 * 1..4, hide the arrow at the end reached and show the opposite one, then MoveCore loads the new
 * image and text. Closing loads MapScene.
 */
using UnityEngine;
using System.Collections;

public class Story : MonoBehaviour
{
	public StoryImg storyImage;

	public GameObject close_btn_go;
	public GameObject arrow_left_btn_go;
	public GameObject arrow_right_btn_go;	
	
	public GameObject label_1_go;	
	
	public GameObject waiting_go;	
	
	private GameObject[] _imgs;	
	private int _current_img;	
	/// <summary>
	/// Last page number; pages count from 1.
	/// </summary>
	private int totalImages = 4;
	
	private void Start()
	{
		_current_img = 1;
		
		UILabel label = label_1_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("story_board_" + _current_img);
		label.MakePixelPerfect();
		
		StartCoroutine( SetPositions() );
	}
	
	private IEnumerator SetPositions()
	{
		yield return new WaitForEndOfFrame();		

		storyImage.DownloadImg(_current_img);
		
		yield return new WaitForEndOfFrame();		
		
		ClickSender click_sender = close_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += CloseMe;
		
		click_sender = arrow_right_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += this.GoRight;
		
		click_sender = arrow_left_btn_go.GetComponent<ClickSender>();
		click_sender.DoubleHitArea();
		click_sender.MouseClick += this.GoLeft;
		
		Vector3 pos = close_btn_go.transform.localPosition;
		// Insets are scaled by dialogsMulty from half the screen size in UI units; with a
		// 1024-wide screen, pixelSize 1 and dialogsMulty 1, the close button sits at x 472 and the
		// right arrow at 452.
		pos.x = Screen.width * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty;
		pos.y = Screen.height * 0.5f * AppConfig.Instance.pixelSize - 40 * AppConfig.Instance.dialogsMulty;
		close_btn_go.transform.localPosition = pos;

		pos = arrow_left_btn_go.transform.localPosition;
		pos.x = -Screen.width* 0.5f * AppConfig.Instance.pixelSize + 60 * AppConfig.Instance.dialogsMulty;
		pos.y = 0;
		arrow_left_btn_go.transform.localPosition = pos;	

		pos = arrow_right_btn_go.transform.localPosition;
		pos.x = Screen.width * 0.5f * AppConfig.Instance.pixelSize - 60 * AppConfig.Instance.dialogsMulty;
		pos.y = 0;
		arrow_right_btn_go.transform.localPosition = pos;				

		pos = label_1_go.transform.localPosition;
		pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize + 70 * AppConfig.Instance.dialogsMulty;	
		label_1_go.transform.localPosition = pos;
		
		UILabel ui_label = label_1_go.GetComponent<UILabel>();
		// Text wraps at 70% of the screen width in UI units, such as 560 for an 800-wide screen
		// with pixelSize 1.
		ui_label.lineWidth = Mathf.RoundToInt(Screen.width * AppConfig.Instance.pixelSize * 0.7f);
		
		yield return new WaitForEndOfFrame();		
		yield return new WaitForEndOfFrame();
		
		NGUITools.SetActive(arrow_left_btn_go, false);		
	}
	
	private void GoRight(ClickSenderEvent cse)
	{
		_current_img ++;
		
		// Clamped so extra clicks stay on the last page.
		if(_current_img > totalImages)
			_current_img = totalImages;
		
		if(_current_img == totalImages)				
		{
			NGUITools.SetActive(arrow_right_btn_go, false);
		}
		
		NGUITools.SetActive(arrow_left_btn_go, true);
		
		MoveCore();
	}
	
	private void GoLeft(ClickSenderEvent cse)
	{
		_current_img --;
		
		if(_current_img < 1)
			_current_img = 1;
		
		if(_current_img == 1)
		{
			NGUITools.SetActive(arrow_left_btn_go, false);
		}
		
		NGUITools.SetActive(arrow_right_btn_go, true);
		
		MoveCore();
	}
	
	private void MoveCore()
	{		
		storyImage.DownloadImg(_current_img);
		
		UILabel label = label_1_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("story_board_" + _current_img);		
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		Application.LoadLevel("MapScene");
	}
}
