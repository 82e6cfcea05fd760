/*
 * Holds editor-assigned animator controllers, two sprites and a prefab, and exposes the instance
 * through a static field so other code can reach them.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// 资源管理 单例
    /// </summary>
    public class SpriteManager : MonoBehaviour
    {
        public static SpriteManager inst;

        public RuntimeAnimatorController _icon_Controller;//步骤动画
        public RuntimeAnimatorController _player_Controller;

        public Sprite samllSprite;
        public Sprite BigSprite;

        public GameObject wdCatPrefab;

        private void Awake()
        {
            inst = this;
        }
    }
}
