/*
 * Shows floating damage numbers in two forms. HUDNumber builds the value from per-digit textures,
 * follows a target at a random offset, and is destroyed after duration. HUDText shows the value in
 * a TextMesh and drives its rise, fade and scale from animation curves over real time. Both are
 * spawned by static Create methods, which instantiate a Resources prefab and set private fields
 * before Start reads them. HUDText keeps a static list of live instances so it can stack new ones
 * and destroy the oldest.
 */
using UnityEngine;

public class HUDNumber : MonoBehaviour {
    public int number = 0;
    public Transform[] nodes ;
    public float duration = 1.0f;
    private Transform trackObject;
    private Vector2 offset = new Vector2();
	
	void Start ()
    {
        string str = number.ToString();
        // At most four digits are shown. Node i-1 gets the texture for digit i, and nodes past the
        // number's length are hidden; e.g. 57 loads number5 and number7 into nodes 0 and 1 and
        // hides nodes 2 and 3.
        for (int i = 1; i < 5; ++i )
        {
            if ( i > str.Length ) {
                nodes[i-1].gameObject.SetActive(false);
            }else{
                nodes[i-1].renderer.material.mainTexture = 
                    Resources.Load("number" + str[i-1], typeof(Texture)) as Texture;
            }
        }
        Object.Destroy(this.gameObject, duration);
	}
    void Update()
    {
        if (trackObject != null)
        {
            // offset.y runs along the tracked object's up, while offset.x runs along world right.
            this.transform.position = trackObject.position + trackObject.up * offset.y + Vector3.right * offset.x;
        }
    }

    public static void Create(int num, Color color, Transform track) 
    {
        // Negative values are shown as their absolute value; no sign is drawn.
        num = Mathf.Abs(num);
        GameObject obj = Object.Instantiate(Resources.Load("Number")) as GameObject;
        obj.name = "hud " + num.ToString();

        HUDNumber h = obj.GetComponent<HUDNumber>();
        h.trackObject = track;
        h.number = num;

        // Random offsets keep numbers spawned on the same target from overlapping exactly.
        h.offset.y = UnityEngine.Random.Range(0.4f, 0.6f);
        h.offset.x = UnityEngine.Random.Range(-0.2f, 0.3f);

        obj.transform.rotation = Quaternion.identity;
        obj.transform.position = track.position + track.up * h.offset.y;
    }
}

public class HUDText : MonoBehaviour {	

	
	private float           movementStart = 0.0f;
	private float           entAlpha = 0.0f;
	
	private TextMesh        textMesh;
	
	/// <summary>
	/// With the default curves, the text rises 40 units by 3 s (before offsetScale), stays fully
	/// opaque until 1 s, fades out by 3 s, and grows from zero to full size in 0.25 s.
	/// </summary>
	public AnimationCurve   offsetCurve = new AnimationCurve(new Keyframe[]{ new Keyframe(0f, 0f), new Keyframe(3f, 40f)});
	public AnimationCurve   alphaCurve = new AnimationCurve(new Keyframe[]{ new Keyframe(1f, 1f), new Keyframe(3f, 0f)});
	public AnimationCurve   scaleCurve = new AnimationCurve(new Keyframe[]{ new Keyframe(0f, 0f), new Keyframe(0.25f, 1f)});

	public float            scaleScale = 1f;
	public float            offsetScale = 1f;

    private Transform trackObject;
    private Vector3 trackPosition;
    private int number = 0;
    public Color color = Color.white;

    private Vector3 entOffset = Vector3.zero;

    /// <summary>
    /// Shared by all HUDText instances: Start adds each one and OnDestroy removes it.
    /// </summary>
    private static System.Collections.Generic.List<Transform> huds = new System.Collections.Generic.List<Transform>();
	
	void Start () {

		transform.localScale = new Vector3(scaleScale, scaleScale, 1f);
		
		textMesh = transform.GetComponentInChildren<TextMesh>();
		textMesh.text = number.ToString();
		textMesh.color = color;
		
		// Real time is used, so the animation keeps running when the time scale changes.
		movementStart = Time.realtimeSinceStartup;

        huds.Add(this.transform);
	}
	
	void Update () {

		float currentTime = Time.realtimeSinceStartup;
		Keyframe[] offsetKeyframes = offsetCurve.keys;
		Keyframe[] alphaKeyframes = alphaCurve.keys;
		Keyframe[] scaleKeyframes = scaleCurve.keys;
		
		// The last key of each curve marks its end, and the object lives until the longest curve
		// ends (3 s with the defaults).
		float offsetEndtime = offsetKeyframes[offsetKeyframes.Length-1].time;
		float alphaEndtime = alphaKeyframes[alphaKeyframes.Length-1].time;
		float scaleEndTime = scaleKeyframes[scaleKeyframes.Length-1].time;
		
		float maxEndtime = Mathf.Max(scaleEndTime, Mathf.Max(offsetEndtime, alphaEndtime));
		
		float curTime = currentTime - movementStart;
		
		
        entOffset.y = offsetCurve.Evaluate(curTime) * offsetScale;
		entAlpha = alphaCurve.Evaluate(curTime);

		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, entAlpha);
		
		float ratio = scaleCurve.Evaluate(curTime);
		// Keeps the scale above zero.
		if (ratio < 0.001f) {
			ratio = 0.001f;
        }
        // Scale grows with distance from the main camera, so the text keeps a similar on-screen
        // size; e.g. at 10 units the factor is 2.6.
        float f = (this.transform.position - Camera.main.transform.position).magnitude;
        f *= 0.26f;

        transform.localScale = new Vector3(ratio * scaleScale, ratio * scaleScale, ratio) * f;
		
		if (curTime > maxEndtime) {
			Destroy(this.gameObject);
		} else {
            // If the tracked object is gone, the text stays at the last position it recorded.
            if (trackObject != null)
            {
                trackPosition = trackObject.position;
                transform.up = trackObject.up;
            }
            transform.position = trackPosition;
            // The vertical offset along up is never negative, and its x component is replaced by
            // the random sideways offset chosen in Create.
            Vector3 offset = transform.up * Mathf.Max(0, entOffset.y);
            offset.x = entOffset.x;
            transform.localPosition += offset;
		}

	}

    void OnDestroy()
    {
        huds.Remove(this.transform);
    }

    public static void Create(int num, Color color, Transform track)
    {
        num = Mathf.Abs(num);
        GameObject obj = Object.Instantiate(Resources.Load("HUD")) as GameObject;
        obj.name = "hud " + num.ToString();

        HUDText h = obj.GetComponent<HUDText>();
        h.color = color;
        h.trackObject = track;
        h.trackPosition = track.position;
        h.number = num;
        h.entOffset.x = UnityEngine.Random.Range(-0.5f, 0.5f);

        obj.transform.position = track.position;
        obj.transform.up = track.up;
        // Create runs before the new instance's Start adds it to the list. It places the new
        // instance one unit up per live instance, and once more than two are alive it destroys the
        // oldest.
        if (huds.Count > 0)
        {
            obj.transform.localPosition = Vector3.up * huds.Count;
            if (huds.Count > 2)
            {
                Object.Destroy(huds[0].gameObject);
            }
        }
    }
}
