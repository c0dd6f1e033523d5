/*
 * Dragged pets report drops and releases to their root object through SendMessage, using
 * LgPigpen.lastHit as the target they were dropped on. DragDropRoot stores its own transform in a
 * static field on Awake.
 */
using UnityEngine;

public class DragDropPet : MonoBehaviour
{
    public class Arg
    {
        public DragDropPet  sender ;
        public DragDropPet  collider ;
        public bool         ui ;
        public bool         feed ;
    }


    public bool ui = false;
    public bool feed = false;
    public int key = 1001;
    /// <summary>
    /// One Arg instance is reused by every Drop and Release call on this pet, and its fields are
    /// overwritten each time.
    /// </summary>
    private Arg args = new Arg();

    void Start()
    {
    }

    /// <summary>
    /// When the last hit is a feed spot, only this pet's key goes to that spot's root as OnFeedPet;
    /// otherwise the shared Arg naming sender and target goes to this pet's root as OnSelectPet.
    /// </summary>
    public void Drop()
    {
        if(LgPigpen.lastHit == null) return;

        if (!LgPigpen.lastHit.feed)
        {
            args.collider = LgPigpen.lastHit;
            args.sender = this;
            args.ui = LgPigpen.lastHit.ui;

            if (args.collider != null)
                transform.root.SendMessage("OnSelectPet", args);
        }
        else
        {
            LgPigpen.lastHit.transform.root.SendMessage("OnFeedPet", key);
        }
    }

    public void Release()
    {
        args.collider = LgPigpen.lastHit;
        args.sender = this;
        args.ui = ui;
        args.feed = feed;

        // The Arg is filled either way, but the root is only told about the release when this pet
        // is flagged as UI.
        if (ui)
        {
            transform.root.SendMessage("OnRemovePet", args);
        }
    }
}

public class DragDropRoot : MonoBehaviour
{
    static public Transform root;

    void Awake() { root = transform; }
}
