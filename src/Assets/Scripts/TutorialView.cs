/*
 * Places a tutorial hint, a label on a background with one or two bobbing arrows, next to a target
 * object for a given tutorial id and level. DressMe stores its arguments and lays the view out
 * only once Start has set _available; if it was called earlier, Start replays it with the stored
 * values. Each tut_id case first checks LevelModel's current level, then positions the arrows and
 * this object from the targets' local positions or from screen size, scaled by dialogsMulty and
 * pixelSize. When no case shows the hint, the object is deactivated; otherwise a tween chain
 * through MoveArrow bobs the arrow back and forth indefinitely.
 */
using UnityEngine;
using System;

	public class TutorialView :  MonoBehaviour
	{
		public GameObject bg_go;
		public UISprite bg_decor_top;
		public UISprite bg_decor_bottom;
		public GameObject arrow_go;
		public GameObject arrow_2_go;
		public GameObject label_go;
		
		private string _info;
		private int _tut_id;
		private GameObject _main_target_go;
		private GameObject _target_go;
		/// <summary>
		/// False until Start runs; while false, DressMe only stores its arguments.
		/// </summary>
		private bool _available;
		/// <summary>
		/// Set once layout has run, so Start does not repeat it.
		/// </summary>
		private bool _dressed;
		/// <summary>
		/// Sign of the next arrow step, flipped after each tween so the arrow moves out and then
		/// back.
		/// </summary>
		private int _direction;
		/// <summary>
		/// Length in local units of each arrow step.
		/// </summary>
		private int _step;
		
		public TutorialView() {

		}

		void Awake()
		{
			// Reset here so that a DressMe call made before Start waits for Start.
			_available = false; 
			_dressed = false;
		}

		void Start() 
		{
			_available = true;
			if(!_dressed)
			{
				// Lays out with whatever an earlier DressMe call stored.
				DressMe(_info, _tut_id, _main_target_go, _target_go);
			}
		}
		

		/// <summary>
		/// target_go defaults to null, but cases 1, 5, 6, 13, 14, 18 and 20 read it once their
		/// level test passes, so callers must supply it for those ids.
		/// </summary>
		public void DressMe(string info, int tut_id, GameObject main_target_go, GameObject target_go = null)
		{
			bool resize_dialog = true;
			float resizeValue =  20f;
			
			// Tablets drop the extra 20 units, so every resizeValue term vanishes: case 1's arrow
			// sits at 110 * dialogsMulty on phones and at 90 * dialogsMulty on tablets.
			if(AppConfig.Instance.isTablet()) 
			{
				resize_dialog = false;
				resizeValue = 0;
			}
			
			
			// Stored before the _available check so that Start can replay the call.
			_info = info;
			_tut_id = tut_id;
			_main_target_go = main_target_go;
			_target_go = target_go;
			_direction = 1;
			_step = 10;
			
			bool shown = false;
						
			// Only cases 3 and 15 reactivate the second arrow.
			if (arrow_2_go != null) NGUITools.SetActive(arrow_2_go, false);
			
			Vector3 pos = new Vector3(0f, 0f, -5f);
			// The label is returned to the box centre at z -5 before every layout.
			label_go.transform.localPosition = pos;
			
			
			// Text, layout and arrow motion run only after Start.
			if(_available)
			{
				_dressed = true;
				UILabel lab = label_go.GetComponent<UILabel>();
				lab.text = _info;

			    lab.MakePixelPerfect();
				 
				switch(_tut_id)
				{
					// Shown at every level: raises the view by 40 * dialogsMulty and scales the
					// arrow's current position by dialogsMulty.
					case -1:
						shown = true;
						
						Vector3 pos0 = transform.localPosition;
						pos0.z = -10f;
						pos0.y += 40*AppConfig.Instance.dialogsMulty;
						transform.localPosition = pos0;
                        arrow_go.transform.localPosition *= AppConfig.Instance.dialogsMulty;
					break;
					
				case 1:
						// Levels below 3: the box goes under _target_go, with the arrow above it
						// pointing up.
						if(LevelModel.Instance.current_level < 3){
						shown = true;
						
					arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _target_go.transform.localPosition;	
						pos.x = _target_go.transform.localPosition.x;
						// The box drops (170 + resizeValue) * dialogsMulty below the target's y
						// and keeps the target's x.
						pos.y -= 170f *AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
						// If that is lower than a quarter of the screen height below the origin,
						// the box moves beside the target instead. Example with multiplier 1 on a
						// phone, target at (100, -50), and Screen.height * pixelSize of 800: y =
						// -50 - 190 = -240, which is below -200. So x becomes 100 - 205 = -105, y
						// becomes -170, and the arrow goes to (180, 0).
						if(pos.y < -Screen.height * AppConfig.Instance.pixelSize * 0.25f) //if pos.y is far from cell
						{								
							// A target right of centre gets the box on its left with the arrow at
							// the box's right edge; for x <= 0 the sides swap.
							if(pos.x > 0)
							{
                                arrow_go.transform.localPosition = (new Vector3(160f + resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
								pos.x -= 185f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
								pos.y += 70f * AppConfig.Instance.dialogsMulty;
							}
							else
							{
                                arrow_go.transform.localPosition = (new Vector3(-160f - resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
								pos.x += 185f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
								pos.y += 70f * AppConfig.Instance.dialogsMulty;
							}
						}

						gameObject.transform.localPosition = pos;}
						break;


					case 2:

						// Levels below 4: the arrow is turned 180° beneath the box, and the box
						// sits (195 + resizeValue) * dialogsMulty above the main target at the
						// same x.
						if(LevelModel.Instance.current_level < 4){
						shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_go.transform.localPosition = (new Vector3(0f, -90f - resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition;	
						pos.y = _main_target_go.transform.localPosition.y + 195f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;		
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
					
					case 3:
						// Level 3 only: both arrows are turned 180° and set left and right of the
						// box. The box height comes from Screen.height plus half of bg_go's y
						// scale, near x 0.
						if(LevelModel.Instance.current_level == 3){
				shown = true;
						
						NGUITools.SetActive(arrow_2_go, true);
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
				
						arrow_go.transform.localPosition = (new Vector3(-272f + resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
						
						arrow_2_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_2_go.transform.localPosition = (new Vector3(320f + resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
						
						pos = new Vector3(0f ,0f ,0f);
						pos.y = Screen.height * 0.69f * AppConfig.Instance.pixelSize  + bg_go.transform.localScale.y * 0.5f * AppConfig.Instance.pixelSize - resizeValue* AppConfig.Instance.dialogsMulty;
						pos.x = -1f * AppConfig.Instance.dialogsMulty - resizeValue * AppConfig.Instance.dialogsMulty;
						pos.z = -10f;	
						gameObject.transform.localPosition = pos;}
						break;
						
					case 4:
					// Level 1 only: the arrow is turned 90° on the box's left. The box x is
					// measured from the screen's left edge (minus half the width in pixelSize
					// units) plus (270 + resizeValue) * dialogsMulty, and y is at 0.75 of the
					// screen height.
					if(LevelModel.Instance.current_level == 1){
					shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
						
						arrow_go.transform.localPosition = (new Vector3(-160f - resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
						
						pos = _main_target_go.transform.localPosition
                            ;
						pos.x = - Screen.width * 0.5f * AppConfig.Instance.pixelSize + 270f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
						pos.y = Screen.height * 0.75f * AppConfig.Instance.pixelSize ;
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 5:
					// Level 4 only: x is the sum of both targets' local x, and y is 250 *
					// dialogsMulty above the main target minus resizeValue * dialogsMulty. pos
					// isn't taken from a target here, but all three components are set.
					if(LevelModel.Instance.current_level == 4){
					shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_go.transform.localPosition = (new Vector3(0f, -100f - resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						
						pos.y = _main_target_go.transform.localPosition.y + 250f * AppConfig.Instance.dialogsMulty - resizeValue * AppConfig.Instance.dialogsMulty;			
						pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;	
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 6:
					// Level 5 only: laid out like case 5 but lifted by (160 + resizeValue) *
					// dialogsMulty.
					if(LevelModel.Instance.current_level == 5){	
					shown = true;
						
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_go.transform.localPosition = (new Vector3(0f, -90f - resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						
						pos = _main_target_go.transform.localPosition;
						pos.y = _main_target_go.transform.localPosition.y + 160f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;		
						pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;	
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 11:
					// Level 11 only: the same left-edge layout as case 4, with 300, the arrow at
					// -180 and y at 0.67 of the screen height.
					if(LevelModel.Instance.current_level == 11){	
					shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
						arrow_go.transform.localPosition = (new Vector3(-180f - resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
						
						pos = _main_target_go.transform.localPosition;
						pos.x = - Screen.width * 0.5f * AppConfig.Instance.pixelSize + 300f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
						pos.y = Screen.height * 0.67f * AppConfig.Instance.pixelSize ;
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					// Has no layout, so shown stays false and the view is deactivated.
					case 12:
						break;

					case 13:
						
						// Level 25 only: case 1's layout, with side offsets of 140 and a 120 lift
						// when the box would be too low. Case 14 repeats it for level 36.
						if(LevelModel.Instance.current_level == 25){	
						shown = true;
						
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _target_go.transform.localPosition;	
						pos.x = _target_go.transform.localPosition.x;
						pos.y -= 170f *AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
                        if (pos.y < -Screen.height * AppConfig.Instance.pixelSize * 0.25f) //if pos.y is far from cell
							{								
								if (pos.x > 0)
								{
                                    arrow_go.transform.localPosition = (new Vector3(140f + resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
									pos.x -= 140f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
									pos.y += 120f * AppConfig.Instance.dialogsMulty;
								}
								else
								{
                                    arrow_go.transform.localPosition = (new Vector3(-140f - resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
									pos.x += 140f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
									pos.y += 120f * AppConfig.Instance.dialogsMulty;
								}
							}
						
						gameObject.transform.localPosition = pos;
					
						}
						break;

					case 14:
					
					if(LevelModel.Instance.current_level == 36){	
					shown = true;
						
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _target_go.transform.localPosition;	
						pos.x = _target_go.transform.localPosition.x;
						pos.y -= 170f *AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
                        if (pos.y < -Screen.height * AppConfig.Instance.pixelSize * 0.25f) //if pos.y is far from cell
							{								
								if (pos.x > 0)
								{
                                    arrow_go.transform.localPosition = (new Vector3(140f + resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
									pos.x -= 140f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
									pos.y += 120f * AppConfig.Instance.dialogsMulty;
								}
								else
								{
                                    arrow_go.transform.localPosition = (new Vector3(-140f - resizeValue, 0f, 0f)) * AppConfig.Instance.dialogsMulty;
									pos.x += 140f * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
									pos.y += 120f * AppConfig.Instance.dialogsMulty;
								}
							}
						
						gameObject.transform.localPosition = pos;
					
						}
						break;
						
					case 15:
					
					// Level 41 only: the arrow is turned -90° at (50, -180) * dialogsMulty without
					// resizeValue. The upright second arrow is measured from a full screen width
					// left of centre. The box sits 300 * dialogsMulty inside half the screen width
					// and 300 * dialogsMulty up.
					if(LevelModel.Instance.current_level == 41){	
					shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);		
						arrow_go.transform.localPosition = new Vector3(50 * AppConfig.Instance.dialogsMulty, -180 * AppConfig.Instance.dialogsMulty, 0); 						
						NGUITools.SetActive(arrow_2_go, true);						
						arrow_2_go.transform.localRotation = Quaternion.Euler(0,0,0); 
						arrow_2_go.transform.localPosition = new Vector3(-Screen.width * AppConfig.Instance.pixelSize + 340f * AppConfig.Instance.dialogsMulty, Screen.height * 0.5f * AppConfig.Instance.pixelSize - 260f * AppConfig.Instance.dialogsMulty, 0); 

						pos = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize - 300f * AppConfig.Instance.dialogsMulty - 0, 300f * AppConfig.Instance.dialogsMulty, -10);
						gameObject.transform.localPosition = pos;}
						break;
						
					case 16:
					
					// Level 57 only: the left-edge layout again, with 310, the arrow at -200 and y
					// at 0.65 of the screen height.
					if(LevelModel.Instance.current_level == 57){	
					shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 90);
						arrow_go.transform.localPosition = new Vector3(-200 - resizeValue, 0, 0) * AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition; 
						pos.x = - Screen.width * 0.5f * AppConfig.Instance.pixelSize + 310 * AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;
						pos.y = Screen.height * 0.65F * AppConfig.Instance.pixelSize;
						pos.z =  -10;
						gameObject.transform.localPosition = pos;
					}
					break;
						
					case 18:
						// Levels 2 and 3: arrow only, with background and label hidden. It is
						// placed like case 1 but without resizeValue and without the sideways
						// fallback.
						if(LevelModel.Instance.current_level == 2 || LevelModel.Instance.current_level == 3){
					
						shown = true;
						
						NGUITools.SetActive(bg_go, false);
						NGUITools.SetActive(label_go, false);
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _target_go.transform.localPosition;	
						pos.x = _target_go.transform.localPosition.x;
						pos.y -= 170f *AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
						
						gameObject.transform.localPosition = pos;}
						break;
				
					case 19:
						// Levels up to 4: the arrow-only form of case 2, without resizeValue.
						if(LevelModel.Instance.current_level <= 4){
						shown = true;
						NGUITools.SetActive(bg_go, false);
						NGUITools.SetActive(label_go, false);
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_go.transform.localPosition = (new Vector3(0f, -90f, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition;	
						pos.y = _main_target_go.transform.localPosition.y + 195f * AppConfig.Instance.dialogsMulty;		
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 20:
						// Level 11: the box sits 60 * dialogsMulty left of the main target's x and
						// (140 + resizeValue) * dialogsMulty below _target_go, with the arrow
						// above it.
						if(LevelModel.Instance.current_level == 11){
						shown = true;
						
					arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f))* AppConfig.Instance.dialogsMulty;
						pos = _target_go.transform.localPosition;	
						pos.x = _main_target_go.transform.localPosition.x - 60f* AppConfig.Instance.dialogsMulty;
						pos.y = _target_go.transform.localPosition.y * 1f - 140f * AppConfig.Instance.dialogsMulty - resizeValue* AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;

					case 21:
						// Level 11: the box sits below the main target by (140 + resizeValue) *
						// dialogsMulty at the same x, with the arrow above it. Cases 22 and 24 use
						// this same layout.
						if(LevelModel.Instance.current_level == 11){
						shown = true;
						
					arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition;	
						pos.y = _main_target_go.transform.localPosition.y * 1f - 140f * AppConfig.Instance.dialogsMulty - resizeValue * AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 22:
					case 24:
						if(LevelModel.Instance.current_level == 11){
						shown = true;
						
					arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
						arrow_go.transform.localPosition = (new Vector3(0f, 90f + resizeValue, 0f)) * AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition;	
						pos.y = _main_target_go.transform.localPosition.y * 1f - 140f * AppConfig.Instance.dialogsMulty - resizeValue * AppConfig.Instance.dialogsMulty;	
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
						
					case 23:
						// Level 11: above the main target with the arrow turned 180° beneath it,
						// as in case 2.
						if(LevelModel.Instance.current_level == 11){
						shown = true;
						
						arrow_go.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
						arrow_go.transform.localPosition = (new Vector3(0f, -90f - resizeValue, 0f))* AppConfig.Instance.dialogsMulty;
						pos = _main_target_go.transform.localPosition;	
						pos.y = _main_target_go.transform.localPosition.y + 195f* AppConfig.Instance.dialogsMulty + resizeValue * AppConfig.Instance.dialogsMulty;		
						pos.z = -10f;
						gameObject.transform.localPosition = pos;}
						break;
				}
				
				// Covers failed level tests, case 12 and any id without a case.
				if(!shown) NGUITools.SetActive(this.gameObject, false);
				
				// localRotation.z is the quaternion's z component, not degrees. 0° gives 0 and
				// 180° gives 1, so vertical arrows bob along y; 90° or -90° give about ±0.707, so
				// those arrows bob along x.
				pos = arrow_go.transform.localPosition;
				if(arrow_go.transform.localRotation.z == 0f || arrow_go.transform.localRotation.z == 1f)
					pos.y += _direction * _step;
				else
					pos.x += _direction * _step;
				
				// First leg: the arrow moves _step (10) units in the +_direction over 1 s, and
				// MoveArrow chains the later legs. Example: an arrow at y 90 goes to 100, then 90,
				// then 100.
				TweenPosition tp = TweenPosition.Begin(arrow_go, 1f, pos);
				tp.onFinished += MoveArrow;
				
				// The second arrow has no finish handler; it is moved along y alongside each leg
				// of the first arrow.
				if(NGUITools.GetActive(arrow_2_go))
				{
					pos = arrow_2_go.transform.localPosition;
					pos.y += _direction * _step;
					tp = TweenPosition.Begin(arrow_2_go, 1f, pos);
				}
				
				// Flipped so that the next leg, started by MoveArrow, goes back.
				_direction =  - _direction;
			}
		}
		
		private void MoveArrow(UITweener ui_tweener)
		{
			// Removed before the new tween subscribes it again, so each leg has exactly one
			// handler.
			ui_tweener.onFinished -= MoveArrow;
			
			// Uses the object that just finished, which is arrow_go, since only its tweens carry
			// this handler.
			GameObject go = ui_tweener.gameObject;
			Vector3 pos = go.transform.localPosition;
			if(go.transform.localRotation.z == 0f || go.transform.localRotation.z == 1f)
				pos.y += _direction * _step;
			else
				pos.x += _direction * _step;
			
			TweenPosition tp = TweenPosition.Begin(go, 1f, pos);
			tp.onFinished += MoveArrow;
			
			if(NGUITools.GetActive(arrow_2_go))
			{
				pos = arrow_2_go.transform.localPosition;
				pos.y += _direction * _step;
				tp = TweenPosition.Begin(arrow_2_go, 1f, pos);
			}
			
			_direction =  - _direction;
		}	 
		
		
		
	}
