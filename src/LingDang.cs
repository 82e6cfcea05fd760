/*
 * Hangs and swings in a looping tween until the player touches it, then falls under gravity and
 * knocks out enemies it hits on the way down. Each enemy hit is deactivated, scored and kept in a
 * list. Below the screen the object hands that list and its starting position to LevelManager,
 * then destroys itself. isDown separates the phases: touches start the fall only while swinging,
 * and enemies count only while falling.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
namespace Assets.Scripts.Game
{
    public class LingDang:MonoBehaviour
    {
        private bool isDown = false;

        private Transform _transform;

        private Rigidbody2D _r2d;

        private GameObject _gameObject;

        private Vector3 createPoint;

        private List<EnemyControl> enemyList = new List<EnemyControl>();
        private void Awake()
        {
            _transform = transform;
            _gameObject = gameObject;
            _r2d = _transform.GetComponent<Rigidbody2D>();
            // Gravity stays off while swinging, so the body hangs at its start point, which is
            // recorded here for respawning.
            _r2d.gravityScale = 0;

            createPoint = _transform.position;
        }
        private void Start()
        {
            // Infinite yoyo rotation. StartDown kills it before the fall, or the tween would keep
            // overriding the rotation while the body drops.
            _transform.DORotate(new Vector3(0, 0, 35), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            switch(collision.tag)
            {
                case "Player":
                    if (!isDown)
                    {
                        StartDown();
                    }
                    break;
                case "Enemy":
                    if(isDown)
                    {

                        // Default score is 300 and enemyType 2 is worth 1000. Enemies with IsWDCat
                        // set are ignored entirely.
                        int score = 300;
                        EnemyControl ec = collision.gameObject.GetComponent<EnemyControl>();
                        if(!ec.IsWDCat)
                        {
                            if (ec.enemyType== 2)
                            {
                                score = 1000;
                            }
                            ec._gameObject.SetActive(false);
                            enemyList.Add(ec);

                            Assets.Scripts.Game.UI.MainUI.inst.ShowScoreTip(score,ec._transform.position);
                        }
                    }
                    break;
            }
        }

        public void FixedUpdate()
        {
            if(isDown)
            {
                // Below y = -7 the fall ends. The collected enemies are recreated at createPoint
                // before the list is cleared and the object destroyed.
                if(_transform.position.y < -7)
                {
                    isDown = false;

                    LevelManager.inst.CreateNewEnemyAtCreatePoint(enemyList, createPoint);
                    enemyList.Clear();
                    _r2d.gravityScale = 0;
                    Destroy(_gameObject);
                }
            }
        }


        private void StartDown()
        {
            isDown = true;
            _transform.DOKill(false);
            _transform.rotation = Quaternion.identity;
            _r2d.gravityScale = 1;
        }
    }
}
