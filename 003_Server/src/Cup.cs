/*
 * Snaps a cup to an anchor transform at start, moves it along a linear iTween path, and keeps an
 * open flag in step with the child Animator's states.
 */
using UnityEngine;
using System.Collections;

public class Cup : MonoBehaviour
{

    public Transform position;

    public int uid;

    public Animator animRoot; 

    private bool isOpen;
    public bool IsOpen
    {
        get { return isOpen; }
    }

	void Start ()
    {
        this.transform.position = position.position;
        // Overwrites any Animator assigned in the inspector with the first one found on this
        // object or its children.
        this.animRoot = this.transform.GetComponentInChildren<Animator>(); 
        this.animRoot.Play("empty");
	}

    

    public void MoveTo(float time, Transform[] path, GameObject markers = null)
    {
        Hashtable tweenArgs = new Hashtable();
        tweenArgs.Add("time", time);
        tweenArgs.Add("easetype", iTween.EaseType.linear);
        tweenArgs.Add("path", path);
        tweenArgs.Add("movetopath", true);
        if (markers != null)
        {
            // When the path ends, iTween calls OnComplete on markers, not on the cup.
            tweenArgs.Add("oncomplete", "OnComplete");
            tweenArgs.Add("oncompletetarget", markers);
        }
        iTween.MoveTo(gameObject, tweenArgs);
    }

    public void Open()
    {
        this.animRoot.Play("guo");
        this.isOpen = true;
    }

    public void Close()
    {
        this.animRoot.Play("empty");
        this.isOpen = false;
    }
}
