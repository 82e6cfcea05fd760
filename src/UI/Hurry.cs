/*
 * Shows a warning sprite that slides from just past the right wall to past the left wall while a
 * hurry sound plays. When it arrives, it hides the sprite, stops the sound and reports the running
 * show count to LevelManager. Awake starts a colour pulse that keeps running between shows, and
 * ClearHurry resets the count that each ShowHurry raises.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    /// <summary>
    /// 快跑提示管理
    /// </summary>
    public class Hurry : MonoBehaviour
    {
        public static Hurry inst;

        private Transform _transform;
        private SpriteRenderer _spriteRenderer;
        private GameObject _gameObject;

        public int hurryCnt;// 快跑提示次数

        private void Awake()
        {
            inst = this;
            _transform = transform;
            _gameObject = gameObject;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Loops forever (-1), tinting to red and back over 0.1 s each way.
            _spriteRenderer.DOColor(Color.red, 0.1f).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// 清除快跑提示
        /// </summary>
        public void ClearHurry()
        {
            hurryCnt = 0;
        }

        /// <summary>
        /// 显示快跑提示
        /// </summary>
        public void ShowHurry()
        {

            hurryCnt++;

            _gameObject.SetActive(true);

            // Viewport y 0.7 is 70% of the way up the screen; only its y is used, so the prompt
            // crosses at that height.
            Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector2(0f, 0.7f));

            Vector3 startPos = LevelManager.inst.rightWall._transform.position;
            startPos.x += 2f;
            startPos.y = pos.y;
            _transform.position = startPos;

            Vector3 endPos = LevelManager.inst.leftWall._transform.position;
            endPos.x -= 3f;

            _transform.DOMoveX(endPos.x, 3.5f).SetEase(Ease.Linear).OnComplete(HurryFinish);

            AudioManager.inst.PlayerHurrySound();
        }

        private void HurryFinish()
        {
            _gameObject.SetActive(false);
            AudioManager.inst.StopHurrySound();

            LevelManager.inst.SetHurry(hurryCnt);
        }
    }
}
