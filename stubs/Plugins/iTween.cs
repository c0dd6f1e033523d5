// Stand-in for the iTween animation plug-in: MoveTo moves the object evenly to "position" or along "path" over "time", then sends "oncomplete".
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear = 3 }

	List<Vector3> points = new List<Vector3>();
	float time, elapsed;
	string oncomplete;
	GameObject oncompletetarget;

	/// <summary>
	/// Ignores easetype, delay and other keys, moving evenly along straight lines; real iTween
	/// defaults to easeOutExpo and curves paths through their points.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween.points.Add(target.transform.position);
		if (args.Contains("path"))
			foreach (Transform p in (Transform[])args["path"]) tween.points.Add(p.position);
		else
			tween.points.Add((Vector3)args["position"]);
		tween.time = args.Contains("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.oncomplete = args["oncomplete"] as string;
		tween.oncompletetarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float total = 0f;
		for (int i = 1; i < points.Count; i++) total += (points[i] - points[i - 1]).magnitude;
		float d = elapsed >= time ? total : total * elapsed / time;
		var pos = points[points.Count - 1];
		for (int i = 1; i < points.Count; i++)
		{
			float len = (points[i] - points[i - 1]).magnitude;
			if (d < len) { pos = Vector3.Lerp(points[i - 1], points[i], d / len); break; }
			d -= len;
		}
		transform.position = pos;
		if (elapsed < time) return;
		Destroy(this);
		if (oncomplete != null) oncompletetarget.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
	}
}
