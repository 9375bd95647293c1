using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using VRStandardAssets.Utils;

/// <summary>
/// Gaze-driven mirror that steps through three target rotations held in targetPosition, one step
/// per completed selection.
/// </summary>
public class GraphicsMirrorScript : MonoBehaviour
{
    // It looks for an object with VRInteractiveItem on it, or one attached to a parent.

    private Sequence RotationX;
    public Vector3[] targetPosition = new Vector3[3];
    public float gazeTime = 1.5f;		// How long the user must look at this object before it will count as being selected.


    private float myPositionX;
    private float myPositionY;
    private float myPositionZ;
    private Vector3 myPosition;

    private int currentPos = 0, secondPosition = 1;

    private float rotateAngle;
    
    private bool gazedAt;					// Whether or not this object is currently being gazed at.
    private float timer;					// How long the object has been gazed at (updated and used during the frame update).


    public int mirrornumber;
    private MirrorScript mirrorScript;
    private GameController gameControllerScript;

    private Transform m_CameraTransform;								// Used to determine which way the camera is facing, and therefore which way is upwards.
    private VRInteractiveItem m_InteractiveItem;						// Reference to the interactive item we are showing progress for.
    private AudioSource m_Audio;
    private Renderer m_Renderer;
    private Collider m_Collider;                                        // Collider for the target.
    private bool m_IsEnding;                                            // Whether the target has been fully interacted with.

    [SerializeField]
    private SelectionRadial m_SelectionRadial; 						    // Used to show the gaze selection progress.
    public event Action OnDown;											// Called when the gaze moves over this object.
    public event Action OnUp;											// Called when the gaze moves away from this object.
    public event Action OnOver;                                         // Called when the gaze moves over this object.
    public event Action OnOut;                                          // Called when the gaze moves away from this object.
    public event Action StartMoving;									// Called when the mirror starts rotating.
    public event Action StopMoving;										// Called when the mirror stops rotating.
    public event Action OnSelectionComplete;							// Called when the time is up on the target selecting.

    private RealMirrorScript realMirrorScript;
    private PodstavkaScript podstavkaScript;
    private AudioSource MirrorSource;
    private Transform mirror;

    private SphereCollider sphereColl;

    private void Awake()
    {
        m_CameraTransform = Camera.main.transform;
        m_Audio = GetComponent<AudioSource>();
        m_InteractiveItem = GetComponentInParent<VRInteractiveItem>();
        sphereColl = GetComponentInParent<SphereCollider>();
        m_Renderer = GetComponent<Renderer>();
        m_Collider = GetComponent<Collider>();
    }


    /// <summary>
    /// Handlers are added here and removed in OnDisable, so each enable adds one subscription and
    /// disable balances it.
    /// </summary>
    void OnEnable()
	{
        MirrorSource = GetComponent<AudioSource>();
        m_InteractiveItem.OnOver += OnDownFunc;					
		m_InteractiveItem.OnOut += OnUpFunc;
        m_InteractiveItem.OnGazeInput += HandleSelectionComplete;
        m_InteractiveItem.OnClick += HandleSelectionComplete;

        // Positions are read on every enable, so changing the level data before re-enabling
        // changes the targets.
        gameControllerScript = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        GetPositionsFromController();
        mirror = transform.Find("Mirror");

        mirrorScript = GetComponentInParent<MirrorScript>();
        realMirrorScript = GetComponentInChildren<RealMirrorScript>();
        podstavkaScript = GetComponentInChildren<PodstavkaScript>();
    }

    void Start() { }

    public Vector3 getVector3(string rString)
    {
        // Expects a string like "(x,y,z)": the first and last characters are dropped, then three
        // comma-separated floats are parsed. Fewer than three parts throws; the parse uses the
        // invariant culture.
        string[] temp = rString.Substring(1, rString.Length - 2).Split(',');
        float x = float.Parse(temp[0], CultureInfo.InvariantCulture);
        float y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        float z = float.Parse(temp[2], CultureInfo.InvariantCulture);
        return new Vector3(x, y, z);
    }



    private void OnDisable()
	{
		m_InteractiveItem.OnOver -= OnDownFunc;
		m_InteractiveItem.OnOut -= OnUpFunc;
        m_InteractiveItem.OnGazeInput -= HandleSelectionComplete;
        m_InteractiveItem.OnClick -= HandleSelectionComplete;
    }

    void GetPositionsFromController()
    {
        // The grandparent's name must start with four characters followed by the mirror number,
        // e.g. a name ending in "12" after four characters gives mirror 12; anything else makes
        // int.Parse throw.
        string temp = transform.parent.parent.name;
        temp = temp.Remove(0, 4);
        mirrornumber = int.Parse(temp);
        // Each entry holds three vectors separated by ':', one per rotation step; fewer than three
        // parts throws when indexing split.
        string mirrorCurrentMovementString = gameControllerScript.LevelMirrorsPositions[gameControllerScript.currentLevel, mirrornumber];
        string[] split = mirrorCurrentMovementString.Split(new string[] { ":" }, StringSplitOptions.None);

        targetPosition[0] = getVector3(split[0]);
        targetPosition[1] = getVector3(split[1]);
        targetPosition[2] = getVector3(split[2]);
    }
   
    public void PointerEnter()
    {
        gazedAt = true;

        if (OnDown != null)
            OnDown();
    }
	
    public void PointerExit()
	{
		gazedAt = false;

        if (OnUp != null)
			OnUp();
	}
    public void PointerDown()
    {
    }

    private void HandleDown() { }

	// This method is called when the time required to gaze has passed.
	public void HandleSelectionComplete()
	{
        Rotation();
        // Level 1 tutorial hooks: mirror 8 reports each turn, while mirror 33 reports the second
        // step on its first turn and the third step on every later turn.
        if (ApplicationModel.level == 1)
        {
            if (mirrornumber == 8)
            {
                gameControllerScript.FirstMirrorRotation();
            }
            if ((mirrornumber == 33) && (secondPosition == 1))
            {

                gameControllerScript.SecondMirrorRotation();
                secondPosition = 2;
            }
            else if ((mirrornumber == 33) && (secondPosition == 2))
            {
                gameControllerScript.ThirdMirrorRotation();
            }
        }
    }

    public void OnDownFunc()
	{
        gazedAt = true;
        m_SelectionRadial.HandleDown1();
    }
	

	public void OnUpFunc()
	{
		gazedAt = false;
        m_SelectionRadial.HandleUp1();
    }

    public void Rotation()
    {
        podstavkaScript.StartRotation();
        realMirrorScript.StartRotation();
        StartRotation();
    }

    private IEnumerator TestToZero()
    {
        yield return new WaitForSeconds(5f);
        RotationToZero();
    }



    public void RotationToZero()
    {
        podstavkaScript.RotationToZero();
        realMirrorScript.RotationToZero();
        mirrorScript.ChangePhysicsMirrorRotation(Vector3.zero, Vector3.zero);
    }

    private void SetupRotationSequence()
    {
        MirrorSource.Play();
        // Cycles 0 to 1 to 2 and back to 0; the first selection uses targetPosition[1], not [0].
        if (currentPos == 2) { currentPos = 0; } else { currentPos++; }
        // Only the z part goes into the first argument and only the x part into the second, e.g.
        // (10,20,30) gives (0,0,30) and (10,0,0).
        Vector3 v3 = targetPosition[currentPos];
        v3.y = 0;
        v3.x = 0;
        Vector3 myPos = targetPosition[currentPos];
        myPos.y = 0;
        myPos.z = 0;
        mirrorScript.ChangePhysicsMirrorRotation(v3, myPos);
    }
   private IEnumerator GetPositions()
    {
        yield return new WaitForSeconds(0.1f);
        GetPositionsFromController();
    }

    public void StartRotation()
    {
        StartCoroutine(Rotating());
    }

    private IEnumerator Rotating()
    {
        SetupRotationSequence();

        // Outside level 1 the sphere collider is off for the one second the mirror is turning,
        // which blocks new gaze input during that time.
        if (ApplicationModel.level != 1)
        {
            sphereColl.enabled = false;
        }
        if (StartMoving != null)
            StartMoving();

		// One second is the window between the StartMoving and StopMoving events that lasers
		// listen to.
		yield return new WaitForSeconds(1f);
		
        if (ApplicationModel.level != 1)
        {
            sphereColl.enabled = true;
        }
        if (StopMoving != null)
            StopMoving();
    }

    public void TurnOnMirror()
    {
        realMirrorScript.TurnOnBlesk();
    }

    public void TurnOffMirror()
    {
        realMirrorScript.TurnOffBlesk();
    }
}
