/*
 * Turns typed lines into what a Unity player would do to the running game. The constructor routes
 * scene building to SceneTable.Build. Start resets the loop, loads _PreloadScene and ticks once.
 * Each Execute call then handles one line: a tap, typed text, a slider or toggle change, a
 * reflective method call, a wait or a pause. Objects are named by slash paths that Find resolves
 * from the root objects, in the same form Show prints. Errors are printed as "error:" lines rather
 * than ending the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

// The Unity player's part: starts the first scene, ticks frames on the simulated clock and passes
// a user's taps and typing in. Tests drive the game through Execute, as a user types commands.
public class GameHost
{
	readonly TextWriter output;

	public GameHost(TextWriter output)
	{
		this.output = output;
		EngineLoop.SceneBuilder = SceneTable.Build;
	}

	public string SceneName => SceneManager.GetActiveScene().name;

	public void Start()
	{
		EngineLoop.Reset();
		EngineLoop.LoadScene("_PreloadScene");
		EngineLoop.Tick();
	}

	// Runs one command; false on quit.
	public bool Execute(string line)
	{
		// Splitting into at most three words keeps spaces in the last one, so "type form/name Ann
		// Lee" gives words[2] = "Ann Lee"; "call" splits that remainder again into method and
		// arguments.
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing, so command scripts can carry comments.
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		// A missing argument throws IndexOutOfRangeException from words[1], which the catch below
		// reports like any other error.
		try
		{
			switch (words[0])
			{
				case "quit": return false;
				case "show": output.Write(Show()); return true;
				case "wait": EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "pause": EngineLoop.SendApplicationPause(true); EngineLoop.SendApplicationFocus(false); break;
				case "resume": EngineLoop.SendApplicationPause(false); EngineLoop.SendApplicationFocus(true); break;
				case "click":
					Button button = Usable<Button>(words[1]);
					// A button that is found and active but not interactable is refused, since a
					// real tap would do nothing.
					if (!button.interactable) throw new InvalidOperationException(words[1] + " is not interactable");
					button.onClick.Invoke();
					break;
				case "type":
					InputField field = Usable<InputField>(words[1]);
					// "type" with no text clears the field.
					field.text = words.Length > 2 ? words[2] : string.Empty;
					break;
				case "set":
					GameObject target = Find(words[1]);
					Slider slider = target.GetComponent<Slider>();
					// A slider takes a float; any other object must have a usable Toggle and the
					// word true or false.
					if (slider != null) slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
					else Usable<Toggle>(words[1]).isOn = bool.Parse(words[2]);
					break;
				case "call": Call(words[1], words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]); break;
				default: throw new InvalidOperationException("unknown command " + words[0]);
			}
			// One frame runs after every command except quit and show.
			EngineLoop.Tick();
		}
		catch (Exception e) when (!(e is OutOfMemoryException))
		{
			// Call invokes through reflection, which wraps a method's own exception; the inner one
			// has the useful message.
			Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
			output.WriteLine("error: " + inner.Message);
		}
		return true;
	}

	// The active scene and every active Text with its path and content.
	public string Show()
	{
		var sb = new System.Text.StringBuilder();
		sb.AppendLine("scene " + SceneName);
		foreach (GameObject root in EngineLoop.RootObjects)
			if (root.activeSelf) ShowTexts(root.transform, root.name, sb);
		return sb.ToString();
	}

	void ShowTexts(Transform t, string path, System.Text.StringBuilder sb)
	{
		Text text = t.gameObject.GetComponents<Text>().FirstOrDefault();
		// Only the first Text of an object counts; newlines are escaped so each entry stays on one
		// printed line.
		if (text != null && text.enabled && text.text.Length > 0)
			sb.AppendLine(path + ": " + text.text.Replace("\n", "\\n"));
		InputField input = t.gameObject.GetComponents<InputField>().FirstOrDefault();
		if (input != null) sb.AppendLine(path + " [input]: " + input.text);
		var seen = new Dictionary<string, int>();
		foreach (Transform child in t)
		{
			// The first child named Item prints as Item, the second as Item[1], matching what Find
			// accepts; inactive children and their subtrees are skipped.
			seen.TryGetValue(child.name, out int n);
			seen[child.name] = n + 1;
			if (child.gameObject.activeSelf) ShowTexts(child, path + "/" + child.name + (n > 0 ? "[" + n + "]" : ""), sb);
		}
	}

	// Object names joined by '/'; name[n] is the n-th (from 0) of siblings with that name.
	public GameObject Find(string path)
	{
		Transform current = null;
		foreach (string part in path.Split('/'))
		{
			string name = part;
			int index = 0;
			int open = part.IndexOf('[');
			// For "Item[12]" open is 4, so the index is Substring(5, 2) = "12"; open > 0 requires
			// a name before the bracket.
			if (open > 0 && part.EndsWith("]"))
			{
				name = part.Substring(0, open);
				index = int.Parse(part.Substring(open + 1, part.Length - open - 2));
			}
			IEnumerable<Transform> candidates = current == null
				? EngineLoop.RootObjects.Select(g => g.transform)
				: current.Cast<Transform>();
			// Fewer matches than index + 1 gives null and an error naming the whole path.
			current = candidates.Where(c => c.name == name).Skip(index).FirstOrDefault();
			if (current == null) throw new InvalidOperationException("no object at " + path);
		}
		return current.gameObject;
	}

	T Usable<T>(string path) where T : Component
	{
		GameObject go = Find(path);
		// activeInHierarchy also rejects an object whose own flag is on but whose parent panel is
		// hidden.
		if (!go.activeInHierarchy) throw new InvalidOperationException(path + " is not active");
		T component = go.GetComponents<T>().FirstOrDefault();
		if (component == null) throw new InvalidOperationException("no " + typeof(T).Name + " at " + path);
		return component;
	}

	// A public method of a script on the object at PATH, for what no button of a scene reaches (a
	// handler wired in the Inspector is a tap on its button), with its arguments converted from the
	// words typed.
	void Call(string path, string[] words)
	{
		GameObject go = Find(path);
		string methodName = words.Length > 0 ? words[0] : throw new InvalidOperationException("call PATH METHOD [ARGS]");
		string[] args = words.Skip(1).ToArray();
		foreach (Component c in go.GetComponents<Component>())
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				ParameterInfo[] ps = m.GetParameters();
				// The first public method with that name and argument count on any component is
				// used; overloads of equal count are not told apart.
				if (m.Name != methodName || ps.Length != args.Length) continue;
				object[] values = ps.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
				object result = m.Invoke(m.IsStatic ? null : c, values);
				// A returned IEnumerator is started as a coroutine on its script, as Unity does
				// for a coroutine handler.
				if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
				return;
			}
		throw new InvalidOperationException("no method " + methodName + " with " + args.Length + " arguments at " + path);
	}
}
