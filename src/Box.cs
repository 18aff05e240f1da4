/*
 * A box scene object, bound once to its holder, that shows the state of its paired enemy and
 * reports light contacts. On the minimap it shows the question-stand texture while the enemy is in
 * any state other than Inactive, and the plain stand texture otherwise. SetMaterial picks the top
 * and side materials by area index. Light enters and exits are forwarded to the triggerEnter and
 * triggerExit callbacks, which the holder assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Box : SceneObjectBase {

    [SerializeField] private float height = 48;
    private BoxAndEnemyHolder myHolder;
    /// <summary>
    /// The holder can be assigned only once; a later assignment logs an error and keeps the first
    /// holder.
    /// </summary>
    public BoxAndEnemyHolder MyHolder
    {
        get
        {
            return myHolder;
        }
        set
        {
            if (!myHolder)
            {
                myHolder = value;
            }
            else
            {
                Debug.LogError("ホルダーを再設定できません。");
            }
        }
    }

    public float Height
    {
        get
        {
            return height;
        }
    }

    [SerializeField] private List<Material> matTopList;
    [SerializeField] private List<Material> matSideList;
    [SerializeField]private MeshRenderer miniMap;
    [SerializeField] private Texture standTexture;
    [SerializeField] private Texture questionStandTexture;
    [SerializeField] private MeshRenderer top;
    [SerializeField] private List<MeshRenderer> sideList;

    public Action triggerEnter;
    public Action triggerExit; 
    
    protected override void Awake()
    {
        base.Awake();
        tag = "Box";
    }

    private void Start()
    {
        UpdateMiniMapTexture();
    }

    /// <summary>
    /// MyHolder must be set before Start calls this, since it reads the paired enemy through the
    /// holder with no null check.
    /// </summary>
    public void UpdateMiniMapTexture()
    {
        if(!myHolder.Pair.Enemy.CheckCurrentState(EnemyBase.EnemySimpleState.Inactive))
        {
            miniMap.material.SetTexture("_MainTex", questionStandTexture);
        }
        else
        {
            miniMap.material.SetTexture("_MainTex", standTexture);
        }
    }

    /// <summary>
    /// areId indexes both material lists; the lists are cleared and nulled afterwards, so this can
    /// run only once per box.
    /// </summary>
    public void SetMaterial(int areId)
    {
        top.material = matTopList[areId];
        for (int i = 0; i < sideList.Count;i++)
        {
            sideList[i].material = matSideList[areId];
        }
        matTopList.Clear();
        matSideList.Clear();
        matTopList = null;
        matSideList = null;

    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Light"))
        {
            // Nothing is forwarded until triggerEnter is assigned; the holder does that when the
            // enemy becomes active with a nonzero id.
            if(triggerEnter!=null)
            {
                triggerEnter();
                // Subscribes triggerExit to the light's OnExit so the exit still fires when the
                // light collider goes away instead of leaving the box; added at most once a light.
                other.GetComponent<SquarePyramidCollider>().OnExit -= triggerExit;
                other.GetComponent<SquarePyramidCollider>().OnExit += triggerExit;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Light"))
        {
            if(triggerExit!=null)
            {
                triggerExit();
            }
        }
    }
}
