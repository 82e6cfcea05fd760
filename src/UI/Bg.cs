using UnityEngine;

namespace Assets.Scripts.Game.UI
{
	/// <summary>
	/// 背景图片管理 层级管理切换
	/// </summary>
	public class Bg : MonoBehaviour
	{
		public static Bg inst;

		private SpriteRenderer[] spriteRenderers;//所有背景图片

		private void Awake()
		{
			inst = this;
			// Collected once, so sprite renderers added under this object later never switch
			// layers.
			spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		}

		/// <summary>
		/// 将背景图片放到第二层遮挡物体（平台和地面）
		/// 1、鸡生蛋界面
		/// 2、贪吃驴界面 砖块状态
		/// </summary>
		public void MoveTopLayer()
		{
			for (int i = 0; i < spriteRenderers.Length; i++)
			{
				// The sorting layer name must exist in the project's tag and layer settings, or
				// these sprites fall back to the default layer.
				spriteRenderers[i].sortingLayerName = "TopBg";
			}
		}

		/// <summary>
		/// 将背景图片层级置于普通游戏层级
		/// 贪吃驴界面 有可玩的砖块状态
		/// </summary>
		public void RestLayer()
		{
			for (int i = 0; i < spriteRenderers.Length; i++)
			{
				spriteRenderers[i].sortingLayerName = "Default";
			}
		}
	}
}
