// Stand-in for FairyGUI (UI library): a headless UI tree built from a plain XML view format, no drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using FairyGUI.Utils;

namespace FairyGUI.Utils
{
	// A component's XML, handed to GComponent.ConstructFromXML.
	public class XML
	{
		internal XElement e;

		internal XML(XElement e)
		{
			this.e = e;
		}
	}
}

namespace FairyGUI
{
	public delegate void EventCallback0();
	public delegate void EventCallback1(EventContext context);
	public delegate void ListItemRenderer(int index, GObject item);
	public delegate void PlayCompleteCallback();

	public class EventContext
	{
		public object sender;

		public void CaptureTouch()
		{
			Stage.capturer = sender as GObject;
		}
	}

	public class EventListener
	{
		GObject owner;
		List<Delegate> calls = new List<Delegate>();

		public EventListener(GObject owner)
		{
			this.owner = owner;
		}

		public void Add(EventCallback0 cb) => calls.Add(cb);
		public void Add(EventCallback1 cb) => calls.Add(cb);

		public void Call()
		{
			var c = new EventContext { sender = owner };
			foreach (var d in calls.ToArray())
			{
				if (d is EventCallback0 a)
					a();
				else
					((EventCallback1)d)(c);
			}
		}
	}

	public class GObject
	{
		public string name = "";
		public bool visible = true;
		public float x, y, width, height;
		public GComponent parent;
		public EventListener onClick, onTouchBegin, onTouchEnd;
		internal UIPanel panel;

		public GObject()
		{
			onClick = new EventListener(this);
			onTouchBegin = new EventListener(this);
			onTouchEnd = new EventListener(this);
		}

		public Vector2 size
		{
			get { return new Vector2(width, height); }
			set { width = value.x; height = value.y; }
		}
		public Vector3 position
		{
			get { return new Vector3(x, y, 0); }
			set { x = value.x; y = value.y; }
		}
		// Shown on screen: visible up to GRoot, and a UIPanel's view only while its object is active.
		public bool onStage => visible && ((object)panel == null || panel != null && panel.gameObject.activeInHierarchy)
			&& (this == GRoot.inst || parent != null && parent.onStage);
		public GComponent asCom => this as GComponent;
		public GButton asButton => this as GButton;
		public GTextField asTextField => this as GTextField;
		public GTextInput asTextInput => this as GTextInput;
		public GGraph asGraph => this as GGraph;
		public GList asList => this as GList;
		public GImage asImage => this as GImage;

		public void MakeFullScreen() => size = GRoot.inst.size;

		public void Center()
		{
			x = (GRoot.inst.width - width) / 2;
			y = (GRoot.inst.height - height) / 2;
		}

		public void RemoveFromParent() => parent?.RemoveChild(this);

		internal virtual void Setup(XElement e)
		{
			name = UIPackage.A(e, "name") ?? name;
			visible = UIPackage.A(e, "visible") is string v ? v != "false" : visible;
			x = F(e, "x", x);
			y = F(e, "y", y);
			width = F(e, "width", width);
			height = F(e, "height", height);
		}

		static float F(XElement e, string n, float v) => UIPackage.A(e, n) is string s ? float.Parse(s, CultureInfo.InvariantCulture) : v;
	}

	public class GComponent : GObject
	{
		List<GObject> kids = new List<GObject>();
		List<Controller> ctrls = new List<Controller>();
		List<Transition> trans = new List<Transition>();

		public int numChildren => kids.Count;
		public GObject GetChildAt(int i) => kids[i];
		public GObject GetChild(string n) => kids.Find(k => k.name == n);
		public Controller GetController(string n) => ctrls.Find(c => c.name == n);
		public Transition GetTransition(string n) => trans.Find(t => t.name == n);

		public GObject AddChild(GObject c)
		{
			c.RemoveFromParent();
			kids.Add(c);
			c.parent = this;
			return c;
		}

		public GObject RemoveChild(GObject c)
		{
			if (kids.Remove(c))
				c.parent = null;
			return c;
		}

		public virtual void ConstructFromXML(XML xml)
		{
			var p = xml.e.Document.Root.Annotation<UIPackage>();
			foreach (var e in xml.e.Elements())
			{
				string n = UIPackage.A(e, "name");
				if (e.Name == "controller")
					ctrls.Add(new Controller { name = n, pageCount = int.Parse(UIPackage.A(e, "pages") ?? "2") });
				else if (e.Name == "transition")
					trans.Add(new Transition { name = n });
				else
					AddChild(p.Make(e));
			}
		}
	}

	public class GTextField : GObject
	{
		public string text = "";
		public Color color = Color.black;

		internal override void Setup(XElement e)
		{
			base.Setup(e);
			text = UIPackage.A(e, "text") ?? text;
		}
	}

	public class GTextInput : GTextField
	{
	}

	public class GGraph : GObject
	{
	}

	public class GImage : GObject
	{
		public float fillAmount;
	}

	public class GButton : GComponent
	{
		public bool selected, check;

		internal override void Setup(XElement e)
		{
			base.Setup(e);
			check |= UIPackage.A(e, "mode") == "Check";
		}
	}

	public class GList : GComponent
	{
		public string defaultItem;
		public ListItemRenderer itemRenderer;

		internal override void Setup(XElement e)
		{
			base.Setup(e);
			defaultItem = UIPackage.A(e, "defaultItem") ?? defaultItem;
		}

		// Keeps the items it has, adds or removes to reach the count, then renders every item.
		public int numItems
		{
			get { return numChildren; }
			set
			{
				while (numChildren > value)
					RemoveChild(GetChildAt(numChildren - 1));
				while (numChildren < value)
					AddChild(UIPackage.CreateObjectFromURL(defaultItem));
				for (int i = 0; i < value; i++)
					itemRenderer?.Invoke(i, GetChildAt(i));
			}
		}
	}

	public class Controller
	{
		public string name;
		/// <summary>
		/// These are plain fields: setting selectedIndex switches no page and raises no onChanged,
		/// unlike FairyGUI, whose setter applies the page to the component.
		/// </summary>
		public int selectedIndex, pageCount;
	}

	public class Transition
	{
		public string name;

		// Completes at once.
		public void Play(PlayCompleteCallback onComplete = null)
		{
			// FairyGUI plays the transition's keyframes over time before calling back; here no
			// property changes.
			onComplete?.Invoke();
		}
	}

	public class Window : GComponent
	{
		GComponent pane;
		bool inited;
		/// <summary>
		/// This flag is only stored: FairyGUI puts a modal layer behind a showing modal window,
		/// while this stub draws and blocks nothing.
		/// </summary>
		public bool modal;

		public GComponent contentPane
		{
			get { return pane; }
			set
			{
				if (pane != null)
					RemoveChild(pane);
				pane = value;
				AddChild(value);
				size = value.size;
			}
		}
		public bool isShowing => parent != null;

		public void Show()
		{
			if (!inited)
			{
				inited = true;
				OnInit();
			}
			bool was = isShowing;
			GRoot.inst.AddChild(this);
			if (!was)
				OnShown();
		}

		public void Hide()
		{
			if (isShowing)
			{
				RemoveFromParent();
				OnHide();
			}
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnShown()
		{
		}

		protected virtual void OnHide()
		{
		}
	}

	public class GRoot : GComponent
	{
		public static GRoot inst = new GRoot();
		public GObject touchTarget;
		public float soundVolume = 1;

		public GRoot()
		{
			name = "GRoot";
			// This is a fixed design size, whereas FairyGUI's GRoot takes its size from the screen
			// and the content scale.
			size = new Vector2(1136, 640);
		}

		// World point to GRoot coordinates through the main camera's view (y down, as FairyGUI).
		public Vector2 WorldToLocal(Vector3 p)
		{
			var c = Camera.main;
			if (c == null)
				return p;
			Vector3 o = c.transform.position;
			float h = c.orthographicSize * 2;
			return new Vector2(((p.x - o.x) / (h * c.aspect) + 0.5f) * width, (0.5f - (p.y - o.y) / h) * height);
		}

		public void PlayOneShotSound(AudioClip clip, float volumeScale = 1)
		{
			// This only logs the clip's name and ignores volumeScale; FairyGUI plays the clip at
			// soundVolume times volumeScale.
			if (soundVolume > 0)
			{
				Debug.Log("PlayOneShotSound " + clip.name);
			}
		}
	}

	public static class Stage
	{
		public static bool isTouchOnUI;
		internal static GObject capturer;
		static GObject first;
		static bool down;

		public static void TouchBegin(GObject target)
		{
			Input.SetMouse(true);
			isTouchOnUI = target != null;
			GRoot.inst.touchTarget = target;
			if (down)
				return;
			down = true;
			first = target;
			capturer = null;
			target?.onTouchBegin.Call();
		}

		public static void TouchEnd()
		{
			GObject f = first, end = GRoot.inst.touchTarget;
			(capturer ?? f)?.onTouchEnd.Call();
			if (f != null && end == f)
			{
				if (f is GButton b && b.check)
					b.selected = !b.selected;
				f.onClick.Call();
			}
			Input.SetMouse(false);
			isTouchOnUI = down = false;
			GRoot.inst.touchTarget = first = capturer = null;
		}

		public static void Reset()
		{
			GRoot.inst = new GRoot();
			isTouchOnUI = down = false;
			first = capturer = null;
		}
	}

	public static class UIObjectFactory
	{
		internal static Dictionary<string, Type> ext = new Dictionary<string, Type>();

		public static void SetPackageItemExtension(string url, Type type) => ext[url] = type;
	}

	public class UIPackage
	{
		static Dictionary<string, UIPackage> pkgs = new Dictionary<string, UIPackage>();
		public string name;
		XElement root;
		Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

		internal static string A(XElement e, string n) => (string)e.Attribute(n);

		// Loads Resources/<name>.xml beside the program the first time the package is named.
		public static UIPackage GetByName(string n)
		{
			// The package is loaded on first request, while FairyGUI's GetByName finds only
			// packages already added and gives null otherwise.
			if (!pkgs.TryGetValue(n, out var p))
			{
				var d = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", n + ".xml"));
				pkgs[n] = p = new UIPackage { name = n, root = d.Root };
				d.Root.AddAnnotation(p);
			}
			return p;
		}

		public static string GetItemURL(string pkg, string res) => "ui://" + pkg + "/" + res;
		public static GObject CreateObject(string pkg, string res) => GetByName(pkg).Make(null, res);

		public static GObject CreateObjectFromURL(string url)
		{
			var s = url.Substring(5).Split('/');
			return CreateObject(s[0], s[1]);
		}

		public static object GetItemAsset(string pkg, string res)
		{
			var p = GetByName(pkg);
			if (!p.clips.TryGetValue(res, out var c))
			{
				// A missing sound item throws here; FairyGUI's GetItemAsset gives null for an item
				// it cannot find.
				var e = p.Item("sound", res);
				p.clips[res] = c = new AudioClip(res, float.Parse(A(e, "length") ?? "1", CultureInfo.InvariantCulture));
			}
			return c;
		}

		XElement Item(string tag, string n) => root.Elements(tag).FirstOrDefault(e => A(e, "name") == n)
			?? throw new ArgumentException("no " + tag + " " + n + " in package " + name);

		// Builds a child element (inst), or a package component by name; src names the component it is made from.
		internal GObject Make(XElement inst, string comp = null)
		{
			comp ??= A(inst, "src");
			var d = comp == null ? inst : Item("component", comp);
			Type t;
			if (comp == null || !UIObjectFactory.ext.TryGetValue(GetItemURL(name, comp), out t))
				t = d.Name.LocalName switch
				{
					"text" => typeof(GTextField),
					"input" => typeof(GTextInput),
					"graph" => typeof(GGraph),
					"image" => typeof(GImage),
					"list" => typeof(GList),
					"button" => typeof(GButton),
					_ => A(d, "extention") == "Button" ? typeof(GButton) : typeof(GComponent)
				};
			var o = (GObject)Activator.CreateInstance(t);
			if (o is GComponent c)
				c.ConstructFromXML(new XML(d));
			o.Setup(d);
			if (inst != null && inst != d)
				o.Setup(inst);
			return o;
		}
	}

	public class UIPanel : MonoBehaviour
	{
		public string packageName, componentName;
		GComponent _ui;

		public GComponent ui
		{
			get
			{
				if (_ui == null)
				{
					_ui = UIPackage.CreateObject(packageName, componentName).asCom;
					_ui.panel = this;
					GRoot.inst.AddChild(_ui);
				}
				return _ui;
			}
		}

		void OnDestroy()
		{
			_ui?.RemoveFromParent();
		}
	}

	public class GObjectPool
	{
		/// <summary>
		/// The constructor ignores manager, and the class offers no way to get or return objects,
		/// unlike FairyGUI's GObjectPool.
		/// </summary>
		public GObjectPool(Transform manager)
		{
		}
	}
}
