// Stand-in for the iTween tweening plug-in (plain, members src calls only: a scale tween).
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A tween is this component on the target: each frame it moves transform.localScale from the
/// scale it had at the start towards the target scale. Hash keys read: name, scale, time,
/// easetype ("linear", "easeOutSine"), looptype ("none", "pingpong").
/// </summary>
public class iTween : MonoBehaviour
{
	#region Fields
	private static List<iTween> s_Tweens = new List<iTween>();

	private string tweenName = string.Empty;
	private Vector3 startScale;
	private Vector3 endScale;
	private float duration = 1f;
	private string easeType = "easeOutSine";
	private string loopType = "none";
	private float elapsed = 0f;
	// Destroy takes effect at the end of the frame; a stopped tween must not move the scale before then.
	private bool stopped = false;
	#endregion

	#region Static members
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.startScale = target.transform.localScale;
		tween.endScale = args.ContainsKey("scale") ? (Vector3)args["scale"] : tween.startScale;
		if (args.ContainsKey("name"))
		{
			tween.tweenName = (string)args["name"];
		}
		if (args.ContainsKey("time"))
		{
			tween.duration = Convert.ToSingle(args["time"]);
		}
		if (args.ContainsKey("easetype"))
		{
			tween.easeType = args["easetype"].ToString();
		}
		if (args.ContainsKey("looptype"))
		{
			tween.loopType = args["looptype"].ToString();
		}
	}

	/// <summary>
	/// Stops and removes every tween of that name.
	/// </summary>
	public static void StopByName(string name)
	{
		foreach (iTween tween in s_Tweens.ToArray())
		{
			if (tween == null)
			{
				s_Tweens.Remove(tween);
			}
			else if (tween.tweenName == name)
			{
				tween.stopped = true;
				s_Tweens.Remove(tween);
				Destroy(tween);
			}
		}
	}
	#endregion

	#region Unity messages
	void Awake()
	{
		s_Tweens.Add(this);
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}

		elapsed += Time.deltaTime;
		float t = (duration > 0f) ? elapsed / duration : 1f;
		bool finished = false;

		switch (loopType)
		{
			case "pingpong":
				// Out over one duration, back over the next.
				t = t % 2f;
				if (t > 1f)
				{
					t = 2f - t;
				}
				break;
			default:
				if (t >= 1f)
				{
					t = 1f;
					finished = true;
				}
				break;
		}

		float e = Ease(t);
		transform.localScale = new Vector3(
			startScale.x + (endScale.x - startScale.x) * e,
			startScale.y + (endScale.y - startScale.y) * e,
			startScale.z + (endScale.z - startScale.z) * e);

		if (finished)
		{
			stopped = true;
			s_Tweens.Remove(this);
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		s_Tweens.Remove(this);
	}
	#endregion

	#region Easing
	private float Ease(float t)
	{
		switch (easeType)
		{
			case "easeOutSine":
				return (float)Math.Sin(t * Math.PI / 2.0);
			default:
				return t;
		}
	}
	#endregion
}
