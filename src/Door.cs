/*
 * Runs a two-state door that is toggled through SwitchDoor. Opening and closing set the animator's
 * "isOpen" flag and leave the collider a trigger. While the door is opening, anything that enters
 * is knocked away from it. Closing sweeps its box and knocks back whatever on checkPlayerEnemyMask
 * is still inside. While the door is closed, players and enemies that enter cancel their jump
 * against the door's x. When isShot is set, the closed-door sprites pulse each frame until the
 * next opening fires one pooled DoorBullet and makes them opaque again.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class Door : MonoBehaviour
    {
        [HideInInspector] public Transform _transform;
        [HideInInspector] public GameObject _gameObject;
        public bool isOpen;
        public bool isOpening;
        public bool isCloseing;
        Animator _animator;
	public BoxCollider2D _b2d;
        public bool isShot;
        /// <summary>
        /// Filled in Awake from the child named "CloseDoor", so the prefab needs that child or
        /// Awake throws.
        /// </summary>
        SpriteRenderer[] closeSpriteRenderers;
        /// <summary>
        /// minA starts at the float default of 0. FadeCloseShot swaps minA and maxA each time t
        /// passes 1, so alpha sweeps 0 to 1, then 1 to 0, and so on.
        /// </summary>
        float minA;
        float maxA = 1f;
        float t = 0;
        GameObject openObj;
        public LayerMask checkPlayerEnemyMask;//开关关闭后检查是否有玩家或怪物在碰撞框内部.

        void Awake()
        {
            _transform = this.transform;
            _gameObject = this.gameObject;
            _b2d = this.GetComponent<BoxCollider2D>();
            _animator = this.GetComponent<Animator>();
            closeSpriteRenderers = _transform.Find("CloseDoor").GetComponentsInChildren<SpriteRenderer>();
        }

        // Use this for initialization
        void Start()
        {
            isShot = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (isShot)
            {
                FadeCloseShot();
            }
        }

        /// <summary>
        /// t advances after each renderer rather than once per frame. With two renderers, the
        /// second is drawn a little further along the sweep, and t gains 8·deltaTime per frame.
        /// With one renderer, a sweep lasts about 0.25 s.
        /// </summary>
        void FadeCloseShot()
        {
            for (int i = 0; i < closeSpriteRenderers.Length; i++)
            {
                SpriteRenderer sr = closeSpriteRenderers[i];
                Color c = sr.color;
                c.a = Mathf.Lerp(minA, maxA, t);
                sr.color = c;
                t += 4f * Time.deltaTime;
                // At t = 0.5 alpha is 0.5 in either direction. After the swap and reset, the next
                // sweep runs the other way, so the fade ping-pongs instead of jumping back.
                if (t > 1)
                {
                    float tmpA = maxA;
                    maxA = minA;
                    minA = tmpA;
                    t = 0;
                }
            }
        }

        /// <summary>
        /// Puts every closed-door sprite back at alpha 1, so a pulse stopped mid-sweep doesn't
        /// leave them part-faded.
        /// </summary>
        void RestFadeCloseShot()
        {
            for (int i = 0; i < closeSpriteRenderers.Length; i++)
            {
                SpriteRenderer sr = closeSpriteRenderers[i];
                Color c = sr.color;
                c.a = 1;
                sr.color = c;
            }
        }


        /// <summary>
        /// True only between an OpenDoor and the next CloseDoor, and only once OpenDoorFinish has
        /// cleared isOpening.
        /// </summary>
        public bool IsCompleteOpenDoor
        {
            get
            {
                return isOpen && !isOpening ;
            }
        }

        /// <summary>
        /// obj is kept only for the debug logs. The return is isOpen after the toggle, so a call on
        /// a closed door returns true unless isOpening was already set.
        /// </summary>
        public bool SwitchDoor(GameObject obj)
        {
            openObj = obj;
            if (isOpen)
            {
                CloseDoor();
            }
            else
            {
                OpenDoor();
            }
            return isOpen;
        }

        /// <summary>
        /// Clearing isShot first means one arming fires one bullet. The direction uses the same
        /// sign as the opening knock in OnTriggerEnter2D: -1 when IsDoorAtLeft.
        /// </summary>
        void ShotBullet()
        {
            if (isShot)
            {
                isShot = false;
                RestFadeCloseShot();
                GameObject doorBullet = PoolManager.inst.doorBulletPool.Obtain();
                doorBullet.transform.position = _transform.position;
                DoorBullet db= doorBullet.GetComponent<DoorBullet>();
                int dir = IsDoorAtLeft() ? -1 : 1;
                db.SetDir(dir);
            }
        }

        void OpenDoor()
        {
            // Repeated calls during the opening do nothing. isOpen is set together with isOpening,
            // so IsCompleteOpenDoor stays false until OpenDoorFinish runs.
            if (!isOpening)
            {
                isOpening = true;
                isOpen = true;
                _b2d.isTrigger = true;
                _animator.SetBool("isOpen",true);
                ShotBullet();
                if (LG.Debug)
                {
                    Debug.Log("OpenDoor..." + openObj.name + "," + Time.time);
                }
            }
        }

        /// <summary>
        /// Both finish methods only clear their flag, and nothing in this class calls them.
        /// </summary>
        public void CloseDoorFinish()
        {
            isCloseing = false;
        }
        public void OpenDoorFinish()
        {
            isOpening = false;
        }

        public bool IsOpening
        {
            get
            {
                return isOpening;
            }
        }

        void CloseDoor()
        {
            if (LG.Debug)
            {
                Debug.Log("CloseDoor..." + openObj.name + "," + Time.time);
            }
            // The collider is a trigger after either toggle, so contact with a closed door arrives
            // through OnTriggerEnter2D, not through collisions.
            _b2d.isTrigger = true;
            isOpen = false;
            isOpening = false;
            isCloseing = true;
            _animator.SetBool("isOpen", false);
            // OnTriggerEnter2D only reports new entries, so bodies already standing in the doorway
            // are found by this explicit sweep.
            FindCollisonObj();
        }

        void FindCollisonObj()
        {
            // The box is centred on the world bounds and sized from the collider's size property,
            // at angle 0.
            Vector2 center = _b2d.bounds.center;
            Vector2 size = _b2d.size;
            Collider2D[] collisonObjArr = Physics2D.OverlapBoxAll(center, size, 0, checkPlayerEnemyMask);
            // Closing pushes with the opposite sign to opening: +1 when IsDoorAtLeft.
            int dir = IsDoorAtLeft() ? 1 : -1;
            if (collisonObjArr != null && collisonObjArr.Length > 0)
            {
                for (int i = 0; i < collisonObjArr.Length; i++)
                {
                    Collider2D c2d = collisonObjArr[i];
                    GameObject targetObj = c2d.gameObject;
                    DoorBounceOn(targetObj, dir);
                }
            }
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            // isOpening can be true only while isOpen is too, so the two branches below never both
            // run.
            if (isOpening)
            {
                int dir = IsDoorAtLeft() ? -1 : 1;
                GameObject targetObj = collision.gameObject;
                DoorBounceOn(targetObj, dir);
            }

            if (!isOpen)
            {
                GameObject targetObj = collision.gameObject;
                if (targetObj.CompareTag("Player") || targetObj.CompareTag("Enemy"))
                {
                    // Anything tagged Player or Enemy is expected to carry a MoveJumpControl. The
                    // door's x is handed over as the wall position.
                    MoveJumpControl mjc = targetObj.GetComponent<MoveJumpControl>();
                    mjc.OnCollisionWallCancelJump(_transform.position.x);
                }
            }
        }

        /// <summary>
        /// The bounce coroutine runs on the door, so its life is tied to this component. The
        /// strength passed is 2, and enemies with IsWDCat are left alone.
        /// </summary>
        void DoorBounceOn(GameObject tObj, int dir)
        {
            if (tObj.CompareTag("Player"))
            {
                MoveJumpControl mjc = tObj.GetComponent<MoveJumpControl>();
                StartCoroutine(mjc.DoorBounceOn(dir, 2));
            }
            else if (tObj.CompareTag("Enemy"))
            {
                EnemyControl ec = tObj.GetComponent<EnemyControl>();
                if (!ec.IsWDCat)
                {
                    StartCoroutine(ec._moveJumpControl.DoorBounceOn(dir, 2));
                }
            }
        }

        /// <summary>
        /// The facing comes from the sign of the x scale: a scale of 0 or less counts as right.
        /// </summary>
        bool IsDoorAtLeft()
        {
            if (_transform.localScale.x > 0)
            {
                return true;
            }
            return false;
        }
    }
}
