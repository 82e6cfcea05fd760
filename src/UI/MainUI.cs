/*
 * Runs the in-game HUD and its dialogs. Awake caches FairyGUI children, wires the pause button and
 * touch controls, and publishes this instance through the static inst. Each frame, Update advances
 * the score animation and, while gameState is Run, turns the held left or right zone into Player
 * movement and advances the run timer that calls Hurry at 30, 60 and 90 seconds. The pause,
 * game-over and revive dialogs are created on first show, set gameState and freeze Time.timeScale
 * at 0; the resume, replay, revive and menu paths set it back to 1. Score flows from the ScoreTip
 * methods through AddScore into GameRole and the animated score text.
 */
using UnityEngine;
using FairyGUI;
using engine.utils;
using engine.Ad;
using DG.Tweening;
using engine.utils.bmob.utils;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game.UI
{
	/// <summary>
	/// 游戏主界面
	/// </summary>
	public class MainUI : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake from the UIPanel's root component; every GetChild lookup below
		/// searches it.
		/// </summary>
		public GComponent _uiView;//主界面主组件

		//--------摇感-----------
		private GGraph _leftGraph;//摇感（左）
		private GGraph _rightGraph;//摇感（右）
		private GComponent _yaoGanCom;
		/// <summary>
		/// selectedIndex 0 is idle, 1 is left held and 2 is right held; Update reads it every frame
		/// to move the player, so it keeps its value until a touch end or CancelDirBtn sets it back
		/// to 0.
		/// </summary>
		private Controller _yaoGanStatus;
		private GButton _openDoorBtn;//开门按钮
		private Controller _openDoorBtnStatus;
		private GButton _shootBtn;//射击
		private Controller _shootBtnStatus;
		/// <summary>
		/// Its fill amount doubles as the shot cooldown: 0 means ready, ClickShootBtn sets it to 1
		/// and tweens it back to 0.
		/// </summary>
		private GImage _shootCdImage;

		//--------UI显示的变量-------------
		private GTextField _scoreTxt;//得分
		/// <summary>
		/// Advanced by Update only while gameState is Run or LevelFinish.
		/// </summary>
		private FGUIAddNumAnim _scoreAddNumAnim;//得分进度动画
		private GTextField _bestTxt;//历史最高分
		private GTextField _levelTxt;//等级
		/// <summary>
		/// Set in Awake to the most recent MainUI; other code reaches the HUD through it.
		/// </summary>
		public static MainUI inst;
		/// <summary>
		/// Run enables input, movement and the timer; the dialogs set Pause or GameOver.
		/// </summary>
		public GameState gameState = GameState.None;//游戏状态
		private GObjectPool _objectPool;//对象池，用于UI元素的回收
		private Transform _transform;
		private GButton _pauseBtn;//暂停按钮
		private GTextField _lifeTxt;//生命数量
		private GTextField _timeTxt;//游戏时间
		private GComponent _levelTipCom;//关卡提示
		private GTextField _levelTiplevelTxt;
		//-------暂停对话框---------
		private GComponent _pauseDialogCom;
		private GComponent _gameOverDialogCom;
		//水晶加一命
		private GComponent jlLifeTipCom;
		//复活广告
		private GComponent _gameOverFHAdDialog;

		void Awake()
		{
			MainUI.inst = this;
			_transform = transform;
			// Requires a UIPanel on the same GameObject.
			_uiView = GetComponent<UIPanel>().ui;
			_objectPool = new GObjectPool(_transform);

			_scoreTxt = _uiView.GetChild("scoreTxt").asTextField;
			_bestTxt = _uiView.GetChild("bestTxt").asTextField;
			_levelTxt = _uiView.GetChild("levelTxt").asTextField;
			_levelTipCom = _uiView.GetChild("levelTipCom").asCom;
			// This levelTxt is the child inside the level tip, not the top-level level label read
			// just above.
			_levelTiplevelTxt = _levelTipCom.GetChild("levelTxt").asTextField;
			_lifeTxt = _uiView.GetChild("lifeCom").asCom.GetChild("txt").asTextField;
			_timeTxt = _uiView.GetChild("timeTxt").asTextField;
			_pauseBtn = _uiView.GetChild("pauseBtn").asButton;
			_pauseBtn.onClick.Add(ClickPauseBtn);
			_scoreAddNumAnim = new FGUIAddNumAnim(_scoreTxt,"SCORE ");

			InitYaoGanData();
			// Reads GameRole.inst, so GameRole must already exist when this Awake runs.
			UpdateLife(GameRole.inst.GetLife());
		}

		void Start()
		{
		}

		/// <summary>
		/// 更新最高分
		/// </summary>
		public void UpdateBastScore()
		{
			_bestTxt.text = "BEST " + GameRole.inst.GetMaxScore();
		}

		/// <summary>
		/// 点击暂停按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickPauseBtn(EventContext context)
		{
			ShowPauseDialog();
		}

		/// <summary>
		/// 显示暂停对话框
		/// </summary>
		void ShowPauseDialog()
		{
			// A pause click after game over or during the death state does nothing.
			if(gameState == GameState.GameOver || Player.inst.PlayerState == PlayerState.Death){
				return;
			}
			// Only a running game can pause; LevelFinish or an existing Pause ignores the click.
			if(gameState != GameState.Run){
				return;
			}
			// Built on first use only, so InitPauseDialogData attaches its click handlers once.
			if(_pauseDialogCom == null){
				_pauseDialogCom = UIPackage.CreateObject("UI","PauseDialog").asCom;
				InitPauseDialogData();
				_uiView.AddChild(_pauseDialogCom);
			}
			_pauseDialogCom.MakeFullScreen();
			// A selected toggle means off, so the buttons are synced to the inverse of the Sounds
			// flags.
			SwitchSoundMusic(_pauseDialogCom);
			_pauseDialogCom.visible = true;
			gameState = GameState.Pause;
			// With time frozen, Time.deltaTime is 0 and the run timer in UpdateGameTime stops.
			Time.timeScale = 0;
			// Clears any held direction so the player does not keep walking once play resumes.
			CancelDirBtn();
			AdManager.ShowDialog("ad_rand_pause", null);
			AdManager.ShowBanner (AdAlign.Bottom, "isShowBanner");
		}

		/// <summary>
		/// 设置等级标题
		/// </summary>
		/// <param name="level">Level.</param>
		public void SetLevelTitle(int level)
		{
			_levelTxt.text = "Lv"+level;
		}

		/// <summary>
		/// 显示死亡后对话框
		/// </summary>
		public void ShowGameOverDialog()
		{
			if(_gameOverDialogCom == null){
				_gameOverDialogCom = UIPackage.CreateObject("UI","GameoverDialog").asCom;
				InitGameOverDialogData();
				_uiView.AddChild(_gameOverDialogCom);
			}
			_gameOverDialogCom.MakeFullScreen();
			SwitchSoundMusic(_gameOverDialogCom);
			_gameOverDialogCom.visible = true;
			gameState = GameState.GameOver;
			Time.timeScale = 0;
			CancelDirBtn();
			AdManager.ShowDialog("ad_rand_gameover", null);
			AdManager.ShowBanner (AdAlign.Bottom, "isShowBanner");
		}
	
		/// <summary>
		/// Revives after a rewarded video with one life, then reloads the current level. Unlike the
		/// replay button, it keeps the level and the score.
		/// </summary>
		void FH(){
			GameRole.inst.SetLife(1);
			GameRole.inst.flashCount = 0;
			gameRunTime = 0;
			UpdateLife(GameRole.inst.GetLife());
			//加载当前关卡
			LevelManager.inst.LoadLevel(GameRole.inst.GetLevel());
			gameState = GameState.Run;
			Time.timeScale = 1;
			Player.inst.RestFH();
		}

		/// <summary>
		/// 初始对话框对话内容数据
		/// </summary>
		void InitGameOverDialogData()
		{
			GButton replayBtn = _gameOverDialogCom.GetChild("replayBtn").asButton;
			// Replay starts over from level 1 with one life and zero score.
			replayBtn.onClick.Add(delegate() {
				GameRole.inst.SetLife(1);
				GameRole.inst.SetLevel(1);
				GameRole.inst.ClearScore();
				GameRole.inst.flashCount = 0;
				gameRunTime = 0;
				// Resets the animated score text so it does not keep counting from the old total.
				_scoreAddNumAnim.ClearVal();
				UpdateLife(GameRole.inst.GetLife());
				//加载当前关卡
				LevelManager.inst.LoadLevel(GameRole.inst.GetLevel());
				gameState = GameState.Run;
				Time.timeScale = 1;
				_gameOverDialogCom.visible = false;
				AdManager.HideBanner();
			});
			GButton goMenu = _gameOverDialogCom.GetChild("goMenuBtn").asButton;
			goMenu.onClick.Add(delegate() {
				Time.timeScale = 1;
				// Time.timeScale is global and stays in effect across scene loads, so it is
				// restored before the Menu scene loads.
				SceneManager.LoadScene("Menu");
				AdManager.HideBanner();
			});
			GButton musicBtn = _gameOverDialogCom.GetChild("musicBtn").asButton;
			musicBtn.onClick.Add(delegate() {
				// IsMusic becomes the inverse of the toggle; this dialog also calls StopBgMusic
				// after either change.
				Sounds.inst.IsMusic = !musicBtn.selected;
				Sounds.inst.StopBgMusic();
			});
			GButton soundBtn = _gameOverDialogCom.GetChild("soundBtn").asButton;
			soundBtn.onClick.Add(delegate() {
				Sounds.inst.IsSound = !soundBtn.selected;
			});
		}

		/// <summary>
		/// 显示等级提示
		/// </summary>
		/// <param name="level">Level.</param>
		public void ShowLevelTip(int level){
			// Appending string.Empty converts the int to text.
			_levelTiplevelTxt.text = level+string.Empty;
			Transition showLevelTipAction = _uiView.GetTransition("showLevelTipAction");
			showLevelTipAction.Play(delegate() {
			});
		}

		/// <summary>
		/// 初始话暂停对话框数据
		/// </summary>
		void InitPauseDialogData()
		{
			GButton startGameBtn = _pauseDialogCom.GetChild("startGameBtn").asButton;
			startGameBtn.onClick.Add(delegate() {
				gameState = GameState.Run;
				Time.timeScale = 1;
				_pauseDialogCom.visible = false;
				AdManager.HideBanner();
			});
			GButton goMenu = _pauseDialogCom.GetChild("goMenuBtn").asButton;
			goMenu.onClick.Add(delegate() {
				Time.timeScale = 1;
				SceneManager.LoadScene("Menu");
				AdManager.HideBanner();
			});
			GButton musicBtn = _pauseDialogCom.GetChild("musicBtn").asButton;
			musicBtn.onClick.Add(delegate() {
				Sounds.inst.IsMusic = !musicBtn.selected;
			});
			GButton soundBtn = _pauseDialogCom.GetChild("soundBtn").asButton;
			soundBtn.onClick.Add(delegate() {
				Sounds.inst.IsSound = !soundBtn.selected;
			});
		}

		/// <summary>
		/// 切换音乐音效开关
		/// </summary>
		/// <param name="com">Com.</param>
		void SwitchSoundMusic(GComponent com){
			// The component passed in must have both musicBtn and soundBtn children.
			GButton musicBtn = com.GetChild("musicBtn").asButton;
			musicBtn.selected = !Sounds.inst.IsMusic;
			GButton soundBtn = com.GetChild("soundBtn").asButton;
			soundBtn.selected = !Sounds.inst.IsSound;
		}

		/// <summary>
		/// 添加得分
		/// </summary>
		/// <param name="score">Score.</param>
		public void AddScore(int score){
			// GameRole.AddScore returns the new total, which the animation counts toward.
			int totalScore = GameRole.inst.AddScore(score);
			_scoreAddNumAnim.Add(score,totalScore);
			// GameRole decides from the total whether a bonus life was earned; only then is the
			// life text refreshed.
			if(GameRole.inst.CheckJLLife(totalScore)){
				ShowJLLifeTip();
				UpdateLife(GameRole.inst.GetLife());
			}
		}

		/// <summary>
		/// 显示加一命提示
		/// </summary>
		public void ShowJLLifeTip()
		{
			if(jlLifeTipCom == null){
				jlLifeTipCom = UIPackage.CreateObject("UI","AddLifeTip").asCom;
				_uiView.AddChild(jlLifeTipCom);
			}
			jlLifeTipCom.visible = true;
			Sounds.inst.PlayOneShotSound("UI","JLLife");
			Vector2 playerPos = Player.inst.GetPlayerCenterPos();
			// The tip appears half a world unit above the player's centre, converted into GRoot
			// local coordinates.
			playerPos.y += 0.5f;
			jlLifeTipCom.position = GRoot.inst.WorldToLocal(playerPos);
			jlLifeTipCom.GetTransition ("t0").Play ();
		}

		//显示死亡复活广告
		public void ShowGameOverOrFHAdDialog()
		{
			// Revive is offered only past level 1, with a rewarded video loaded, and when the
			// isUseFH ad parameter allows it. At level 1 the plain game-over dialog always shows.
			if( GameRole.inst.GetLevel() > 1 && AdManager.IsLoadedRewardedVideo() && Param.inst.RandAdParams("isUseFH")){
				ShowGameOverFHAdDialog();
			}else{
				ShowGameOverDialog();
			}
		}

		//显示复活广告
		public void ShowGameOverFHAdDialog()
		{
			// Handlers are attached once, when the dialog is first created.
			if(_gameOverFHAdDialog == null){
				_gameOverFHAdDialog = UIPackage.CreateObject("UI","GameOverAdDialog").asCom;
				GButton closeBtn = _gameOverFHAdDialog.GetChild("closeBtn").asButton;
				closeBtn.onClick.Add(delegate() {
					AdManager.HideBanner();
					_gameOverFHAdDialog.visible = false;
					// Declining leads to the normal game-over dialog, which sets GameOver again
					// and shows its own ads.
					ShowGameOverDialog();
				});
				GButton showAdBtn = _gameOverFHAdDialog.GetChild("showAdBtn").asButton;
				showAdBtn.onClick.Add(delegate() {
					AdManager.HideBanner();
					// The dialog is hidden and FH runs only from the callback passed to
					// ShowRewardedVideo.
					AdManager.ShowRewardedVideo(delegate() {
						_gameOverFHAdDialog.visible = false;
						FH();
					});
				});
				_uiView.AddChild(_gameOverFHAdDialog);
			}
			_gameOverFHAdDialog.MakeFullScreen();
			_gameOverFHAdDialog.visible = true;
			// GameOver makes ShowPauseDialog ignore the pause button while this dialog is up.
			gameState = GameState.GameOver;
			Time.timeScale = 0;
			CancelDirBtn();
		}

		/// <summary>
		/// 显示得分分数,得分的分数
		/// </summary>
		/// <returns>The score tip.</returns>
		public void ShowScoreTip(int score,Vector3 worldPos){
			// Pooled objects must carry a ScoreTips component.
			GameObject go = PoolManager.inst.scoreTipPool.Obtain();
			ScoreTips tip = go.GetComponent<ScoreTips>();
			tip._transform.position = worldPos;
			tip.SetText(score+string.Empty);
			AddScore(score);
		}

		/// <summary>
		/// 显示获取到的(不用添加到分数)
		/// </summary>
		/// <param name="score">Score.</param>
		/// <param name="scoreTxt">Score text.</param>
		/// <param name="worldPos">World position.</param>
		public void ShowScoreTip(int score,string scoreTxt,Vector3 worldPos)
		{
			GameObject go = PoolManager.inst.scoreTipPool.Obtain();
			ScoreTips tip = go.GetComponent<ScoreTips>();
			tip._transform.position = worldPos;
			// Shows the caller's text instead of the number; the score is still added to the total
			// below.
			tip.SetText (scoreTxt);
			AddScore(score);
		}

		/// <summary>
		/// 显示移动消失的得分
		/// </summary>
		/// <param name="score">Score.</param>
		/// <param name="scoreTxt">Score text.</param>
		/// <param name="worldPos">World position.</param>
		public void ShowMoveScoreTip(int score,string scoreTxt,Vector3 worldPos,int dir)
		{
			GameObject go = PoolManager.inst.scoreTipPool.Obtain();
			ScoreTips tip = go.GetComponent<ScoreTips>();
			tip._transform.position = worldPos;
			// dir is passed to MoveSetText with the text.
			tip.MoveSetText (scoreTxt,dir);
			AddScore(score);
		}

		/// <summary>
		/// 初始化摇杆事件
		/// </summary>
		void InitYaoGanData(){
			
			_yaoGanCom = _uiView.GetChild("yaoGanCom").asCom;
			_leftGraph = _yaoGanCom.GetChild("left").asGraph;
			// Touch begin sets the direction and touch end clears it; the end handlers also stop
			// the player's run.
			_leftGraph.onTouchBegin.Add(TouchLeft);
			_leftGraph.onTouchEnd.Add(TouchLeftEnd);
			_rightGraph = _yaoGanCom.GetChild("right").asGraph;
			_rightGraph.onTouchBegin.Add(TouchRight);
			_rightGraph.onTouchEnd.Add(TouchRightEnd);
			_yaoGanStatus = _yaoGanCom.GetController("status");

			_openDoorBtn = _uiView.GetChild("openDoorBtn").asButton;
			_openDoorBtn.onTouchBegin.Add(TouchOpenDoor);
			_openDoorBtn.onTouchEnd.Add(TouchOpenDoorEnd);
			_openDoorBtnStatus = _openDoorBtn.GetController("status");

			_shootBtn = _uiView.GetChild("shootBtn").asButton;
			_shootBtn.onTouchBegin.Add(ClickShootBtn);
			_shootBtn.onTouchEnd.Add(ClickShootBtnEnd);
			_shootBtnStatus = _shootBtn.GetController("status");

			// The child n14 of the shoot button is the cooldown overlay image.
			_shootCdImage = _shootBtn.GetChild("n14").asImage;
		}

		public void RestShootBullet()
		{
			_shootBtnStatus.selectedIndex = 0;
			_shootCdImage.fillAmount = 0;
		}

		/// <summary>
		/// 点击射击按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickShootBtn(EventContext context)
		{
			// The shot requires the player's Run state and a cooldown that has fully returned to
			// 0.
			if(Player.inst._moveJumpControl.PlayerState == PlayerState.Run && _shootCdImage.fillAmount == 0){
				Player.inst.ShootGun();
				_shootCdImage.fillAmount = 1;
				// Tweens the fill from 1 to 0 over one second at a linear rate. For example, 0.4 s
				// after a shot the fill is 0.6, and the button is ready again when it reaches 0.
				DOTween.To(delegate() {
					return _shootCdImage.fillAmount;
				}, delegate(float x) {
					_shootCdImage.fillAmount = x;
				}, 0, 1).SetEase(Ease.Linear);
			}
		
		}

		void ClickShootBtnEnd(){
		}

		/// <summary>
		/// 点击打开门按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void TouchOpenDoorEnd(EventContext context)
		{
			_openDoorBtnStatus.selectedIndex = 0;
		}

		/// <summary>
		/// 点击打开门按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void TouchOpenDoor(EventContext context)
		{
			// The door only toggles while the player is in its Run state.
			if(Player.inst._moveJumpControl.PlayerState == PlayerState.Run){
				_openDoorBtnStatus.selectedIndex = 1;
				Player.inst.SwitchDoor();
			}
		}

		/// <summary>
		/// 点击摇杆左界面
		/// </summary>
		void TouchLeftEnd()
		{
			_yaoGanStatus.selectedIndex = 0;
			Player.inst._moveJumpControl.StopRun();
		}

		/// <summary>
		/// 点击摇杆右结束
		/// </summary>
		void TouchRightEnd()
		{
			_yaoGanStatus.selectedIndex = 0;
			Player.inst._moveJumpControl.StopRun();
		}

		/// <summary>
		/// 点击摇杆左
		/// </summary>
		/// <param name="context">Context.</param>
		void TouchLeft(EventContext context)
		{
			// Captures the touch so this graph still gets the touch end when the finger slides off
			// it.
			context.CaptureTouch();
			_yaoGanStatus.selectedIndex = 1;
		}

		/// <summary>
		/// 点击摇杆右
		/// </summary>
		/// <param name="context">Context.</param>
		void TouchRight(EventContext context)
		{
			context.CaptureTouch();
			_yaoGanStatus.selectedIndex = 2;
		}

		/// <summary>
		/// 刷新命数
		/// </summary>
		/// <param name="cnt">Content.</param>
		public void UpdateLife(int cnt){
			_lifeTxt.text = "x"+cnt;
		}

		/// <summary>
		/// 所有按键设置为早状态
		/// </summary>
		public void CancelDirBtn()
		{
			// Resets the direction and the door button; the shoot cooldown is left as it is.
			_yaoGanStatus.selectedIndex = 0;
			_openDoorBtnStatus.selectedIndex = 0;
		}

		/// <summary>
		/// 游戏总时间
		/// </summary>
		public float gameRunTime = 0;

		/// <summary>
		/// 刷新游戏时间
		/// </summary>
		void UpdateGameTime()
		{
			gameRunTime += Time.deltaTime;
			// F1 gives one decimal place; for example, 12.34 seconds is shown as TIME 12.3s.
			_timeTxt.text = "TIME "+string.Format("{0:F1}s",gameRunTime);
			// hurryCnt picks the next threshold: 0 waits for 30 s, 1 for 60 s, 2 for 90 s, and 3
			// or more never fires. This method calls ShowHurry on every frame past the current
			// threshold and does not advance hurryCnt itself.
			switch (Hurry.inst.hurryCnt) {
			case 0:
				if(gameRunTime>= 30){
					Hurry.inst.ShowHurry();
				}
				break;
			case 1:
				if(gameRunTime >= 60){
					Hurry.inst.ShowHurry();
				}
				break;
			case 2:
				if(gameRunTime >= 90){
					Hurry.inst.ShowHurry();
				}
				break;
			default:
				break;
			}
		}

		void Update()
		{
			// The score animation also runs during LevelFinish and freezes during Pause and
			// GameOver.
			if(gameState == GameState.Run || gameState == GameState.LevelFinish){
				_scoreAddNumAnim.Update();
			}
			if(gameState == GameState.Run){
				// While the player is dead there is no movement, zone check or timer update.
				if(Player.inst.PlayerState == PlayerState.Death){
					return;
				}
				//进行摇感判断，控制角色移动
				if(_yaoGanStatus.selectedIndex == 1){
					Player.inst.ProcessMove(-1);
				}else if(_yaoGanStatus.selectedIndex == 2){
					Player.inst.ProcessMove(1);
				}
				// While the pointer is held on a zone, its onTouchBegin fires again each frame.
				// Sliding from one zone into the other therefore switches direction without
				// lifting the finger.
				if(Input.GetMouseButton(0)){
					GObject obj = GRoot.inst.touchTarget;
					if(obj == _leftGraph || obj == _rightGraph){
						obj.onTouchBegin.Call();
					}
				}
				// The timer counts only while the game is running.
				UpdateGameTime();
			}
		}
	}
}
