/*
 * Common base for characters moved by a NavMeshAgent. Awake fills in the animator, rigidbody and
 * agent from the same object when the inspector left them empty, and stops the agent from rotating
 * the transform. Start asks MapManager for the area at the current position, stores it as both
 * current and past area, and sets UnderPosition from the sprite height. The event delegates start
 * as empty lambdas, so they can be invoked without a null check.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public abstract class CharacterBase : SceneObjectBase
{
    [SerializeField] public Animator animator;
    [SerializeField] protected NavMeshAgent agent;
    [SerializeField] protected GameObject shadow;

    protected bool isArrived;
    public delegate void CharacterEvent();
    /// <summary>
    /// These empty defaults mean onArrived and onMove can be called directly; assigning null to
    /// them would remove that guarantee.
    /// </summary>
    public CharacterEvent onArrived = () => 
    {
    };
    public CharacterEvent onMove = () => 
    {
    };

    public delegate void AreaEvent(AreaName areaName);
    public AreaEvent onChangeCurrentArea = (AreaName a) =>
    {
    };

    [SerializeField] protected AreaName pastAreaName;
    [SerializeField] protected AreaName currentAreaName;
    protected AreaName destinationAreaName;

    protected Rigidbody rigid;
    protected Vector3 underPosition;
    /// <summary>
    /// Facing direction, which starts as Vector3.back; subclasses change it through the protected
    /// Direction setter.
    /// </summary>
    protected Vector3 direction = Vector3.back;

    protected CharacterBase()
    {
    }

    public NavMeshAgent Agent
    {
        get
        {
            return agent;
        }
    }
    public bool IsArrivedDestination
    {
        get
        {
            return isArrived;
        }
    }
    public AreaName PastAreaName
    {
        set
        {
            pastAreaName = value;
        }
    }
    /// <summary>
    /// The setter raises onChangeCurrentArea on every assignment, even when the value is unchanged.
    /// Start writes the field directly, so the first area raises no event.
    /// </summary>
    public virtual AreaName CurrentAreaName
    {
        get
        {
            return currentAreaName;
        }
        set
        {
            currentAreaName = value;
            onChangeCurrentArea(currentAreaName);
        }
    }
    public AreaName DestinationAreaName
    {
        get
        {
            return destinationAreaName;
        }
        set
        {
            destinationAreaName = value;
        }
    }

    /// <summary>
    /// AgentActive and Speed pass straight through to the agent and need it to be non-null.
    /// </summary>
    public bool AgentActive
    {
        get
        {
            return agent.enabled;
        }
        set
        {
            agent.enabled = value;
        }
    }

	public Rigidbody Rigid
	{
		get
		{
			return rigid;
		}
	}

	public Vector3 Direction
	{
		get
		{
			return direction;
		}
		protected set
		{
			direction = value;
		}
	}

    public float Speed
    {
        get
        {
            return agent.speed;
        }
        set
        {
            agent.speed = value;
        }
    }
    public Vector3 UnderPosition
    {
        get
        {
            return underPosition;
        }
        protected set
        {
            underPosition = value;
        }
    }


    protected override void Awake()
    {
        base.Awake();

        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        if (!rigid)
        {
            rigid = GetComponent<Rigidbody>();
        }

        if (!agent)
        {
            agent = GetComponent<NavMeshAgent>();
        }

        if (agent)
        {
            // Rotation is left to this code rather than to the agent's path steering.
            agent.updateRotation = false;
        }
    }

    protected virtual void Start()
    {
        // Current and past area start equal, so no area change is pending at start.
        currentAreaName = SingletonBehaviour<MapManager>.Instance.GetCurrentAreaName(transform.position);
        pastAreaName = currentAreaName;

        UpdateSpriteUnderPosition();

    }
    public void UpdateSpriteUnderPosition()
    {
        // Half the sprite's world height on y; for a sprite 2 units tall this is (0, 1, 0). It is
        // public so callers can refresh it after a sprite change, as CombineStage does.
        underPosition = new Vector3(0f, spriteRenderer.bounds.size.y * 0.5f, 0);
    }
}
