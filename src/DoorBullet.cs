/*
 * Moves a pooled projectile sideways at the player's speed in the direction given to SetDir.
 * Enemies it touches become its children, so they ride along with it. Leaving the span between the
 * level walls, or the level finishing, deactivates the carried enemies, shows a score and asks the
 * level manager to spawn replacements. The player dying while the game runs only puts them back,
 * with no score. Each way out returns the object to the pool once, guarded by isFree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game
{
    public class DoorBullet : MonoBehaviour
    {
        [HideInInspector] public Transform _transform;
        [HideInInspector] public GameObject _gameObject;
        SpriteRenderer[] spriteRendererList;
        int dir;
        /// <summary>
        /// Set by Free and cleared by SetDir. It stops later Update frames from stopping the sound
        /// and freeing the object again.
        /// </summary>
        bool isFree;
        /// <summary>
        /// Enemies caught during the current flight. Both release paths empty it.
        /// </summary>
        List<EnemyControl> enemyList = new List<EnemyControl>();

        void Awake()
        {
            _transform = this.transform;
            _gameObject = gameObject;
            spriteRendererList = this.GetComponentsInChildren<SpriteRenderer>();
        }

        // Use this for initialization
        void Start()
        {
            // Start runs once per component instance. The tweens it creates loop without end, so
            // SetDir does not set them up again.
            ShowAnim();
        }

        // Update is called once per frame
        void Update()
        {
            // The speed follows Player.inst.speed each frame. A game state other than Run or
            // LevelFinish leaves the bullet standing with its enemies.
            if (MainUI.inst.gameState == GameState.Run && Player.inst.PlayerState != PlayerState.Death)
            {
                _transform.Translate(dir * Player.inst.speed * Time.deltaTime, 0, 0);
                CheckBounds();
            }
            else if (MainUI.inst.gameState == GameState.Run && Player.inst.PlayerState == PlayerState.Death)
            {
                RestEnemyList();
                Free();
            }
            else if (MainUI.inst.gameState == GameState.LevelFinish)
            {
                RemoveEnemyList();
                Free();
            }
        }

        void Free()
        {
            if (!isFree)
            {
                AudioManager.inst.StopDoorBulletSound();
                isFree = true;
                engine.pools.Pools.Free(_gameObject, false);
            }
        }

        /// <summary>
        /// Must follow each Obtain: it re-arms Free and sets the travel sign (Door passes -1 or
        /// +1). A positive dir gives a negative x scale.
        /// </summary>
        public void SetDir(int dir)
        {
            isFree = false;
            if (engine.utils.Sounds.inst.IsSound)
            {
                AudioManager.inst.PlayDoorBulletSound();
            }
            //将缩放值设置为正，方向.
            if (dir > 0)
            {
                Vector3 tmpScale = _transform.localScale;
                tmpScale.x = -Mathf.Abs(tmpScale.x);
                _transform.localScale = tmpScale;
            }
            else
            {
                Vector3 tmpScale = _transform.localScale;
                tmpScale.x = Mathf.Abs(tmpScale.x);
                _transform.localScale = tmpScale;
            }
            // dir is used by Update for movement and by RemoveEnemyList to send the score tip the
            // other way.
            this.dir = dir;
        }

        //释放上个关闲里的怪物，重新开始.
        void RestEnemyList()
        {
            // Returns enemies to the level's enemy holder and hides them, with no score and no
            // respawn request.
            if (enemyList.Count > 0)
            {
                for (int i = 0; i < enemyList.Count; i++)
                {
                    EnemyControl ec = enemyList[i];
                    ec._transform.parent = LevelManager.inst.nowLevel._enemyListTransform;
                    ec._gameObject.SetActive(false);
                }
                enemyList.Clear();
            }
        }

        //检查是否在墙边界.
        void CheckBounds()
        {
            Vector2 leftPos = LevelManager.inst.leftWall._transform.position;
            Vector2 rightPos = LevelManager.inst.rightWall._transform.position;
            Vector2 myPos = _transform.position;
            // The margins are uneven. With the left wall at x = -8, the bullet is released once
            // its x drops below -13, and on the right once x passes the wall plus 3.
            if (myPos.x < leftPos.x - 5f || myPos.x > rightPos.x + 3f)
            {
                RemoveEnemyList();
                Free();
            }
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            //判定敌人与子弹的碰撞
            EnemyControl ec = collision.gameObject.GetComponent<EnemyControl>();
            // Skips type-3 enemies and any already marked isShotMe. Parenting to the bullet lets
            // Translate carry the enemy.
            if (ec != null && !ec.IsWDCat && !ec._moveJumpControl.isShotMe)
            {
                ec._moveJumpControl.ShotMe();
                ec._transform.parent = _transform;
                ec._moveJumpControl.SetSpriteRenderLayerName("Bullet");
                enemyList.Add(ec);
            }
        }

        void RemoveEnemyList()
        {
            // Set when any caught enemy has enemyType 2, which doubles the score.
            bool existDaoJu = false;
            for (int i = 0; i < enemyList.Count; i++)
            {
                EnemyControl ec = enemyList[i];
                ec._transform.parent = LevelManager.inst.nowLevel._enemyListTransform;
                ec._gameObject.SetActive(false);
                if (ec.enemyType == 2)
                {
                    existDaoJu = true;
                }
            }
            if (enemyList.Count > 0)
            {
                // Three caught enemies give 600. If one is type 2, the tip reads "600x2" and 1200
                // is awarded. Otherwise the tip is just "600".
                int enemyScore = CalcScore(enemyList.Count);
                string scoreTip = string.Empty;
                if (existDaoJu)
                {
                    int daoJuScorexCnt = 2;
                    scoreTip = enemyScore + "x" + daoJuScorexCnt;
                    enemyScore = enemyScore * daoJuScorexCnt;
                }
                int scoreDir = this.dir * -1;//得分的方向，如果cat是往右走，得分就向左显示.
                if (string.IsNullOrEmpty(scoreTip))
                {
                    MainUI.inst.ShowMoveScoreTip(enemyScore, enemyScore + string.Empty, _transform.position, scoreDir);
                }
                else
                {
                    MainUI.inst.ShowMoveScoreTip(enemyScore, scoreTip, _transform.position, scoreDir);
                }
                // The list is handed over before the Clear below, so the level manager sees the
                // caught enemies.
                LevelManager.inst.CreateNewEnemyAtCreatePoint(enemyList);
            }
            enemyList.Clear();
        }
        /// <summary>
        /// 按消灭怪物数量计算分数.
        /// </summary>
        /// <returns></returns>
        private int CalcScore(int cnt)
        {
            return 200 * cnt;
        }

        void ShowAnim()
        {
            if (LG.Debug)
            {
                Debug.Log("DoorBullet ShowAnim:" + spriteRendererList.Length);
            }
            // Each sprite tweens to white in 0.15 s, then back to the colour it had at Start, for
            // a 0.3 s flash that repeats.
            float tmpTime = 0.15f;
            for (int i = 0; i < spriteRendererList.Length; i++)
            {
                SpriteRenderer sr = spriteRendererList[i];
                var s = DOTween.Sequence();
                Color c = sr.color;
                s.Append(sr.DOColor(Color.white, tmpTime));
                s.Append(sr.DOColor(c, tmpTime));
                s.SetLoops(-1);
            }
        }
    }
} 
