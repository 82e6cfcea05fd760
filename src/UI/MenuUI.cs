using UnityEngine;
using FairyGUI;
using engine.utils;
using engine.Ad;
using engine.utils.bmob.utils;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game.UI
{
	/// <summary>
	/// 菜单UI：游戏首页
	/// </summary>
	public class MenuUI : MonoBehaviour
	{
		/// <summary>
		/// Title screen; any tap outside UI buttons starts the game.
		/// </summary>
		private GComponent _uiView;//主组件
		private GTextField _bestScoreTxt;//最佳分数
		private GButton _shareBtn;//分享
		private GButton _rankBtn;//排行
		private GButton _moreBtn;//更多
		private GButton _dingBtn;//顶

		void Awake()
		{
			_uiView = GetComponent<UIPanel>().ui;
		}

		void Start () {
			_bestScoreTxt = _uiView.GetChild("bestTxt").asTextField; 
			_bestScoreTxt.text = "BEST "+GameRole.inst.GetMaxScore();

			_shareBtn =  _uiView.GetChild("shareBtn").asButton;
			_rankBtn =  _uiView.GetChild("rankBtn").asButton;
			_moreBtn =  _uiView.GetChild("moreGameBtn").asButton;
			_dingBtn =  _uiView.GetChild("dingBtn").asButton;
			_shareBtn.onClick.Add(ClickShareBtn);
			_rankBtn.onClick.Add(ClickRankBtn);
			_moreBtn.onClick.Add(ClickMoreGameBtn);
			_dingBtn.onClick.Add (ClickDingBtn);

			// Resets state a previous run may have left: frozen time from a dialog, level, life
			// and score.
			Time.timeScale = 1;
			GameRole.inst.SetLevel(1);
			GameRole.inst.SetLife(1);
			GameRole.inst.ClearScore();
			Sounds.inst.StopBgMusic();

			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				GameCenterManager.GetInstance().Start();
			}
			//安卓双击退出
			gameObject.AddComponent<AndroidOneKeyDownExitApp>();
			//显示广告对话框
			AdManager.ShowOwnerAdDialog("ad_rand_index_owner", null);
			AppConfig.ShowRateDialog();
		}

		void Update()
		{
			// Stage.isTouchOnUI keeps taps on the share, rank, more or rating buttons from also
			// starting the game.
			if(Input.GetMouseButtonDown(0)){
				//判断是否是点击UI
				if(!Stage.isTouchOnUI)
					StartGame();
			}
		}

		/// <summary>
		/// 刷新命数
		/// </summary>
		/// <param name="cnt">Content.</param>
		public void UpdateLife(int cnt){
			
		}

		/// <summary>
		/// 点击顶按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickDingBtn(EventContext context)
		{
			AppConfig.Ding ();
		}

		/// <summary>
		/// 点击更多游戏按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickMoreGameBtn(EventContext context)
		{
			AppConfig.ShowAllApp ();
		}

		/// <summary>
		/// 点击排名按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickRankBtn(EventContext context)
		{
			GameRole.inst.ShowRank ();
		}

		/// <summary>
		/// 点击分享按钮
		/// </summary>
		/// <param name="context">Context.</param>
		void ClickShareBtn(EventContext context)
		{
			
			string shareTxt = "OMG!scored " + GameRole.inst.GetMaxScore() + " points in #Resurrection cat big escape.\n";
			AppConfig.ShareApp(shareTxt, string.Empty);
		}

		void StartGame()
		{
			// Pending menu ad dialogs are cancelled before leaving so they do not pop up over
			// gameplay.
			AdManager.CancelShowIndexOnceDialogNotification ();
			//关闭退出
			AdManager.CancelShowOwnerAdDialog ();
			SceneManager.LoadScene("Main");
		}
	}
}
