/*
 * Toggles a full-screen loading view: the component registers itself as the shared instance and
 * starts hidden, and the show and hide calls swap it with the main UI while moving the background
 * layer up and back.
 */
using UnityEngine;
using FairyGUI;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game
{
    public class Loading : MonoBehaviour
    {
        public static Loading inst;
        [HideInInspector]
        public GameObject _gameObject;
        private GComponent _uiView;
        private GTextField _loadTxt;

        private void Awake()
        {
            inst = this;
            _gameObject = gameObject;
            // Starts hidden until ShowLoading is called.
            _gameObject.SetActive(false);
        }

        void Start()
        {
            _uiView = GetComponent<UIPanel>().ui;
        }

        public void ShowLoading()
        {
            Bg.inst.MoveTopLayer();
            MainUI.inst._uiView.visible = false;
            _gameObject.SetActive(true);
        }

        public void HideLoading()
        {
            MainUI.inst._uiView.visible = true;
            Bg.inst.RestLayer();
            _gameObject.SetActive(false);
        }
    }
}
