/*
 * Shows a leaderboard window. Each time it opens, it fills the owner's panel from local role data,
 * then issues two Bmob requests: one for the owner's stored score row and one for the top hundred
 * positive scores. Results arrive in coroutine callbacks that fill the panel and the row list. The
 * list renders rows on demand from that data through RenderListItem. A name-edit dialog, created
 * once and reused, calls back to push the new name into the panel and redraw the list.
 */
using UnityEngine;
using FairyGUI;
using System;
using engine.utils.bmob.utils;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiniJSON;
using engine;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game.Rank
{
    public class RankDialog : Window
    {
        GList _rankList;
        Controller _loadingStatus;
        GComponent _ownerPanle;
        GTextField _ownerBestScoreTxt;
        GButton _updateNameBtn;
        GTextField _ownerUserName;

        GGraph _modalBg;

        /// <summary>
        /// Raw result rows in server order, where index i is rank i+1; cleared before each load and
        /// on Close.
        /// </summary>
        List<Dictionary<string, object>> usersList = new List<Dictionary<string, object>>();

        /// <summary>
        /// Points at the owner's row from the top-hundred result when it is present, so the same
        /// dictionary is shared with usersList.
        /// </summary>
        Dictionary<string, object> ownerMap = new Dictionary<string, object>();
        SetUserNameDialog _setUserNameDialog;
        protected override void OnInit()
        {
            UIObjectFactory.SetPackageItemExtension(UIPackage.GetItemURL("UI", "RankItem"), typeof(RankItem));
            this.contentPane = UIPackage.CreateObject("UI", "RankDialog").asCom;
            this.Center();
            GObject closeBtn = this.contentPane.GetChild("closeBtn");
            closeBtn.onClick.Add(Close);

            _modalBg = contentPane.GetChild("modalBg").asGraph;
            _modalBg.visible = true;
            // Stretching the backdrop over the whole root and centring it on the window means a
            // click outside the dialog hits it and hides the window.
            _modalBg.size = new Vector2(GRoot.inst.width, GRoot.inst.height);
            _modalBg.x = this.width / 2 - _modalBg.width / 2;
            _modalBg.y = this.height / 2 - _modalBg.height / 2;
            _modalBg.onClick.Add(Hide);

            _rankList = contentPane.GetChild("rankList").asList;
            _rankList.itemRenderer = RenderListItem;
            _rankList.numItems = 0;

            // Index 0 shows the loading state; index 1 is set once rows arrive.
            _loadingStatus = contentPane.GetController("LoadingStatus");

            _ownerPanle = contentPane.GetChild("ownerPanel").asCom;
            _updateNameBtn = _ownerPanle.GetChild("updateNameBtn").asButton;
            _updateNameBtn.onClick.Add(ShowUpdateUserNameDialog);

            _ownerUserName = _ownerPanle.GetChild("ownerUserName").asTextField;
            _ownerBestScoreTxt = _ownerPanle.GetChild("ownerBestScoreTxt").asTextField;
        }

        void ShowUpdateUserNameDialog()
        {
            if (_setUserNameDialog == null)
            {
                _setUserNameDialog = new SetUserNameDialog();
                _setUserNameDialog.callback = SetNameCallback;
            }
            _setUserNameDialog.Show();
        }
        void SetNameCallback()
        {
            string name = GameRole.inst.GetOwnerUserName();
            _ownerUserName.text = name;
            // When the owner is in the top hundred, ownerMap is that same row, so this edit
            // changes the list data too; reassigning numItems below re-renders the rows with the
            // new name.
            ownerMap["username"] = name;
            _rankList.numItems = usersList.Count;
        }
        void RenderListItem(int index, GObject obj)
        {
            // This guard stops a render request beyond the loaded rows from indexing past the
            // list; such items keep their previous content.
            if (index < usersList.Count)
            {
                RankItem item = obj as RankItem;
                Dictionary<string, object> map = usersList[index];
                string score = string.Empty;
                string name = string.Empty;
                int rank = index + 1;
                object tmp;
                // Missing keys leave the field empty instead of failing.
                if (map.TryGetValue("score", out tmp))
                {
                    score = tmp.ToString();
                }
                if (map.TryGetValue("username", out tmp))
                {
                    name = tmp.ToString();
                }
                item.SetData(rank, name, score);
            }
        }

        protected override void OnShown()
        {
            // Returns to the loading state until the top-hundred query succeeds; the local values
            // are shown first and are overwritten if the owner query returns a row.
            _loadingStatus.selectedIndex = 0;
            _ownerUserName.text = GameRole.inst.GetOwnerUserName();
            _ownerBestScoreTxt.text = GameRole.inst.GetMaxScore() + string.Empty;
            LoadOwnerScore();
            LoadTop100User();

        }
        void LoadOwnerScore()
        {
            string objectId = GameRole.inst.GetObjectId();
            // Strips every character outside A-Z, a-z and 0-9 before the id is placed inside the
            // quoted query text; a null id becomes empty.
            string safeObjectId = objectId == null ? string.Empty : Regex.Replace(objectId, "[^A-Za-z0-9]", string.Empty);

            GameEngine.inst.StartCoroutine(BmobUtils.Sql("select username,score from GameScore where objectId='" + safeObjectId + "'", string.Empty, (txt, err) =>
            {
                if (LG.Debug) LG.i("LoadOwnerUser:" + txt);

                // Only the text is checked here, not err; an empty result list leaves the local
                // values in place.
                if (!string.IsNullOrEmpty(txt))
                {
                    Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
                    List<object> results = map["results"] as List<object>;
                    if (results.Count > 0)
                    {
                        Dictionary<string, object> score = results[0] as Dictionary<string, object>;
                        _ownerBestScoreTxt.text = score["score"] + string.Empty;
                        _ownerUserName.text = score["username"] + string.Empty;
                    }
                }
            }));
        }
        void LoadTop100User()
        {
            usersList.Clear();
            _rankList.numItems = 0;

            // Requests rows with a score above zero, sorted by score descending and then by
            // username, limited to 100.
            GameEngine.inst.StartCoroutine(BmobUtils.Find("GameScore", "{\"score\":{\"$gt\":0}}", "order=-score,username&count=100", (txt, err) =>
            {
                if (LG.Debug) LG.i("LoadScore Find...begin." + txt);

                // On error the loading state stays and the list stays empty.
                if (string.IsNullOrEmpty(err))
                {
                    Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
                    List<object> results = map["results"] as List<object>;
                    for (int index = 0; index < results.Count; index++)
                    {
                        Dictionary<string, object> item = results[index] as Dictionary<string, object>;
                        usersList.Add(item);
                        string objectId = item["objectId"] + string.Empty;
                        // Compares the trimmed local id with each row's objectId to find the
                        // owner's entry.
                        if (GameRole.inst.GetObjectId().Trim() == objectId)
                        {
                            ownerMap = item;
                        }
                    }
                    _rankList.numItems = usersList.Count;
                    _loadingStatus.selectedIndex = 1;
                }
            }));
        }
        void Close()
        {
            // Rows are discarded on close; OnShown reloads them.
            usersList.Clear();
            Hide();
        }
    }
}
