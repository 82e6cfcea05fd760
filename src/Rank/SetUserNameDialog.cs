/*
 * A modal dialog for editing the owner's name: each time it opens it loads the current name into
 * the input, and OK stores non-empty text through GameRole, runs the optional callback, then
 * hides.
 */
using UnityEngine;
using FairyGUI;
using System;

namespace Assets.Scripts.Game.Rank
{
    public class SetUserNameDialog : Window
    {
        private GButton OKBtn;
        private GButton closeBtn;
        private GTextInput input;
        /// <summary>
        /// Set by the opener; invoked after OK, not after closing.
        /// </summary>
        public Action callback;

        protected override void OnInit()
        {
            this.contentPane = UIPackage.CreateObject("UI", "SetUserNameDialog").asCom;
            this.Center();

            OKBtn = this.contentPane.GetChild("okBtn").asButton;
            OKBtn.onClick.Add(OK);

            input = this.contentPane.GetChild("inputTxt").asTextInput;
            closeBtn = this.contentPane.GetChild("closeBtn").asButton;
            closeBtn.onClick.Add(Close);

            this.modal = true;
        }

        protected override void OnShown()
        {
            input.text = GameRole.inst.GetOwnerUserName();
        }
        void Close()
        {
            Hide();
        }
        void OK()
        {
            string text = input.text;
            // Empty input keeps the old name, but the callback still runs.
            if (!string.IsNullOrEmpty(text))
            {
                GameRole.inst.SetOwnerUserName(text);
            }
            if (callback != null)
                callback();
            Hide();
        }

    }
}
