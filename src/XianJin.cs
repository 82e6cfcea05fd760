/*
 * A flickering platform that gives way once the player steps off it from above. It hides and turns
 * into a trigger for one second, during which a player or enemy centered over it is put into the
 * XianJin state. It then turns solid and visible again, copying the sprite of the wider ground
 * beside it. Because isUse is never reset, this happens at most once per object, and after
 * restoring, the collision handler returns any mover still in the XianJin state to Run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
namespace Assets.Scripts.Game
{
    public class XianJin:MonoBehaviour
    {
		[HideInInspector]
		public SpriteRenderer _spriteRenderer;
		[HideInInspector]
		public BoxCollider2D _boxCollider2D;
		[HideInInspector]
		public Transform _transform;
		[HideInInspector]
		public GameObject _gameObject;

        private bool isUse = false;

        private void Awake()
        {
            _transform = transform;
            _gameObject = gameObject;
        }
        private void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _boxCollider2D = GetComponent<BoxCollider2D>();

            // Start runs after Awake, so the renderer is fetched here, and the collider is resized
            // to the drawn sprite's size.
            _boxCollider2D.size = _spriteRenderer.size;

            Fade();
        }
        private void Fade()
        {
            // Pulses alpha down to 0.1 and back every 0.1 seconds, forever, until Use kills the
            // tween.
            _spriteRenderer.DOFade(0.1f, 0.1f).SetLoops(-1, LoopType.Yoyo);
        }

        public void OnCollisionExit2D(Collision2D collision)
        {
            if(collision.collider.tag == "Player")
            {
                // Use is triggered only when the player leaves with its center above this object's
                // pivot, so walking off the side does nothing.
                if(Player.inst.GetPlayerCenterPos().y > _transform.position.y)
                {
                    Use();                 
                }
            }
        }

        public void OnCollisionStay2D(Collision2D collision)
        {
            if(isUse)
            {
                if(collision.collider.tag == "Player" || collision.collider.tag == "Enemy")
                {
                    MoveJumpControl mjc = collision.gameObject.GetComponent<MoveJumpControl>();
                    // After RemoveXianJin makes the collider solid again, isUse is still true.
                    // This returns a mover still in the XianJin state to Run.
                    if(mjc.PlayerState == PlayerState.XianJin)
                    {
                        mjc.PlayerState = PlayerState.Run;
                    }
                }
            }
        }


        private void Use()
        {
            if(isUse)
            {
                return;
            }
            isUse = true;
            _spriteRenderer.DOKill(false);
            _spriteRenderer.enabled = false;
            // As a trigger the object no longer blocks movers, so OnTriggerStay2D handles them
            // until the coroutine restores it.
            _boxCollider2D.isTrigger = true;
            StartCoroutine(RemoveXianJin());
        }

        public void OnTriggerStay2D(Collider2D collision)
        {
            if (isUse)
            {
                if (collision.tag == "Player" || collision.tag == "Enemy")
                {
                    MoveJumpControl mjc = collision.gameObject.GetComponent<MoveJumpControl>();
                    Vector2 cenPos = _transform.position;
                    Vector2 playerCenterPos = mjc._transform.position;
                    // Only horizontal distance counts, because y is copied from this object. A
                    // sqrMagnitude below 0.01 means the mover's x is within 0.1 of the center. For
                    // example, an offset of 0.05 gives 0.0025 and passes.
                    playerCenterPos.y = cenPos.y;
                    float dis = (playerCenterPos - cenPos).sqrMagnitude;
                    if (dis < 0.01f)
                    {
                        if(mjc.isDoorBounceOnFlag)
                        {
                            mjc.isDoorBounceOnFlag = false;
                        }
                        mjc.PlayerState = PlayerState.XianJin;
                    }
                }
            }
        }


        public LTGround FindGround(bool isRight)
        {
            Vector2 size = _boxCollider2D.size;
            // Rays start at the pivot and reach one own collider width to the side, hitting only
            // the Ground layer. With no hit the result is null.
            float distance = size.x ;

            Vector2 direction = isRight ? Vector2.right : Vector2.left;

            RaycastHit2D raycastHit2D = Physics2D.Raycast(_transform.position, direction, distance, 1<<LayerMask.NameToLayer("Ground"));

            LTGround g = null;

            if(raycastHit2D)
            {
                g = raycastHit2D.transform.GetComponent<LTGround>();
            }

            return g;
        }

        private LTGround FindOnBothSidesGround(out int dir)
        {
            LTGround leftG = FindGround(false);
            LTGround rightG = FindGround(true);

            LTGround g = null;

            if(leftG != null)
            {
                if(rightG!=null)
                {
                    float leftSize = leftG._boxCollider2D.size.x;
                    float rightSize = rightG._boxCollider2D.size.x;

                    // When ground lies on both sides, the wider collider wins, and equal widths
                    // pick the right one. If only the left is found it is used. Otherwise rightG
                    // is returned, which may be null.
                    if(leftSize > rightSize)
                    {
                        g = leftG;
                        dir = 1;
                    }
                    else
                    {
                        g = rightG;
                        dir = -1;
                    }
                }
                else
                {
                    g = leftG;
                    dir = 1;
                }
            }
            else
            {
                g = rightG;
                dir = -1;
            }
            return g;
        }

        IEnumerator RemoveXianJin()
        {
            // After one second the object turns solid, visible and fully white again. It takes the
            // adjacent ground's sprite when one is found and otherwise keeps its own.
            yield return new WaitForSeconds(1);

            int dir = 0;
            LTGround ground = FindOnBothSidesGround(out dir);
            _boxCollider2D.isTrigger = false;
			_spriteRenderer.enabled = true;
            _spriteRenderer.color = Color.white;
            if (ground != null)
            {
                _spriteRenderer.sprite = ground._spriteRenderer.sprite;
            }

        }
    }
}
