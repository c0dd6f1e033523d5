/*
 * Attaches a Hashtable of loose key-value parameters to a game object.
 */
using UnityEngine;
using System.Collections;

public class UserData : MonoBehaviour {

    public Hashtable param = new Hashtable();

}
