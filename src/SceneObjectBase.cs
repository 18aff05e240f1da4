/*
 * Base for scene objects that keeps a list of their colliders and a SpriteRenderer. Awake makes
 * sure the list exists, fills it from the object's own colliders when it is empty, and finds the
 * SpriteRenderer if none is set, so subclasses that override Awake need to call base.Awake. The
 * helpers let subclasses add box colliders, forget or destroy the listed colliders, and drop
 * destroyed entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SceneObjectBase : MonoBehaviour
{


    [SerializeField]
    protected List<Collider> bodyColliders;

    public List<Collider> BodyColliders
    {
        set { bodyColliders = value; }
        get { return bodyColliders; }
    }

    protected SpriteRenderer spriteRenderer;
    
    public enum ColliderCreateMode
    {
        ADD,
        REPLACE
    }

    /// <summary>
    /// Needs spriteRenderer to be set, which Awake does only when the object has a SpriteRenderer.
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
    }

    public void SetSprite(int object_id)
    {
    }

    protected virtual void Awake()
    {
        CheckBodyColliderListIsNull();
        if (bodyColliders.Count <= 0)
        {
            GetColliders();
        }
        // Unity's bool conversion treats a destroyed renderer as missing too, so it is looked up
        // again.
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// ADD keeps the listed colliders and appends a new box; REPLACE first empties the list and
    /// then adds the box, while the old collider components stay on the object.
    /// </summary>
    protected void CreateBoxCollider(ColliderCreateMode createMode = ColliderCreateMode.ADD)
    {
        switch (createMode)
        {
            case ColliderCreateMode.ADD:
                //新しくつけたボックスコライダーも設定するならこっち
                AddBoxCollider();
                break;
            case ColliderCreateMode.REPLACE:
                RemoveColliders();
                AddBoxCollider();
                break;
        }
    }

    /// <summary>
    /// Only clears the list and leaves the components attached; DeleteColliders is the method that
    /// destroys them.
    /// </summary>
    protected void RemoveColliders()
    {
        CheckBodyColliderListIsNull();
        bodyColliders.Clear();
    }

    /// <summary>
    /// Destroys each listed collider at once but leaves the destroyed entries in the list, which
    /// RemoveAllNullReference can drop afterwards.
    /// </summary>
    protected void DeleteColliders()
    {
        foreach (Collider col in bodyColliders)
        {
            DestroyImmediate(col);
        }
    }

    protected void GetColliders()
    {
        CheckBodyColliderListIsNull();
        // Adds every collider on this object without checking for duplicates, so calling it on a
        // non-empty list repeats entries.
        Collider[] cols = GetComponents<Collider>();
        foreach (Collider col in cols)
        {
            bodyColliders.Add(col);
        }
    }

    //新しく設定したいならこっちを推奨する
    protected void AddBoxCollider()
    {
        CheckBodyColliderListIsNull();
        Collider box_col = gameObject.AddComponent<BoxCollider>();
        bodyColliders.Add(box_col);
    }

    protected void RemoveAllNullReference()
    {
        CheckBodyColliderListIsNull();
        // The == null test uses Unity's overload, so it removes destroyed colliders as well as
        // real null slots.
        bodyColliders.RemoveAll(item => item == null);
    }

    protected void CheckBodyColliderListIsNull()
    {
        if (bodyColliders == null) bodyColliders = new List<Collider>();
    }
}
