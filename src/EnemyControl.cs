/*
 * Steers one enemy's walking, door handling and jumping on top of its MoveJumpControl, and resets
 * it on respawn. Update acts only in Run or Jump state while the game runs and the enemy isn't
 * shot. Walking reverses at walls and at doors it does not open. Jumping first decides once
 * whether to chase the player, then waits until vertically level with a target before jumping
 * toward the player. enemyType sets the odds. Type 3, read as IsWDCat, always opens doors, always
 * chases and kills the player on contact.
 */
using UnityEngine;
using DG.Tweening;
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI;

public class EnemyControl : MonoBehaviour
{
    [HideInInspector] public Transform _transform;
    [HideInInspector] public GameObject _gameObject;
    [HideInInspector] public MoveJumpControl _moveJumpControl;
    /// <summary>
    /// Captured in Awake as the spawn position, and restored by RestCreatePoint.
    /// </summary>
    public Vector3 createPoint;
    /// <summary>
    /// Read from the rigidbody in Start. Both reset methods write it back.
    /// </summary>
    public float oldGravityScale;
    public int enemyType = 1;

    SpriteRenderer _spriteRenderer;
    SpriteRenderer spriteRenderer;
    /// <summary>
    /// Usually -1 or +1, but can be 0 when GetPlayerDir picks 0 for a type-3 enemy standing at the
    /// player's x.
    /// </summary>
    public int nowMoveDir = 0;
    /// <summary>
    /// isRandJumpToPlayerFlag latches the chase roll. isJumpToPlayerFlag holds its result until the
    /// cycle ends.
    /// </summary>
    public bool isRandJumpToPlayerFlag = false;
    public bool isJumpToPlayerFlag = false;
    DaoJu hideDaoJu;
    public LayerMask checkLineToGroundLayerMask;
    public bool isRandJumpToGroundPosFlag = false;
    public Vector2 randJumpToGroundPos;
    public float jumpToPlayerTryTime = 0;

    void Awake()
    {
        _transform = this.transform;
        _gameObject = this.gameObject;
        _moveJumpControl = GetComponent<MoveJumpControl>();
        createPoint = _transform.position;
        _spriteRenderer = this.GetComponentInChildren<SpriteRenderer>();
        // Enemies whose object name does not start with "WD" get the small sprite at 0.2 scale.
        if (!_gameObject.name.StartsWith("WD"))
        {
            _spriteRenderer.sprite = SpriteManager.inst.samllSprite;
            _spriteRenderer.transform.localScale = Vector3.one * 0.2f;
        }
    }

    public void RestCreatePoint()
    {
        _moveJumpControl.isShotMe = false;
        _transform.position = createPoint;
        _moveJumpControl.PlayerState = PlayerState.Run;
        _moveJumpControl._r2d.bodyType = RigidbodyType2D.Dynamic;
        _moveJumpControl._r2d.gravityScale = oldGravityScale;
        _moveJumpControl.SetSpriteRenderLayerName("Enemy");
        _moveJumpControl.RoateByAngle(0);
        _moveJumpControl.isDoorBounceOnFlag = false;
        _moveJumpControl.isCollionDoor = false;
        this.isJumpToPlayerFlag = false;
        this.isRandJumpToGroundPosFlag = false;
        this.isRandJumpToPlayerFlag = false;
        _moveJumpControl.isEnableJumpToGround = false;
        nowMoveDir = RandDir();
        // CancelHideDaoJuBack also kills running tweens and sorts the sprites back onto "Enemy",
        // and it leaves the state at Run.
        CancelHideDaoJuBack();
    }

    public bool IsWDCat
    {
        get
        {
            return enemyType == 3;
        }
    }

    /// <summary>
    /// CancelHideDaoJuBack sets Run, so assigning None has to stay last. In None, Update does
    /// nothing until something else changes the state.
    /// </summary>
    public void RestShotMeCreatePoint(Vector3 point)
    {
        _moveJumpControl.SetSpriteRenderLayerName("Enemy");
        _transform.position = point;
        _moveJumpControl.RoateByAngle(0);
        _moveJumpControl.isDoorBounceOnFlag = false;
        _moveJumpControl._r2d.bodyType = RigidbodyType2D.Dynamic;
        _moveJumpControl._r2d.gravityScale = oldGravityScale;
        _moveJumpControl.isCollionDoor = false;
        _moveJumpControl.isEnableJumpToGround = false;
        this.isJumpToPlayerFlag = false;
        this.isRandJumpToGroundPosFlag = false;
        this.isRandJumpToPlayerFlag = false;
        nowMoveDir = RandDir();
        CancelHideDaoJuBack();
        _moveJumpControl.isShotMe = false;
        _moveJumpControl.PlayerState = PlayerState.None;
    }

    void Start()
    {
        nowMoveDir = RandDir();
        oldGravityScale = _moveJumpControl._r2d.gravityScale;
    }

    public void RandNowMoveDir()
    {
        nowMoveDir = RandDir();
    }

    void SetState(PlayerState state)
    {
        _moveJumpControl.PlayerState = state;
    }

    /// <summary>
    /// A 50-out-of-100 roll picks +1 or -1. Type 3 then overrides it with the player's side.
    /// </summary>
    int RandDir()
    {
        int dir = 0;
        if (engine.utils.RateUtils.IsHitProbability(50, 100))
        {
            dir = 1;
        }
        else
        {
            dir = -1;
        }
        //如果是猫戴着帽子,确保往玩家方向走.
        if (this.IsWDCat)
        {
            dir = GetPlayerDir();
        }
        return dir;
    }

    void Move(int dir)
    {
        // No walking at all while a door bounce is in effect.
        if (!_moveJumpControl.isDoorBounceOnFlag)
        {
            _moveJumpControl.Move(dir);
            // Clearing the flag means one door contact is handled once. A failed open roll, or a
            // SwitchDoor result of false, turns the enemy around.
            if (_moveJumpControl.isCollionDoor)
            {
                _moveJumpControl.isCollionDoor = false;
                if (GetRandOpenDoor())
                {
                    bool opened = _moveJumpControl.SwitchDoor(this.IsWDCat);
                    if (!opened)
                    {
                        ChangeDir();
                    }
                }
                else
                {
                    ChangeDir();
                }
            }
            if (_moveJumpControl.isCollionWall)
            {
                _moveJumpControl.isCollionWall = false;
                nowMoveDir *= -1;
            }
        }
    }

    void ChangeDir()
    {
        nowMoveDir *= -1;
    }

    /// <summary>
    /// 是否随机开门.
    /// </summary>
    /// <returns></returns>
    bool GetRandOpenDoor()
    {
        // Type 1 at level 5 calls IsHitProbability(75, 100). Type 2 stays at 70.
        if (this.IsWDCat)
        {
            return true;
        }
        int randNum = 70;
        if (this.enemyType == 1)
        {
            randNum += GameRole.inst.GetLevel();
        }
        if (engine.utils.RateUtils.IsHitProbability(randNum, 100))
        {
            return true;
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // Other states, such as HideDaoJu or None, get no movement here.
        if (MainUI.inst.gameState == GameState.Run && !_moveJumpControl.isShotMe)
        {
            switch (_moveJumpControl.PlayerState)
            {
                case PlayerState.Run:
                    this.Move(nowMoveDir);
                    break;
                case PlayerState.Jump:
                    JumpeMove();
                    break;
            }
        }
    }

    //检查猫是否碰到玩家.
    public void FixedUpdate()
    {
        // Destroy takes effect at the end of the frame, so SetDeath below still runs. The mask is
        // built from the "Player" layer name.
        if (this.IsWDCat &&
            Player.inst.PlayerState != PlayerState.Death)
        {
            Vector2 center = _moveJumpControl._b2d.bounds.center;
            Vector2 size = _moveJumpControl._b2d.size;
            if (Physics2D.OverlapBox(center, size, 0, 1 << LayerMask.NameToLayer("Player")))
            {
                //猫戴着帽子碰玩家，玩家直接死亡.
                Destroy(_gameObject);
                Player.inst.SetDeath();
            }
        }
    }

    /// <summary>
    /// When the 70 roll hits, clearing both flags makes the next JumpeMove roll the chase again.
    /// </summary>
    public void CancelJumpToPlayer()
    {
        if (engine.utils.RateUtils.IsHitProbability(70, 100))
        {
            this.isRandJumpToPlayerFlag = false;
            this.isJumpToPlayerFlag = false;
        }
    }

    void JumpeMove()
    {
        // Nothing happens until isEnableJumpToGround is set. The chase roll is made once per jump
        // cycle.
        if (_moveJumpControl.isEnableJumpToGround)
        {
            if (!isRandJumpToPlayerFlag)
            {
                isRandJumpToPlayerFlag = true;
                isJumpToPlayerFlag = this.GetRandJumpToPlayer();
            }
            if (isJumpToPlayerFlag)
            {
                JumpToPlayer();
            }
            else
            {
                JumpToRandGround();
            }
        }
    }

    public void HideDaojuBack(Vector3 daoJuCenterPos, DaoJu hideDaoJu)
    {
        // Other types ignore the call. The HideDaoJu state stops Update from moving the enemy
        // during the 0.4 s slide along x.
        if (this.enemyType == 2)
        {
            this.hideDaoJu = hideDaoJu;
            _moveJumpControl.PlayerState = PlayerState.HideDaoJu;
            Vector3 endV = _transform.position;
            endV.x = daoJuCenterPos.x;
            _transform.DOMoveX(endV.x, 0.4f)
            .OnComplete(HideDaoJuBackSucess);
        }
    }

    void HideDaoJuBackSucess()
    {
        for (int i = 0; i < _moveJumpControl.spriteRendererChilds.Length; i++)
        {
            SpriteRenderer sr = _moveJumpControl.spriteRendererChilds[i];
            sr.sortingLayerName = "DaoJu";
        }
        // After the slide the sprites sort on "DaoJu", and the hide ends by itself after 4 s.
        Invoke("CancelHideDaoJuBack", 4);
    }

    void CancelHideDaoJuBack()
    {
        // A respawn also ends the slide and the timed call of a hide still in progress.
        _transform.DOKill(false);
        CancelInvoke("CancelHideDaoJuBack");
        for (int i = 0; i < _moveJumpControl.spriteRendererChilds.Length; i++)
        {
            SpriteRenderer sr = _moveJumpControl.spriteRendererChilds[i];
            sr.sortingLayerName = "Enemy";
        }
        _moveJumpControl.PlayerState = PlayerState.Run;
        if (this.hideDaoJu != null)
        {
            this.hideDaoJu.CancelHideDaoJu();
        }
    }

    /// <summary>
    /// 获得垂直面的随机点.
    /// </summary>
    /// <returns></returns>
    Vector2 GetLineToGroundPos()
    {
        // x stays 0, and JumpToRandGround replaces it. A ray that hits nothing leaves that bound
        // at 0. With the floor at y = 2 and the ceiling at 6, y is drawn from 2.3 to 5.7.
        Vector2 point = new Vector2();
        Vector2 myPos = _transform.position;
        Vector2 upHitPoint = point;
        RaycastHit2D hit = Physics2D.Raycast(myPos, Vector2.up, 100, checkLineToGroundLayerMask);
        if (hit.collider != null)
        {
            upHitPoint = hit.point;
        }
        Vector2 downHitPoint = point;
        hit = Physics2D.Raycast(myPos, Vector2.down, 100, checkLineToGroundLayerMask);
        if (hit.collider != null)
        {
            downHitPoint = hit.point;
        }
        point.y = Random.Range((downHitPoint.y + 0.3f),
            (upHitPoint.y - 0.3f));
        return point;
    }

    void JumpToRandGround()
    {
        Vector2 myPos = _transform.position;
        // The target height is picked once per cycle.
        if (!isRandJumpToGroundPosFlag)
        {
            randJumpToGroundPos = GetLineToGroundPos();
            isRandJumpToGroundPosFlag = true;
        }
        // Copying x makes the distance purely vertical. A squared value of 0.5 or less means
        // within about 0.71. At y = 3 with a target of 3.6, the value is 0.36, so the enemy jumps.
        randJumpToGroundPos.x = myPos.x;
        float mag = (randJumpToGroundPos - myPos).sqrMagnitude;
        if (mag <= 0.5f)
        {
            nowMoveDir = GetPlayerDir();
            _moveJumpControl.JumpMove(nowMoveDir);
            isRandJumpToGroundPosFlag = false;
            isRandJumpToPlayerFlag = false;
        }
    }

    bool GetRandJumpToPlayer()
    {
        if (this.IsWDCat)
        {
            return true;
        }
        // Type 1 gets 80 plus the level, type 2 gets 70, and any other type gets 0, which never
        // hits.
        int randNum = 0;
        if (this.enemyType == 1)
        {
            randNum = 80;
            randNum += GameRole.inst.GetLevel();
        }
        else if (this.enemyType == 2)
        {
            randNum = 70;
        }
        return engine.utils.RateUtils.IsHitProbability(randNum, 100);
    }

    void JumpToPlayer()
    {
        Vector2 myPos = _transform.position;
        RaycastHit2D hit = Physics2D.Raycast(myPos, Vector2.up, 100, checkLineToGroundLayerMask);
        // With no ground above, every height above the floor counts as this floor.
        float groundUpPointY = hit ? hit.point.y : float.MaxValue;
        hit = Physics2D.Raycast(myPos, Vector2.down, 100, checkLineToGroundLayerMask);
        float groundDownPointY = hit.point.y;
        Vector3 pcp = Player.inst.GetPlayerCenterPos();
        // The player counts as on this floor when their centre lies strictly between the floor hit
        // and the ceiling. The alignment test below uses the player's transform y instead.
        if (pcp.y > groundDownPointY && pcp.y < groundUpPointY)
        {
            Vector2 playerPos = Player.inst._transform.position;
            playerPos.x = myPos.x;
            float mag = (playerPos - myPos).sqrMagnitude;
            if (mag <= 0.5f)
            {
                nowMoveDir = GetPlayerDir();
                _moveJumpControl.JumpMove(nowMoveDir);
                // Only the chase latch is cleared, so the next cycle rolls again.
                isRandJumpToPlayerFlag = false;
            }
        }
        else
        {
            // A player on another floor makes the enemy jump toward a random height instead.
            JumpToRandGround();
        }
    }

    /// <summary>
    /// 根据怪物和玩家的位置，得到方向.
    /// </summary>
    /// <returns></returns>
    int GetPlayerDir()
    {
        Vector2 playerPos = Player.inst._transform.position;
        Vector2 myPos = _transform.position;
        int dir = 0;
        if (playerPos.x > myPos.x)
        {
            dir = 1;
        }
        else if (playerPos.x < myPos.x)
        {
            dir = -1;
        }
        else
        {
            // When both x values are equal, the weights 30, 35 and 35 choose among 0, +1 and -1. A
            // 0 makes Move walk nowhere.
            int[] rateArr = new int[] { 30, 35, 35 };
            int[] returnDir = new int[] { 0, 1, -1 };
            dir = engine.utils.RateUtils.RateRandom(rateArr, returnDir);
        }
        return dir;
    }
}
