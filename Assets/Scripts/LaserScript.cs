/*
 * Casts a laser along this object's forward axis and chains it through mirrors, storing each
 * reflection in GameController's per-laser arrays at the index held in thisLaserCount. FindLaser
 * runs when the laser starts and again whenever the mirror it hits begins rotating. On a mirror
 * hit it fills the next slot with a start point, a reflected direction and a length, then raises
 * DetectMirror. While a pile, or the mirror this laser starts on, is moving, event handlers set
 * laserMoving so that Update measures the length every frame. When that movement stops, a final
 * cast checks again for a mirror. Update also keeps the beam on a statue for lockTime before
 * finishing the level, or triggers a torch as soon as it is hit.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using VRStandardAssets.Utils;

public class LaserScript : MonoBehaviour
{
    /// <summary>
    /// Shifted into layermask in LaserInit; the raycasts below filter with the serialized
    /// reactOnEverything1 mask.
    /// </summary>
    int layer = 31;
    /// <summary>
    /// Mirrors whose events this laser is currently subscribed to; they are compared before
    /// subscribing so the same mirror is not subscribed again.
    /// </summary>
    private GraphicsMirrorScript currentNextMirror, currentPreviousMirror;
    public Vector3 RayDirection, RayLength;
    public bool laserMoving;
    private bool mirrorDetected;
    
    private Vector3 inDirection;

    public LayerMask reactOnPhysicsMirror, reactOnEverything1;

    public Vector3 startPointVec;
    private StatueScript statScript;
    private TorchController torchScript;
    private Sequence Rotation;
    private RaycastHit hit;
    /// <summary>
    /// Duration in seconds of the scale tweens that show and hide the laser.
    /// </summary>
    private float speedTime = 0.1f;	

    public int PhysicsMirrorLayer;
	
		private GameObject gameCtrlObject;
        private GameController gameCtrl;
        private GameObject nextMirrorObject, previousMirrorObject;


        private int layermask;
		private bool onMirror = true; 
		
		
		private bool StatueOrTorch;
		string tagCheck = "Statue";
        string tagCheck2 = "Torch";     

        private bool ifRecount;
		public Vector3 rayDir;
		/// <summary>
		/// Index of this laser in GameController's per-laser arrays, copied from
		/// currentUsedLasersCount on enable; slot thisLaserCount describes this laser and slot
		/// thisLaserCount + 1 describes the laser it spawns at a mirror.
		/// </summary>
		public int thisLaserCount;
        private string lastRaycastedObject;
        private int layerMaskInt;
        public GameObject raycastedMirrorParent;        //родитель отражающего зеркала                   
        public GraphicsMirrorScript raycastedMirror;    //сам скрипт GraphicsMIrrorScript отражающего зеркала
        public event Action DetectMirror;

		private bool locking;
		/// <summary>
		/// Seconds the ray must stay on a statue before FinishLevel is called.
		/// </summary>
		private float lockTime = 1.5f;
		private float timestamp;
		private RaycastHit hit2;
        private AudioSource laserSound;
        private PileScript activeBlock;

        private void OnEnable()
        {
		// LaserInit runs first because every later cast depends on gameCtrl and thisLaserCount;
		// laserSound is fetched before ScaleLaser plays it.
		LaserInit();
            onMirror = true;
            // Both mirror references point at this object until FindLaser records real mirrors.
            previousMirrorObject = this.gameObject;
            nextMirrorObject = this.gameObject;
            laserSound = GetComponent<AudioSource>();
            ScaleLaser();
        }

        private void Start() { }

        private void OnDisable()
        {
            // The index and detection flag are cleared; LaserInit assigns the index again on the
            // next enable.
            if (thisLaserCount > 0)
            {
                thisLaserCount = 0;
            }
            mirrorDetected = false;

            DeScaleLaser();
        }

   
       

private void Update() 
	{




        // StartDetectingColliders sets laserMoving while a pile or the mirror under this laser is
        // moving, so the length is measured again every frame until StopDetectingColliders clears
        // it.
        if (laserMoving) { DetectColliders(); }         // if lasermoving was turned off in COMPLETEMIRROR then dont go to find   

        if (StatueOrTorch)
		{
			// This cast uses no layer mask and the rayDir last set by FindLaser, DetectColliders
			// or the end-of-move check.
			if (Physics.Raycast (transform.position, rayDir, out hit2, Mathf.Infinity))
			{
				if (hit2.transform.tag == tagCheck)
				{
					// The lock starts only once for each unbroken statue hit; timestamp marks when
					// lockTime runs out, e.g. a hit at Time.time 10 gives 11.5.
					if(!locking)
					{
						locking = true;
                        gameCtrl.blesk.SetActive(true);
                        timestamp = Time.time + lockTime;
                    }
				}
				
				else 
				    {
					    // Any hit that is not a statue cancels a pending lock, so the ray must
					    // stay on the statue for the whole 1.5 seconds.
					    timestamp = 0f;
					    locking = false;
				    }
				
				if (locking && Time.time >= timestamp)
				{
					// Retagging stops the statue from matching tagCheck again, and clearing
					// StatueOrTorch stops these per-frame casts, so FinishLevel runs once for each
					// statue.
					hit2.collider.transform.tag = "lockStatue";
					
					StatueOrTorch = false;
					
					statScript = hit2.transform.gameObject.GetComponent<StatueScript>();
				    statScript.FinishLevel();
				    
					RayLength = new Vector3(0f, 0f, hit.distance);
				}
				
				// A torch reacts on the first frame it is hit, with no lock delay.
				if ((hit2.transform.tag == tagCheck2))
				{
					torchScript = hit2.transform.gameObject.GetComponent<TorchController>();
					torchScript.Hit();
					
					StatueOrTorch = false;
					RayLength = new Vector3(0f, 0f, hit.distance);
				}
			}
		}

	}



        /// <summary>
        /// Returns the point x units from A toward B; e.g. A=(0,0,0), B=(0,0,10), x=3 gives
        /// (0,0,3). If A equals B the direction normalizes to zero and A is returned.
        /// </summary>
        public Vector3 LerpByDistance(Vector3 A, Vector3 B, float x)
        {
            return x * Vector3.Normalize(B - A) + A;
        }


        public void LaserInit()
        {
            lastRaycastedObject = "PhysicsMirror";
            gameCtrlObject = GameObject.FindGameObjectWithTag("GameController");
            gameCtrl = gameCtrlObject.GetComponent<GameController>();
		thisLaserCount = gameCtrl.currentUsedLasersCount; //current for update
            // PhysicsMirrorLayer is set to 31 here, overwriting any serialized value; FindLaser
            // compares hit layers against it.
            layermask = 1 << layer;
            // Default length of 50 until a cast measures the real distance.
            RayLength = new Vector3(0f, 0f, 50f);
            PhysicsMirrorLayer = 31;
        }
    
    private void ScaleLaser()
    {
        laserSound.Play();
        this.transform.DOScale(1, speedTime);

    }

    private void DeScaleLaser()
    {
        this.transform.DOScale(0, speedTime);

    }

    public void StartFindLaser()
    {
        FindLaser(transform.position, false);
    }

    /// <summary>
    /// Laser 0 is left where it is. Any other laser parent is moved to the start point that the
    /// previous laser's FindLaser stored, turned over one second toward its stored target point,
    /// and given a line of the full length 50.
    /// </summary>
    public void MoveLaser(int x)
    {
        if (x != 0)
        {
           
            gameCtrl.lasersParents[x].transform.position = gameCtrl.ParentLaserStartPoints[x];
                gameCtrl.lasersParents[x].transform.DOLookAt(gameCtrl.RayDirection[x], 1f);
                gameCtrl.laserLineScript[x].SetStartAndEndPoints(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 50f));
        }
    }

    /// <summary>
    /// Subscribed to StartMoving on the mirror this laser hits, so rotating that mirror casts again
    /// with recount handling.
    /// </summary>
    public void RecountAngles()
    {
        FindLaser(transform.position, true);
    }

    //recount - false - first time FindLaser, true - everytime mirrors a moved and we are recounting the lasers
    private void FindLaser(Vector3 startPoint, bool isRecounting)
    {
        // The forward axis times 50, converted to world space; the cast uses only its direction.
        rayDir = transform.TransformDirection(new Vector3(0f, 0f, 50f));
        hit = new RaycastHit();
        if (Physics.Raycast(startPoint, rayDir, out hit, Mathf.Infinity, reactOnEverything1))
        {
           
            if (hit.transform.gameObject.layer == PhysicsMirrorLayer)
            {
                // On a recount after a mirror was already detected, CleanAllLasers is called with
                // thisLaserCount + 2 and the pile handlers are removed before the slots are filled
                // again.
                if (mirrorDetected && isRecounting)
                {
                    gameCtrl.CleanAllLasers(thisLaserCount + 2);
                    if (activeBlock != null)
                    {
                        activeBlock.StartMoving -= StartDetectingColliders;
                        activeBlock.StopMoving -= StopDetectingColliders;
                    }
                }


                RayLength = new Vector3(0f, 0f, hit.distance);
                // Slot thisLaserCount records the mirror that was hit; slot thisLaserCount + 1
                // receives the spawned laser's start point, direction and length. For laser 0
                // these are slots 0 and 1.
                int firstUnusedLaser = thisLaserCount;	// get which laser is not used
                int secondUnusedlaser = firstUnusedLaser + 1;
                gameCtrl.ParentLaserStartPoints[secondUnusedlaser] = hit.point;
                // The mirror's GraphicsMirrorScript is found from the hit collider's grandparent.
                raycastedMirrorParent = hit.collider.transform.parent.parent.gameObject;
                raycastedMirror = raycastedMirrorParent.GetComponentInChildren<GraphicsMirrorScript>();
                raycastedMirror.TurnOnMirror();
                gameCtrl.mirrors[firstUnusedLaser] = raycastedMirrorParent;
                gameCtrl.raycastedMirror[firstUnusedLaser] = raycastedMirror;

                if (gameCtrl.raycastedMirror[thisLaserCount] != null && currentNextMirror != gameCtrl.raycastedMirror[thisLaserCount])       //подписываемся на отражающее зеркало, пока не очистили лазеры
                {
                    if (currentNextMirror != null) currentNextMirror.StartMoving -= RecountAngles;
                    // The RecountAngles handler moves from the previously tracked mirror to this
                    // one, so rotating this mirror now triggers a recount.
                    gameCtrl.raycastedMirror[thisLaserCount].StartMoving += RecountAngles;
                    nextMirrorObject = gameCtrl.raycastedMirror[thisLaserCount].gameObject;
                    currentNextMirror = gameCtrl.raycastedMirror[thisLaserCount];
                }
                // Reflects the incoming direction about the surface normal, e.g. incoming (0,0,1)
                // on normal (0,0,-1) gives (0,0,-1). Adding hit.point turns the result into a
                // world point for DOLookAt in MoveLaser.
                rayDir = Vector3.Reflect((hit.point - startPoint).normalized, hit.normal);      //нового лазера
                startPointVec = startPoint;
			gameCtrl.RayDirection[secondUnusedlaser] = rayDir + hit.point; // где должен смотреть лазер
			gameCtrl.RayLength[secondUnusedlaser] = new Vector3 (0f, 0f, hit.distance); // где кончится лазер, hit.distance - растояние до другого предмета или инфинити
			// The parent activated is the one at currentUsedLasersCount as read now, not at the
			// stored slot index.
			gameCtrl.lasersParents[gameCtrl.currentUsedLasersCount].SetActive(true); // Enabling Laser

                // The first detection raises DetectMirror; a recount only measures this laser's
                // own length again.
                if (!isRecounting)
                {
                    HandleDetectMirror();          
                }
                else
                {
                    DetectColliders();
                }
            }
            else if (hit.transform.gameObject.layer == 25)
            {
                RayLength = new Vector3(0f, 0f, hit.distance);
                activeBlock = hit.transform.gameObject.GetComponent<PileScript>();              // find which block is hit
                activeBlock.StartMoving -= StartDetectingColliders;
                activeBlock.StopMoving -= StopDetectingColliders;
                activeBlock.StartMoving += StartDetectingColliders;					 // Calculate on every move of a block
                activeBlock.StopMoving += StopDetectingColliders;							 // Stop Calculating                   


            }

            else if (hit.transform.tag == tagCheck || hit.transform.tag == tagCheck2)
            {
                // From here Update casts every frame until the statue lock or the torch hit
                // completes.
                StatueOrTorch = true;
                RayLength = new Vector3(0f, 0f, hit.distance);
            }
            else
            {
                // Any other hit ends the chain: CleanAllLasers is called with thisLaserCount + 1,
                // the pile handlers are dropped and the length is measured again.
                gameCtrl.CleanAllLasers(thisLaserCount + 1);
                if (activeBlock != null)
                {
                    activeBlock.StartMoving -= StartDetectingColliders;
                    activeBlock.StopMoving -= StopDetectingColliders;
                }
                DetectColliders();
            }
        }

        // Every laser after the first starts on the mirror stored in the previous slot, so that
        // mirror's movement switches per-frame measuring on and off for this laser.
        if (thisLaserCount != 0)
        {
           
            int prev = thisLaserCount - 1;

            if (gameCtrl.raycastedMirror[prev] != null && currentPreviousMirror != gameCtrl.raycastedMirror[prev])       //подписываемся на отражающее зеркало от предыдущего, пока не очистили лазеры
            {
                previousMirrorObject = gameCtrl.raycastedMirror[prev].gameObject;
                gameCtrl.raycastedMirror[prev].StartMoving += StartDetectingColliders;
                gameCtrl.raycastedMirror[prev].StopMoving += StopDetectingColliders;
                currentPreviousMirror = gameCtrl.raycastedMirror[prev];
            }
        }
    }

        /// <summary>
        /// Removes RecountAngles from the mirror in slot thisLaserCount; does nothing for laser 0
        /// or when no next mirror is tracked.
        /// </summary>
        public void UnsubscribeFromNextMirror()
        {
            if (thisLaserCount > 0 && currentNextMirror != null)
            {
                gameCtrl.raycastedMirror[thisLaserCount].StartMoving -= RecountAngles;
                currentNextMirror = null;
            }
        }
        /// <summary>
        /// Removes this laser's handlers from the mirror in the previous slot; does nothing for
        /// laser 0 or when no previous mirror is tracked.
        /// </summary>
        public void UnsubscribeFromPreviousMirror()
        {
            if (thisLaserCount > 0 && currentPreviousMirror != null)
            {
                gameCtrl.raycastedMirror[thisLaserCount - 1].StartMoving -= RecountAngles;
                gameCtrl.raycastedMirror[thisLaserCount - 1].StartMoving -= StartDetectingColliders;
                gameCtrl.raycastedMirror[thisLaserCount - 1].StopMoving -= StopDetectingColliders;
                currentPreviousMirror = null;
            }
        }

        /// <summary>
        /// Clearing mirrorDetected means the recount after the movement skips the cleanup branch in
        /// FindLaser; MoveLaser first places this laser back at its stored start point.
        /// </summary>
        public void StartDetectingColliders()
        {
            laserMoving = true;
            MoveLaser(thisLaserCount);
            mirrorDetected = false;
        }

        public void StopDetectingColliders()
        {
            laserMoving = false;
            if (thisLaserCount!=0)          //при выключении маяка вылет через гразлайна
                gameCtrl.laserLineScript[thisLaserCount - 1].SetStartAndEndPoints(new Vector3(0f, 0f, 0f), gameCtrl.RayLength[thisLaserCount - 1]);

            // Run as a coroutine so that DetectMirror can be raised 0.1 seconds after the recount.
            StartCoroutine(CheckIfMirrorAtTheEndOfMoving());
        }

        private IEnumerator CheckIfMirrorAtTheEndOfMoving()
        {
            // Casts once from the final position. A mirror hit triggers a recount, a 0.1-second
            // wait, then DetectMirror; a statue or torch hit hands control to Update.
            rayDir = transform.TransformDirection(new Vector3(0f, 0f, 50f));
            hit = new RaycastHit();
            if (Physics.Raycast(transform.position, rayDir, out hit, Mathf.Infinity, reactOnEverything1))
            {
                if (hit.transform.gameObject.layer == PhysicsMirrorLayer)
                {
                    RecountAngles();
                    // Draws the cast ray in red for 50 seconds in the Scene view.
                    Debug.DrawRay(transform.position, rayDir, Color.red, 50f);
                    yield return new WaitForSeconds(.1f);
                    HandleDetectMirror();
                }
                else if (hit.transform.tag == tagCheck || hit.transform.tag == tagCheck2)
                    StatueOrTorch = true;
            }
        }


        /// <summary>
        /// Stores this laser's measured length in its GameController slot, or 50 on a miss. The
        /// line is updated only when that value differs from the cached RayLength, so frames with
        /// no change leave the line alone.
        /// </summary>
        private void DetectColliders()
        {
            rayDir = transform.TransformDirection(new Vector3(0f, 0f, 50f));
            hit = new RaycastHit();
            if (Physics.Raycast(transform.position, rayDir, out hit, Mathf.Infinity, reactOnEverything1))
            {
                gameCtrl.RayLength[thisLaserCount] = new Vector3(0f, 0f, hit.distance);
                lastRaycastedObject = hit.transform.gameObject.name;
            }
            else gameCtrl.RayLength[thisLaserCount] = new Vector3(0f, 0f, 50f);

            if (RayLength != gameCtrl.RayLength[thisLaserCount])
            {
                RayLength = gameCtrl.RayLength[thisLaserCount];
                gameCtrl.laserLineScript[thisLaserCount].SetStartAndEndPoints(new Vector3(0f, 0f, 0f), gameCtrl.RayLength[thisLaserCount]);
            }
        }
        /// <summary>
        /// mirrorDetected is set only if something listens to DetectMirror; with no listeners, a
        /// later recount skips the cleanup branch.
        /// </summary>
        private void HandleDetectMirror()
        {
            if (DetectMirror != null)
            {
                DetectMirror();
                mirrorDetected = true;
                
            }
        }
    }
