// Stand-in for the iTween tweening plug-in: ValueTo and MoveTo run as a component on the target object and move
// straight from start to end over "time" seconds after "delay", calling the "onupdate" method with each value
// and "oncomplete" at the end; "looptype" loop or pingpong repeats. Written from the game's two callers.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLower()] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, false); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, true); }

    static void Launch(GameObject target, Hashtable args, bool move)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._args = args;
        tween._move = move;
        tween._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
        tween._loop = args.ContainsKey("looptype") ? args["looptype"].ToString() : "none";
        if (move)
        {
            tween._path = args["path"] as Vector3[] ?? new[] { (Vector3)args["position"] };
            tween._start = target.transform.position;
        }
    }

    Hashtable _args;
    bool _move, _forward = true;
    float _time, _delay, _elapsed;
    string _loop;
    Vector3[] _path;
    Vector3 _start;

    void Update()
    {
        if (_delay > 0f) { _delay -= Time.deltaTime; return; }
        _elapsed += Time.deltaTime;
        // The easetype argument is ignored and progress is linear; real iTween eases by default,
        // with easeOutExpo.
        float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        float at = _forward ? t : 1f - t;
        if (_move) transform.position = PathPoint(at);
        else if (_args.ContainsKey("onupdate")) SendMessage(_args["onupdate"].ToString(), Value(at), SendMessageOptions.DontRequireReceiver);
        if (t < 1f) return;
        if (_loop == "loop" || _loop == "pingpong")
        {
            _elapsed = 0f;
            if (_loop == "pingpong") _forward = !_forward;
            return;
        }
        if (_args.ContainsKey("oncomplete")) SendMessage(_args["oncomplete"].ToString(), SendMessageOptions.DontRequireReceiver);
        Destroy(this);
    }

    Vector3 PathPoint(float t)
    {
        var points = new Vector3[_path.Length + 1];
        points[0] = _start;
        _path.CopyTo(points, 1);
        float scaled = t * (points.Length - 1);
        int i = Mathf.Min((int)scaled, points.Length - 2);
        // Path points are joined by straight segments here, whereas real iTween curves the path
        // through them.
        return Vector3.Lerp(points[i], points[i + 1], scaled - i);
    }

    object Value(float t)
    {
        object from = _args["from"], to = _args["to"];
        if (from is Vector2) return Vector2.Lerp((Vector2)from, (Vector2)to, t);
        if (from is Vector3) return Vector3.Lerp((Vector3)from, (Vector3)to, t);
        if (from is Color) return Color.Lerp((Color)from, (Color)to, t);
        return Mathf.Lerp(System.Convert.ToSingle(from), System.Convert.ToSingle(to), t);
    }
}
