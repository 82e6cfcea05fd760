/*
 * Builds in code the objects that Unity scenes and prefabs would hold. Init runs once and must
 * come before any Build call. It looks up layer numbers, sets which layers ignore each other, and
 * makes the shared door animator rules. It also creates the kept objects: the engine, the sounds,
 * fifteen identical level templates and the cat, door-shot and score-tip prototypes. Build runs on
 * each scene load. It creates a camera and then either the menu panel or the game's managers,
 * background, HUD panels, hero and level manager. Each scene root is created inactive and
 * activated only once its fields are set, so its components wake fully wired.
 */
using UnityEngine;
using FairyGUI;
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI;
using engine;
using engine.utils;

// What Unity's scenes and prefabs would hold, built in code (blank sprites). Sizes are in world units.
static class Scenes
{
	/// <summary>
	/// Layer numbers filled in by Init; the helpers and Build read them, so they are only right
	/// after Init has run.
	/// </summary>
	static int ground, wall, player, enemy, bullet, trap, door, item, line, bell;
	/// <summary>
	/// Prototypes made once in Init and handed to SpriteManager and PoolManager in every game
	/// scene; they live under the kept inactive Prefabs root, so they never wake themselves.
	/// </summary>
	static GameObject wdCat, doorShot, scoreTip;
	static RuntimeAnimatorController doorAnim;

	public static void Init()
	{
		ground = L("Ground"); wall = L("Wall"); player = L("Player"); enemy = L("Enemy"); bullet = L("Bullet");
		trap = L("XianJin"); door = L("Door"); item = L("DaoJu"); line = L("Line"); bell = L("LingDang");
		// Only bodies meet: the shot touches cats only, the bell the hero and cats, cats pass each other.
		foreach (var l in new[] { 0, ground, wall, player, bullet, trap, door, item, line, bell })
		{
			// The list leaves out only the enemy layer, so the shot ignores every other layer, its
			// own included, and can hit cats alone; the bell also keeps the player.
			Physics2D.IgnoreLayerCollision(bullet, l);
			if (l != player)
				Physics2D.IgnoreLayerCollision(bell, l);
		}
		// Cats would otherwise push each other on the same floor.
		Physics2D.IgnoreLayerCollision(enemy, enemy);
		doorAnim = new RuntimeAnimatorController();
		// Both doors' open and close states go through this one controller; each rule pairs a
		// value of isOpen with a 0.3 delay and a finish name.
		doorAnim.AddRule("isOpen", true, 0.3f, "OpenDoorFinish");
		doorAnim.AddRule("isOpen", false, 0.3f, "CloseDoorFinish");
		Keep(new GameObject("GameEngine")).AddComponent<GameEngine>();
		Keep(new GameObject("Sounds")).AddComponent<Sounds>();
		// Resources/Prefabs/Levels/LevelN holds the level templates; because the Resources root
		// starts inactive, none of the level components wake here.
		var res = Keep(Go("Resources", null, 0, 0)).transform;
		var levels = Go("Levels", Go("Prefabs", res, 0, 0).transform, 0, 0).transform;
		// Every level is made by the same Level call, so Level1 to Level15 are identical.
		for (int i = 1; i <= 15; i++)
			Level("Level" + i, levels);
		// A second, separate Prefabs root, kept and inactive, for the objects that the pools and
		// sprite manager copy.
		var pre = Keep(Go("Prefabs", null, 0, 0)).transform;
		// A type-3 cat at the origin.
		wdCat = Cat("WDCat", pre, 3, 0, 0);
		doorShot = Go("DoorShot", pre, 0, 0, bullet);
		// A trigger box with a kinematic, gravity-free body, so it moves only when code moves it.
		Box(doorShot, 1, 2.2f, true);
		Body(doorShot, RigidbodyType2D.Kinematic).gravityScale = 0;
		Spr(Go("Shot", doorShot.transform, 0, 0), 1, 2.2f);
		Spr(Go("Glow", doorShot.transform, 0, 0), 1, 2.2f);
		doorShot.AddComponent<DoorBullet>();
		scoreTip = Go("ScoreTip", pre, 0, 0);
		scoreTip.AddComponent<TextMesh>();
		scoreTip.AddComponent<ScoreTips>();
	}

	static int L(string n) => LayerMask.NameToLayer(n);

	static GameObject Keep(GameObject g)
	{
		// Kept objects survive scene loads; everything Build creates is per scene.
		Object.DontDestroyOnLoad(g);
		return g;
	}

	// A root starts inactive so that its components wake once it is filled in.
	static GameObject Go(string name, Transform parent, float x, float y, int layer = 0, string tag = null)
	{
		// Only roots are deactivated; children inherit their root's inactivity, so a subtree wakes
		// at the moment its root is shown.
		var g = new GameObject(name);
		if (parent == null)
			g.SetActive(false);
		else
			g.transform.parent = parent;
		// This is a world position, so a child given the same x and y as its parent sits on it.
		g.transform.position = new Vector3(x, y, 0);
		g.layer = layer;
		if (tag != null)
			g.tag = tag;
		return g;
	}

	static BoxCollider2D Box(GameObject g, float w, float h, bool trigger = false)
	{
		var b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.isTrigger = trigger;
		return b;
	}

	static SpriteRenderer Spr(GameObject g, float w, float h)
	{
		var s = g.AddComponent<SpriteRenderer>();
		// A blank sprite carrying only the object's name.
		s.sprite = new Sprite { name = g.name };
		s.size = new Vector2(w, h);
		return s;
	}

	static Rigidbody2D Body(GameObject g, RigidbodyType2D t)
	{
		var r = g.AddComponent<Rigidbody2D>();
		r.bodyType = t;
		return r;
	}

	// Hero and cats: a 0.8 box with a Dynamic body and a sprite child.
	static GameObject Mover(string name, Transform parent, float x, float y, int layer, string tag)
	{
		var g = Go(name, parent, x, y, layer, tag);
		Body(g, RigidbodyType2D.Dynamic);
		Box(g, 0.8f, 0.8f);
		Spr(Go("Sprite", g.transform, x, y), 0.8f, 0.8f);
		g.AddComponent<Animator>();
		g.AddComponent<MoveJumpControl>();
		return g;
	}

	static GameObject Cat(string name, Transform parent, int type, float x, float y)
	{
		var g = Mover(name, parent, x, y, enemy, "Enemy");
		var e = g.AddComponent<EnemyControl>();
		e.enemyType = type;
		// The mask holds the Ground layer bit alone.
		e.checkLineToGroundLayerMask = 1 << ground;
		return g;
	}

	static void Ground(Transform p, float x0, float x1, float top, float h = 0.4f)
	{
		// The box is centred so that its top edge is at top. For example, Ground(lv, -8, -1, -4)
		// gives centre (-4.5, -4.2) and size 7 by 0.4.
		var g = Go("Ground", p, (x0 + x1) / 2, top - h / 2, ground, "Ground");
		Box(g, x1 - x0, h);
		Spr(g, x1 - x0, h);
		g.AddComponent<LTGround>();
	}

	// Every level: walls at x = -8/8, floor tops at y = -4, -1, 2, ceiling 5, shaft x in [-1, 1].
	static void Level(string name, Transform parent)
	{
		var lv = Go(name, parent, 0, 0).transform;
		var items = Go("DaoJuList", lv, 0, 0).transform;
		Go("EnemyCreatePoint", lv, -6, 3.5f);
		var lines = Go("LineList", lv, 0, 0).transform;
		var cats = Go("EnemyList", lv, 0, 0).transform;
		// The walls are 0.5 wide at x ±8.25, so their inner faces are at x ±8.
		foreach (var x in new[] { -8.25f, 8.25f })
		{
			var w = Go("Wall", lv, x, 0, wall, "Wall");
			Box(w, 0.5f, 12);
			Spr(w, 0.5f, 12);
			w.AddComponent<Wall>();
		}
		// The ceiling's top is 5.4, so its underside is at y 5, which the trampoline raycast
		// finds.
		Ground(lv, -8.5f, 8.5f, 5.4f);
		// The shaft floor is 0.8 high with its top at -4.6, sinking below the -4 floors on each
		// side; this leaves a pit for the trampoline at y -4.5.
		Ground(lv, -1, 1, -4.6f, 0.8f);
		foreach (var top in new[] { -4f, 2f })
		{
			Ground(lv, -8, -1, top);
			Ground(lv, 1, 8, top);
		}
		// The middle floor has a gap at x -5.5 to -4.5. The trap at x -5 fills it: it is 1 wide,
		// and at centre y -1.2 its top is flush at -1.
		Ground(lv, -8, -5.5f, -1);
		Ground(lv, -4.5f, -1, -1);
		Ground(lv, 1, 8, -1);
		var t = Go("XianJin", lv, -5, -1.2f, trap);
		Box(t, 1, 0.4f);
		Spr(t, 1, 0.4f);
		t.AddComponent<XianJin>();
		// A 2-wide trigger filling the shaft's pit from x -1 to 1.
		var ln = Go("Line", lines, 0, -4.5f, line, "Line");
		Box(ln, 2, 0.2f, true);
		Spr(ln, 2, 0.2f);
		ln.AddComponent<Line>();
		// Door1 and Door3 sit at x 3 on the bottom and top floors unmirrored; Door2 stands
		// mirrored at x -3 on the middle floor.
		Door(lv, "Door1", 3, -4, 1);
		Door(lv, "Door2", -3, -1, -1);
		Door(lv, "Door3", 3, 2, 1);
		// Each item's centre is 0.4 above a floor top (-4, -1 and 2), one item per floor.
		foreach (var p in new[] { new Vector2(-2.2f, -3.6f), new Vector2(-6.5f, -0.6f), new Vector2(2.2f, 2.4f) })
		{
			var d = Go("DaoJu", items, p.x, p.y, item, "DaoJu");
			Box(d, 0.5f, 0.5f, true);
			Spr(d, 0.5f, 0.5f);
			d.AddComponent<DaoJu>();
		}
		// Two type-1 cats on the top floor and one type-2 cat on the middle floor. A centre at 2.4
		// or -0.6 puts the 0.8 box's bottom on the floor top.
		Cat("Cat1", cats, 1, -6, 2.4f);
		Cat("Cat2", cats, 1, 6, 2.4f);
		Cat("Cat3", cats, 2, -4, -0.6f);
		// The bell hangs over the shaft at the top floor: a bounce up the shaft touches it, and it falls
		// down the shaft (through the trampoline: it is a trigger) to below y -7.
		var b = Go("LingDang", lv, 0, 3, bell);
		// A Dynamic body, so the bell falls by gravity once released.
		Body(b, RigidbodyType2D.Dynamic);
		Box(b, 1, 0.6f, true);
		Spr(b, 1, 0.6f);
		b.AddComponent<LingDang>();
		// The Level component is added last, on the level root.
		lv.gameObject.AddComponent<Level>();
	}

	// A door stands on a floor top, 2.4 high; x scale -1 mirrors it (it then shoots toward +x).
	static void Door(Transform lv, string name, float x, float top, float sx)
	{
		// The centre is at top + 1.2, so the 2.4-high door starts at the floor top.
		var g = Go(name, lv, x, top + 1.2f, door, "Door");
		g.transform.localScale = new Vector3(sx, 1, 1);
		Box(g, 0.4f, 2.4f, true);
		g.AddComponent<Animator>().runtimeAnimatorController = doorAnim;
		var c = Go("CloseDoor", g.transform, x, top + 1.2f);
		Spr(c, 0.4f, 2.4f);
		Spr(Go("Handle", c.transform, x, top + 1.2f), 0.1f, 0.1f);
		Spr(Go("OpenDoor", g.transform, x, top + 1.2f), 0.4f, 2.4f);
		// A door checks for both the hero and the cats.
		g.AddComponent<Door>().checkPlayerEnemyMask = (1 << player) | (1 << enemy);
	}

	static GameObject Panel(string name, string comp)
	{
		var g = Go(name, null, 0, 0);
		var p = g.AddComponent<UIPanel>();
		p.packageName = "UI";
		p.componentName = comp;
		return g;
	}

	static GameObject Cam()
	{
		// An orthographic size of 5 shows 10 units in height, y -5 to 5, the span of a level from
		// floor to ceiling.
		var g = Go("Main Camera", null, 0, 0, 0, "MainCamera");
		g.transform.position = new Vector3(0, 0, -10);
		var c = g.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 5;
		return g;
	}

	public static void Build(string scene)
	{
		var cam = Cam();
		if (scene == "Menu")
		{
			var m = Panel("MenuUI", "Menu");
			m.AddComponent<MenuUI>();
			cam.SetActive(true);
			m.SetActive(true);
			return;
		}
		// Game-scene roots are created inactive, their prefab and mask fields are set, and only
		// then are they activated at the end.
		var sm = Go("SpriteManager", null, 0, 0).AddComponent<SpriteManager>();
		sm.samllSprite = new Sprite { name = "cat" };
		sm.wdCatPrefab = wdCat;
		var pm = Go("PoolManager", null, 0, 0).AddComponent<PoolManager>();
		pm.doorBulletPrefab = doorShot;
		pm.scoreTipPrefab = scoreTip;
		var am = Go("AudioManager", null, 0, 0);
		am.AddComponent<AudioManager>();
		var bg = Go("Bg", null, 0, 0);
		Spr(Go("Sky", bg.transform, 0, 0), 18, 10);
		Spr(Go("House", bg.transform, 0, 0), 17, 11);
		bg.AddComponent<Bg>();
		// Hurry starts at x 20, off screen; Session reports it only once it is within 11 of the
		// centre.
		var hu = Go("Hurry", null, 20, 3);
		Spr(hu, 3, 1);
		hu.AddComponent<Hurry>();
		var mu = Panel("MainUI", "Main");
		mu.AddComponent<MainUI>();
		var lo = Panel("Loading", "Loading");
		lo.AddComponent<Loading>();
		// The hero starts on the bottom floor at x 6. Awake records this position as its respawn
		// point.
		var hero = Mover("Player", null, 6, -3.6f, player, "Player");
		hero.AddComponent<Player>();
		var lm = Go("LevelManager", null, 0, 0);
		lm.AddComponent<LevelManager>().leftRightWallLayerMask = 1 << wall;
		// Each SetActive wakes that root's components at once. This order makes the camera,
		// managers and UI wake before the hero and LevelManager.
		foreach (var g in new[] { cam, sm.gameObject, pm.gameObject, am, bg, hu, mu, lo, hero, lm })
			g.SetActive(true);
	}
}
