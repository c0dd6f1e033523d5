/*
 * Parents the camera to a target at a fixed local offset and spawns, under the same target, the
 * sky prefab of the level whose ID equals Global.WillEnter. While a shake timer runs, it jitters
 * the camera and plays the rumble once per shake, then restores the offset when the timer ends.
 */
using UnityEngine;


public class CamControl : MonoBehaviour
{
    public Transform target;
    public float smoothTime = 0.3f;
    public Vector3 relativeCoord = new Vector3(0.0f, 2.0f, -1.0f);

    public AudioClip rumbleSound;
    public float shakeTime;

    bool shaking;
    private GameObject sky;

    public void Init()
    {
        transform.parent = target.transform;
        transform.localPosition = relativeCoord;

        Level level = Common.AssetLoader.Instance.levels.Find((Level l) => { return l.ID == Global.WillEnter; });
        if (level != null)
        {
            sky = Instantiate(Resources.Load(level.sky)) as GameObject;
            sky.transform.parent = target.transform;
        }
    }

    public void Shake(float time)
    {
        // Calling this again during a shake only restarts the timer; shaking is still true, so the
        // rumble does not replay.
        shakeTime = time;
    }

    void Update()
    {
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            // Offsets add up frame after frame and y only ever rises, so the camera drifts until
            // the timer expires and the position is reset to relativeCoord.
            transform.localPosition += new Vector3(Random.Range(-0.06f, 0.06f), Random.Range(0, 0.05f), Random.Range(-0.05f, 0.05f));
            if (!shaking)
            {
                shaking = true;
                if (rumbleSound != null)
                {
                    NGUITools.PlaySound(rumbleSound, false);
                }
            }
        }
        else if (shaking)
        {
            transform.localPosition = relativeCoord;
            shaking = false;
        }
    }
}
