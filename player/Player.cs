// The start: does Unity's part for the game's scripts (the scene and prefab tables, the frame loop, the player's input) and runs the typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Ties Unity's scene and prefab tables, the frame loop and the typed commands to Host; one Player
/// runs one session, and Quit only records that "quit" was typed.
/// </summary>
public class Player
{
	public string Site;
	public bool RealTime;
	public bool Quit;

	public Player(string site, string dataDir)
	{
		// Trailing slashes are dropped, so "x/" and "x" give the same Site.
		Site = site.TrimEnd('/');
		// Host is reset and its folders set before the tables are registered, and the tables are
		// registered before the first scene loads, since loading Intro already looks them up.
		Host.Reset();
		Host.ResourcesDir = FindResources();
		Host.DataPath = dataDir;
		Scenes.Register(this);
		Prefabs.Register();
		Host.LoadScene("Intro");
		// Intro's own first requests have been answered by the time the constructor returns.
		Settle();
	}

	// src/Assets/Resources, found from the program's folder upward.
	public static string FindResources()
	{
		// The first folder holding src/Assets/Resources wins, searching from the program's folder
		// up to the root; the loop stops when Parent is null.
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string path = Path.Combine(d.FullName, "src", "Assets", "Resources");
			if (Directory.Exists(path))
				return path;
		}
		throw new DirectoryNotFoundException("src/Assets/Resources");
	}

	// One frame, slowed to real time when a person is playing; run fast (the tests), a frame waits for the replies in flight, as on a quick network.
	public void Frame()
	{
		DateTime start = DateTime.UtcNow;
		if (!RealTime)
			System.Threading.SpinWait.SpinUntil(() => !Host.Fetching, 10000);
		Host.Frame();
		if (RealTime)
		{
			// 33 ms per frame gives about 30 frames a second; a frame that took 40 ms gets no
			// sleep, since left is -7.
			int left = 33 - (int)(DateTime.UtcNow - start).TotalMilliseconds;
			if (left > 0)
				System.Threading.Thread.Sleep(left);
		}
	}

	// Runs frames while a request or a scene load is pending and until three frames in a row had none (10 s at most),
	// so that the callback of a reply, and the requests it makes, have run.
	public void Settle()
	{
		DateTime until = DateTime.UtcNow.AddSeconds(10);
		int idle = 0;
		// The 10 s cap ends Settle quietly even when Host stays busy.
		while (idle < 3 && DateTime.UtcNow < until)
		{
			Frame();
			// Any busy frame sets the count back to zero.
			idle = Host.Busy ? 0 : idle + 1;
		}
	}

	public void Wait(float seconds)
	{
		// seconds × 30 frames, cut down to a whole number: 0.5 s gives 15 frames, and 0.01 s or a
		// negative time gives none, only the Settle.
		for (int i = 0; i < (int)(seconds * 30); i++)
			Frame();
		Settle();
	}

	// How each command that takes words is typed (words in brackets may be left out).
	static readonly Dictionary<string, string> Usage = new Dictionary<string, string> { { "click", "click Method [Object]" }, { "type", "type Object [text]" },
		{ "tap", "tap Object [x y]" }, { "send", "send Object Method [text]" }, { "key", "key Key" }, { "wait", "wait S" } };

	// Runs one typed command and gives what it prints.
	public string Do(string line)
	{
		// With at most four words, the fourth keeps the rest of the line and its spaces, so "send
		// Obj Method a b" passes "a b".
		string[] w = line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return "";
		string usage;
		// The words needed are those before the first '[': "click Method [Object]" needs 2, so a
		// bare "click" gets the usage line.
		if (Usage.TryGetValue(w[0], out usage) && w.Length < usage.Split('[')[0].Trim().Split(' ').Length)
			return "usage: " + usage + "\n";
		string result = "";
		switch (w[0])
		{
		case "click":
			result = Click(w[1], w.Length > 2 ? w[2] : null);
			break;
		case "type":
			// type splits the line again into three so the text keeps its inner spaces; with no
			// text the input is set to "".
			result = Type(w[1], line.Trim().Split(new char[] { ' ' }, 3).ElementAtOrDefault(2) ?? "");
			break;
		case "tap":
			GameObject target = Find(w[1]);
			if (target == null)
				return "no object " + w[1] + "\n";
			if (w.Length > 3)
				Host.MousePosition = new Vector3(float.Parse(w[2]), float.Parse(w[3].Split(' ')[0]), 0);
			Host.Tap(target);
			break;
		case "press":
			// Without x y the mouse stays where it was.
			if (w.Length > 2)
				Host.MousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2].Split(' ')[0]), 0);
			Host.Press(true);
			break;
		case "release":
			Host.Press(false);
			break;
		case "send":
			GameObject to = Find(w[1]);
			if (to == null)
				return "no object " + w[1] + "\n";
			to.SendMessage(w[2], w.Length > 3 ? w[3] : "");
			break;
		case "key":
			KeyCode code;
			if (!Enum.TryParse(w[1], out code))
				return "no key " + w[1] + "\n";
			Host.PressKey(code);
			break;
		case "wait":
			Wait(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
			// wait has already settled, and show changes nothing, so both skip the Settle below.
			return "";
		case "show":
			return Show();
		case "quit":
			Quit = true;
			return "";
		default:
			return "unknown command " + w[0] + "\n";
		}
		// Every other command settles, so the replies it caused have run before its output is
		// returned.
		Settle();
		return result;
	}

	// The active object of that name (a path a/b/c also), else any object of that name.
	public static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go != null)
			return go;
		// Among objects that share a name, the first in Host.Objects wins.
		return Host.Objects.FirstOrDefault(o => o.name == name);
	}

	/// <summary>
	/// True only when the object and every parent have their own active flag set.
	/// </summary>
	static bool ActiveInHierarchy(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (!t.gameObject.activeSelf)
				return false;
		return true;
	}

	// NGUI's button message on a tap: Method with the button as its argument, sent to the named object,
	// or, when that object has no such method, to the active objects whose scripts have it.
	string Click(string method, string name)
	{
		GameObject button = name != null ? Find(name) : null;
		if (name != null && button == null && name.Contains("/"))
			return "no object " + name + "\n";
		if (name != null && button == null)
		{
			// a button the scene does not hold: a stand-in for this tap only
			button = new GameObject(name);
			// The Destroy only takes effect at the end of the frame, so the handlers below still
			// get the object.
			UnityEngine.Object.Destroy(button);
		}
		List<MonoBehaviour> targets = new List<MonoBehaviour>();
		if (button != null)
			targets.AddRange(Scripts(button).Where(m => Method(m, method) != null));
		// The check group is tried only when no script on the button answers the method.
		UICheckButton check = targets.Count == 0 && button != null ? button.GetComponent<UICheckButton>() : null;
		if (check != null && check.checkGroup != null && check.checkGroup.functionName == method)
			return Click("OnPress", name); // a check button of a group: the tap presses it, and its OnPress has the group send the message
		if (targets.Count == 0)
			targets.AddRange(Host.Objects.Where(ActiveInHierarchy).SelectMany(Scripts).Where(m => m.enabled && Method(m, method) != null));
		if (targets.Count == 0)
			return "nothing answers " + method + "\n";
		foreach (MonoBehaviour m in targets)
		{
			MethodInfo mi = Method(m, method);
			ParameterInfo[] ps = mi.GetParameters();
			Type pt = ps.Length == 0 ? null : ps[0].ParameterType;
			// a handler that takes a component (UICheckGroup's message passes the UICheckButton) gets the button's component of that type
			object arg = pt == null ? null : pt.IsInstanceOfType(button) ? button : button != null && typeof(Component).IsAssignableFrom(pt) ? button.GetComponent(pt)
				: pt == typeof(bool) && method == "OnPress" ? true : (pt.IsValueType ? Activator.CreateInstance(pt) : null); // a tap presses the button
			object[] args = ps.Length == 0 ? null : new object[] { arg };
			try
			{
				// A handler that throws is logged and kept in Host.Errors, and the rest of the
				// targets still run.
				mi.Invoke(m, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
				Host.Errors.Add(e.InnerException.ToString());
			}
		}
		return "";
	}

	static IEnumerable<MonoBehaviour> Scripts(GameObject go)
	{
		return go.GetComponentsInChildren<MonoBehaviour>().Where(m => m.gameObject == go);
	}

	static MethodInfo Method(MonoBehaviour m, string name)
	{
		// Only methods with no parameter or one count, private ones included; if two of these
		// share the name, which one GetMethods lists first is not fixed.
		return m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
	}

	string Type(string name, string text)
	{
		GameObject go = Find(name);
		UIInput input = go != null ? go.GetComponent<UIInput>() : null;
		if (input == null)
			return "no input " + name + "\n";
		// Only the text is set; no key events are sent.
		input.text = text;
		return "";
	}

	public static string PathOf(GameObject go)
	{
		// Builds "root/.../name", the path form Find accepts.
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.gameObject.name + "/" + path;
		return path;
	}

	// The scene, the current panel and dialog, and the text of every active label, and the lines of every text list, that are not on a hidden panel or dialog.
	public string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("scene: " + Application.loadedLevelName + "\n");
		UIManager ui = UIManager.Instance();
		HashSet<GameObject> hidden = new HashSet<GameObject>();
		if (ui != null)
		{
			GameObject panel = ui.GetCurPanel(), dialog = ui.GetCurDialog();
			// Switch("") puts the current panel back out of view, and UIManager still holds it
			if (panel != null && (panel.transform.localPosition.x != ui.viewPos.x || panel.transform.localPosition.y != ui.viewPos.y))
				panel = null;
			sb.Append("panel: " + (panel != null ? panel.name : "") + "\n");
			sb.Append("dialog: " + (dialog != null ? dialog.name : "") + "\n");
			foreach (GameObject p in ui.panelList)
				if (p != null && p != panel)
					hidden.Add(p);
			foreach (UIDialogEx d in new UIDialogEx[] { ui.dialogOK, ui.dialogYesNo, ui.dialogConfirm, ui.dialogItem })
				if (d != null && d.gameObject != dialog)
					hidden.Add(d.gameObject);
			// Only a message at x 0 is listed.
			if (ui.dialogMessage != null && ui.dialogMessage.transform.localPosition.x != 0)
				hidden.Add(ui.dialogMessage); // the passing message, out of view once its time is up
		}
		UserGuide guide = UserGuide.Instance();
		if (guide != null && guide.transform.localPosition.x != 1000f && guide.selObj != null && guide.selObj.activeSelf)
			sb.Append("guide: " + guide.selObj.name + " (guide " + DogDatabase.Instance().mainUser.GuideID + " step " + DogDatabase.Instance().mainUser.GuideStep + ")\n");
		foreach (GameObject go in Host.Objects.Where(ActiveInHierarchy))
		{
			UILabel label = go.GetComponent<UILabel>();
			UITextList list = go.GetComponent<UITextList>();
			// An object that has both a label and a text list gives only the label's text.
			IEnumerable<string> texts = label != null ? new string[] { label.text } : list != null ? list.lines : Enumerable.Empty<string>();
			bool onHidden = false;
			for (Transform t = go.transform; t != null; t = t.parent)
				onHidden |= hidden.Contains(t.gameObject);
			if (!onHidden)
				foreach (string text in texts.Where(x => !string.IsNullOrEmpty(x)))
					sb.Append(PathOf(go) + ": " + text.Replace("\n", " / ") + "\n");
		}
		return sb.ToString();
	}
}
