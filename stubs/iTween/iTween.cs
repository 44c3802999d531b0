// Stand-in for iTween (2.0.x): MoveTo/MoveBy/ScaleTo/RotateTo/RotateBy/PunchScale from Hashtable arguments.
// Each call adds an iTween component to the target; it runs on game time in Update (after "delay"), then sends
// "oncomplete" (with "oncompleteparams") to "oncompletetarget" (default: the tweened object) as iTween does, and
// destroys itself unless it loops. Keys are read case-insensitively. Everything works in local space ("islocal").
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutExpo, linear, easeInCirc, easeOutCirc, easeInOutCirc, easeInOutElastic }
	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Rotate, Punch }

	Kind kind;
	bool by, running, done;
	Hashtable args;
	Vector3 from, to;
	float wait, time, t;
	EaseType ease;
	LoopType loop;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, true); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch, true); }

	static void Launch(GameObject target, Hashtable args, Kind kind, bool by)
	{
		iTween it = target.AddComponent<iTween>();
		it.kind = kind;
		it.by = by;
		it.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		it.wait = it.Num("delay", 0f);
		// The stub reads only an EaseType value. A name given as a string, which iTween accepts,
		// falls back to easeOutExpo here, and the enum holds just six of iTween's ease types.
		it.ease = it.args["easetype"] is EaseType ? (EaseType)it.args["easetype"] : EaseType.easeOutExpo;
		// A loop type given as a string is ignored here and gives no loop, whereas iTween parses
		// the name.
		it.loop = it.args["looptype"] is LoopType ? (LoopType)it.args["looptype"] : LoopType.none;
	}

	float Num(string key, float def) { return args[key] == null ? def : Convert.ToSingle(args[key]); }
	Vector3 Vec(string key) { return args[key] is Vector3 ? (Vector3)args[key] : Vector3.zero; }

	// Takes the start values when the tween really starts (after its delay); a newer tween of the same kind wins.
	void Begin()
	{
		running = true;
		foreach (iTween other in gameObject.GetComponents<iTween>())
			if (other != this && other.running && !other.done && other.kind == kind) { other.done = true; Destroy(other); }
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Move:
				// Moves and rotations always use local space in this stub, which never reads
				// "islocal". iTween works in world space unless "islocal" is true.
				from = tr.localPosition;
				to = by ? from + Vec("amount") : Vec("position");
				break;
			case Kind.Scale:
				from = tr.localScale;
				to = Vec("scale");
				break;
			case Kind.Rotate:
				from = tr.localRotation.eulerAngles;
				if (by) to = from + Vec("amount") * 360f;
				else
				{
					Vector3 r = Vec("rotation");
					to = from + new Vector3(Turn(r.x - from.x), Turn(r.y - from.y), Turn(r.z - from.z));
				}
				break;
			case Kind.Punch:
				from = tr.localScale;
				to = Vec("amount");
				break;
		}
		time = Num("time", 1f);
		if (args["time"] == null && args["speed"] != null)
		{
			Vector3 d = to - from;
			time = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) / Num("speed", 1f);
		}
	}

	static float Turn(float deg) { deg %= 360f; return deg > 180f ? deg - 360f : deg < -180f ? deg + 360f : deg; }

	void Update()
	{
		if (done) return;
		float dt = Time.deltaTime;
		if (!running)
		{
			wait -= dt;
			if (wait > 0f) return;
			dt = -wait;
			Begin();
		}
		t += time > 0f ? dt / time : 1f;
		Apply(Math.Min(t, 1f));
		if (t < 1f) return;
		t = 0f;
		string oncomplete = args["oncomplete"] as string;
		GameObject target = args["oncompletetarget"] as GameObject;
		if (target == null) target = gameObject;
		if (loop == LoopType.none)
		{
			done = true;
			Destroy(this);
		}
		else if (loop == LoopType.pingPong && kind != Kind.Punch)
		{
			Vector3 v = from; from = to; to = v;
		}
		if (oncomplete != null) target.SendMessage(oncomplete, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	void Apply(float p)
	{
		Transform tr = transform;
		if (kind == Kind.Punch)
		{
			tr.localScale = from + to * Punch(p);
			return;
		}
		Vector3 v = from + (to - from) * Ease(p);
		if (kind == Kind.Move) tr.localPosition = v;
		else if (kind == Kind.Scale) tr.localScale = v;
		else tr.localRotation = Quaternion.Euler(v);
	}

	float Ease(float p)
	{
		switch (ease)
		{
			case EaseType.linear: return p;
			case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1f - p * p);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
			case EaseType.easeInOutCirc:
				return p < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * p * p)) / 2f : ((float)Math.Sqrt(1f - (2f * p - 2f) * (2f * p - 2f)) + 1f) / 2f;
			case EaseType.easeInOutElastic:
				if (p <= 0f || p >= 1f) return p;
				double s = Math.Sin((20.0 * p - 11.125) * 2.0 * Math.PI / 4.5);
				return p < 0.5f ? (float)(-Math.Pow(2, 20.0 * p - 10) * s / 2) : (float)(Math.Pow(2, 10 - 20.0 * p) * s / 2 + 1);
			default: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10.0 * p);
		}
	}

	// Jumps out by the amount and springs back to the start value.
	static float Punch(float p)
	{
		if (p <= 0f || p >= 1f) return 0f;
		return (float)(Math.Pow(2, -10.0 * p) * Math.Sin((p - 0.075) * 2.0 * Math.PI / 0.3));
	}
}
