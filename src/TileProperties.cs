/*
 * Streams road tiles around the player and feeds traffic and parking requests from them. In
 * dynamic mode each tile measures the player's distance on the XZ plane from its own center. It
 * destroys itself past 255 units, and spawns missing neighbours through coroutines when it or an
 * adjacent tile is active. The flag wtManager.isLoading is shared by all tiles, so only one
 * neighbour-loading coroutine runs at a time. In Mission games the tile is static: its
 * TileSpawnPoint supplies the distance and removes it, and neighbours are linked by downward
 * raycasts instead of being spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileProperties : MonoBehaviour {

    /// <summary>
    /// Intersection tiles handle neighbours on four sides; every other value is treated as a
    /// straight tile with only front and rear.
    /// </summary>
    public enum TileType {
        OneDirection,
        TwoDirections,
        Intersection,
        Unsigned
    }

    [System.Serializable]
    public class stringAndRange {
        public string PrefabName;
        public Vector2 chanceOfThousand;
        public TileType type;
		/// <summary>
		/// When 0 or more it is used directly as the index into wtManager.TileSources; otherwise
		/// the index is looked up by PrefabName each time the neighbour is loaded.
		/// </summary>
		[HideInInspector] public int callerIndex = -1;
    }

    [System.Serializable]
    public class NeighborProperties {
        public Transform Origine; /* Position and orientation for instantiation! */
        public stringAndRange[] Companions;
        /// <summary>
        /// Null means the slot still needs a tile; it is filled by this tile's load coroutine, by a
        /// neighbour linking back to it, or by raycast detection.
        /// </summary>
        public TileProperties Loaded;
    }

    [System.Serializable]
    public class Neighbors {
        public string ThemeName;
        public NeighborProperties Front;
        public NeighborProperties Rear;
        public NeighborProperties Left;
        public NeighborProperties Right;
    }

    [System.Serializable]
    public class ParkingPointProps {
        /// <summary>
        /// Rewritten by requestParkingCars on each request: false once the tile's parking is full
        /// or the global limit is reached.
        /// </summary>
        public bool Allowed = true;
        /// <summary>
        /// Recomputed in Start as TotalLeft + TotalRight + TotalIntersection, so the inspector
        /// value is overwritten (10 with the defaults).
        /// </summary>
        public int total;
        /// <summary>
        /// Per-side counts of parked cars; parkNow requests a side only while its count is below
        /// the matching Total.
        /// </summary>
        public int activeLeft;
        public int activeRight;
        public int activeIntersection;
        public int TotalLeft = 2;
        public int TotalRight = 2;
        public int TotalIntersection = 6;
        public Transform[] Left;
        public Transform[] Right;
        public Transform[] Intersection;
    }

    /// <summary>
    /// For straight tiles, vertical means neighbours lie along world Z (front +Z, rear -Z);
    /// otherwise along world X (front +X, rear -X).
    /// </summary>
    public bool IsVertical;
    /// <summary>
    /// Overwritten in Start: true exactly when the game type is Mission.
    /// </summary>
    public bool IsStatic;
    /// <summary>
    /// When true, spawned neighbours take their Origine's rotation; otherwise they are placed with
    /// no rotation.
    /// </summary>
    public bool InheritsDirection;
    /// <summary>
    /// Indices into wtManager.LightMapSlot; each slot's Usage is raised while this tile lives and
    /// lowered when it is removed.
    /// </summary>
    public int[] LightMapIndices = new int[1];
    public bool canSpawnCars = true;
    public int LaneCount = 1;
    public string note;
	public TileType type;
    /// <summary>
    /// Snapshot of the center child's position taken in Start; distances and the in-front test use
    /// it, not the transform.
    /// </summary>
    [HideInInspector] public Vector3 fixedPos = Vector3.zero;
    public Neighbors Neighbor;
    public GameObject SpawnPointNode;
    public GameObject WaypointNode;
    public ParkingPointProps Parking;
    public Renderer DetailDistanceHide;
    [HideInInspector] public Transform centerPoint;
    [HideInInspector] public Vector3 pPos;
    [HideInInspector] public float pDist;
    [HideInInspector] public float pVelo;
    /// <summary>
    /// Drawn in Awake and used as the GameObject name and to detect a change of the player's
    /// current tile.
    /// </summary>
    [HideInInspector] public int uniqueId;
    [HideInInspector] public bool activeTile;
    [HideInInspector] public bool inFront;
    [HideInInspector] public bool firstBehind;
    /// <summary>
    /// Assigned by TileSpawnPoint.callTile right after Instantiate, so it is set before Start reads
    /// it in static mode.
    /// </summary>
    [HideInInspector] public TileSpawnPoint tsp;
    public List<Transform> AllSpawnPoints = new List<Transform>();
    public List<NpcWaypoint> AllWaypoints = new List<NpcWaypoint>();
    /// <summary>
    /// Gates staticProcessing; staticStartUp sets it again.
    /// </summary>
    private bool staticStartedUp = true;
    private int requesterId;
    private WorldTileManager wtManager;
    private WorldTrafficControl wtc;
    private WorldParkControl wpc;
    private GamePlayHandler gp;
    /// <summary>
    /// Distance bands in units from the player; doOnActive requests a moving car inside 150–220 and
    /// parked cars inside 110–170.
    /// </summary>
    private Range requestCarRange = new Range() { Min= 150, Max = 220 };
    private Range requestParkRange = new Range() { Min = 110, Max = 170 };

    /// <summary>
    /// Runs during Instantiate, so spawn points, waypoints and uniqueId exist before the creator
    /// touches the new tile.
    /// </summary>
    void Awake() {
        // Sum of the two ranges lies between 11000 and 99997, since Random.Range excludes its
        // integer maximum.
        uniqueId = Random.Range(10000, 90000) + Random.Range(1000, 9999);
        centerPoint = transform.Find("center");
        // GetComponentsInChildren includes the node itself, so the name check drops it and keeps
        // only its descendants.
        foreach(Transform element in SpawnPointNode.GetComponentsInChildren<Transform>()) {
            if (element.name != SpawnPointNode.name) {
                AllSpawnPoints.Add(element);
            }
        }
        foreach(NpcWaypoint element in WaypointNode.GetComponentsInChildren<NpcWaypoint>()) {
            AllWaypoints.Add(element);
        }
	}

	/// <summary>
	/// Managers are fetched from the Supervisor object here, so nothing that uses them may run
	/// earlier.
	/// </summary>
	void Start() {
        GameObject supervisor = GameObject.Find("Supervisor");
        wtManager = supervisor.GetComponent<WorldTileManager>();
        wtc = supervisor.GetComponent<WorldTrafficControl>();
        wpc = supervisor.GetComponent<WorldParkControl>();
        gp = supervisor.GetComponent<GamePlayHandler>();

        IsStatic = gp.GameType == GamePlayHandler.GameTypes.Mission;


        if (!IsStatic) {
            // Dynamic tiles register their lightmaps here; static tiles do it in staticStartUp,
            // which also renames the tile and bumps updateNeighbors.
            setLightmapRegister(true);
        } else {
            staticStartUp();
        }

        Parking.total = Parking.TotalLeft + Parking.TotalRight + Parking.TotalIntersection;
        // Must be set before the essentials below, which measure distance from fixedPos.
        fixedPos = centerPoint.position;

        // Computes pDist once so the parking check below has a value before the first Update.
        if (!IsStatic) {
            updateDynamicEssentials();
        } else {
            updateStaticEssentials();
        }

        // Tiles spawned close to the player fill their parking at once with ignoreProgress set,
        // instead of waiting for the distance band in doOnActive.
        if (pDist < 100) {
            parkNow(true);
        }
	}

	void Update() {
        if (!IsStatic) {
            dynamicProcessing();
        } else {
            staticProcessing();
        }
    }

    /// <summary>
    /// Static tiles never destroy themselves or load neighbours here; their TileSpawnPoint removes
    /// them and neighbours come from autoDetectStaticNeighbors.
    /// </summary>
    void staticProcessing() {
        if (staticStartedUp) {
            updateStaticEssentials();
            if (DetailDistanceHide) {
                DetailDistanceHide.enabled = pDist < 150f;
            }
            doOnActive();
        }
    }

    void dynamicProcessing() {
        updateDynamicEssentials();

        // Lightmap usage is released before Destroy; Destroy only takes effect after this frame's
        // update, so the rest of this method still runs once.
        if (pDist > 255) {
            //Release Lightmap Index
            setLightmapRegister(false);
            //Auto Destruction
            Destroy(this.gameObject);
        }

        if (DetailDistanceHide) {
            DetailDistanceHide.enabled = pDist < 150f;
        }

        doOnActive();

        if (type != TileType.Intersection) {
            // Straight Tile Companion Processing
            if (activeTile) {
                if (!Neighbor.Front.Loaded || !Neighbor.Rear.Loaded) {
                    // The flag is set before the coroutine starts and cleared at its end, so one
                    // load at a time runs across all tiles.
                    if (!wtManager.isLoading) {
                        wtManager.isLoading = true;
                        StartCoroutine(loadNeighborsStraight(Neighbor.Front.Loaded == null, Neighbor.Rear.Loaded == null));
                    }
                }
            } else {
                // A tile next to the active one preloads the side facing away from it. With the
                // player on A, A loads B; B's rear A is active and its front is empty, so B loads
                // C, keeping two tiles ahead.
                if (Neighbor.Rear.Loaded && Neighbor.Rear.Loaded.activeTile && !Neighbor.Front.Loaded && !wtManager.isLoading) {
                    wtManager.isLoading = true;
                    StartCoroutine(loadNeighborsStraight(true, false));
                } else if (Neighbor.Front.Loaded && Neighbor.Front.Loaded.activeTile && !Neighbor.Rear.Loaded && !wtManager.isLoading) {
                    wtManager.isLoading = true;
                    StartCoroutine(loadNeighborsStraight(false, true));
                }
            }
        } else {
            // Intersection Companion Processing
            if ((Neighbor.Front.Loaded && Neighbor.Front.Loaded.activeTile) ||
                (Neighbor.Rear.Loaded && Neighbor.Rear.Loaded.activeTile) ||
                (Neighbor.Left.Loaded && Neighbor.Left.Loaded.activeTile) ||
                (Neighbor.Right.Loaded && Neighbor.Right.Loaded.activeTile)) {
                // An intersection loads every missing side as soon as any loaded neighbour is
                // active, whether or not the intersection itself is active.
                if (!wtManager.isLoading) {
                    if (!Neighbor.Front.Loaded || !Neighbor.Rear.Loaded || !Neighbor.Left.Loaded || !Neighbor.Right.Loaded) {
                        if (!wtManager.isLoading) {
                            wtManager.isLoading = true;
                            StartCoroutine(loadNeighborsIntersection(Neighbor.Front.Loaded == null, Neighbor.Rear.Loaded == null, Neighbor.Left.Loaded == null, Neighbor.Right.Loaded == null));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Distance ignores height. For example, a player at (0, 5, 30) and a center at (0, 0, 0) gives
    /// 30, so the tile is active (under 50).
    /// </summary>
    void updateDynamicEssentials() {
        pPos = gp.pTrans.position;
        pDist = Vector2.Distance(new Vector2(pPos.x, pPos.z), new Vector2(fixedPos.x, fixedPos.z));
        pVelo = gp.pKmh;
        // Positive dot product means the tile center lies in the half-space ahead of the player's
        // facing direction.
        inFront = Vector3.Dot((fixedPos - pPos).normalized, gp.pTrans.forward) > 0;
        activeTile = pDist < 50f;
    }

    /// <summary>
    /// Runs every frame in both modes; requests are sent only while the traffic controller reports
    /// requestReady.
    /// </summary>
    void doOnActive() {
        if (wtc.requestReady) {
            // Below 40 km/h a car is requested whatever the distance, and a second request can
            // follow in the same frame when pDist is also in the car band.
            if (gp.pKmh < 40f) {
                requestDynamicCar();
            }
            if (requestCarRange.InsideIncl(pDist)) {
                requestDynamicCar();
            }
            // Parked cars are requested only for tiles ahead of the player, so cars do not appear
            // on road already passed.
            if (inFront) {
                if (requestParkRange.InsideIncl(pDist)) {
                    requestParkingCars();
                }
            }
        }
        
        // Updates the player's current tile only when the active tile differs from the recorded
        // one, not every frame.
        if (activeTile && gp.tileId != uniqueId) {
            gp.currentTile = this;
            gp.tileId = uniqueId;
            gp.tileLanes = LaneCount;
        }
    }

    /// <summary>
    /// Reference counting on shared lightmap slots: each living tile adds one per index, and
    /// removal subtracts the same amounts. fireUpdate is raised in both cases.
    /// </summary>
    void setLightmapRegister(bool Register) {
        if (Register) {
            for (int i = 0, c = LightMapIndices.Length; i < c; i++) {
                wtManager.LightMapSlot[LightMapIndices[i]].Usage++;
            }
        } else {
            for (int i = 0, c = LightMapIndices.Length; i < c; i++) {
                wtManager.LightMapSlot[LightMapIndices[i]].Usage--;
            }
        }
        wtManager.fireUpdate = true;
    }

	/// <summary>
	/// Needs at least one entry in AllSpawnPoints whenever canSpawnCars is true; the index is drawn
	/// from 0 to Count - 1.
	/// </summary>
	public void requestDynamicCar() {
        if (canSpawnCars) {
            int rnd = Random.Range(0, AllSpawnPoints.Count);
            Transform point = AllSpawnPoints[rnd];
            wtc.requestCarSpawn(point.position, point.rotation, point.forward);
        }
	}

	public void requestParkingCars() {
		// For example, with totals 2 + 2 + 6 = 10 and actives 1 + 2 + 0 = 3, a request is made,
		// and parkNow then skips the full right side.
		if (Parking.activeLeft + Parking.activeRight + Parking.activeIntersection < Parking.total && wpc.Actives < 20) {
            Parking.Allowed = true;
            parkNow(false);
        } else {
            Parking.Allowed = false;
        }
	}

    /// <summary>
    /// Sends one request per side that has room, passing the side as flags (left; intersection) and
    /// ignoreProgress unchanged.
    /// </summary>
    void parkNow(bool ignoreProgress) {
        if (Parking.TotalLeft > Parking.activeLeft) {
            wpc.requestParkingCar(this, Parking.Left, true, false, ignoreProgress);
        }
        if (Parking.TotalRight > Parking.activeRight) {
            wpc.requestParkingCar(this, Parking.Right, false, false, ignoreProgress);
        }
        if (Parking.TotalIntersection > Parking.activeIntersection) {
            wpc.requestParkingCar(this, Parking.Intersection, false, true, ignoreProgress);
        }
    }

    /// <summary>
    /// Unused!
    /// </summary>
	bool neighborIsActive() {
        int aF = (Neighbor.Front.Loaded && Neighbor.Front.Loaded.activeTile) ? 1 : 0;
        int aB = (Neighbor.Rear.Loaded && Neighbor.Rear.Loaded.activeTile) ? 1 : 0;
        int aL = (Neighbor.Left.Loaded && Neighbor.Left.Loaded.activeTile) ? 1 : 0;
        int aR = (Neighbor.Right.Loaded && Neighbor.Right.Loaded.activeTile) ? 1 : 0;
        return aF + aB + aL + aR > 0;
	}

    bool directionOk(float srcEulerAngle, float destEulerAngle, float min, float max) {
        float testAngle = Mathf.DeltaAngle(srcEulerAngle, destEulerAngle);
        return testAngle > min && testAngle < max;
    }

    /// <summary>
    /// Distance comes from the spawn point's fixed point, not from fixedPos, so the tile and its
    /// spawn point agree on the streaming thresholds.
    /// </summary>
    void updateStaticEssentials() {
        pPos = gp.pTrans.position;
        pDist = tsp.distance;
        pVelo = gp.pKmh;
        inFront = Vector3.Dot((fixedPos - pPos).normalized, gp.pTrans.forward) > 0f;
        activeTile = pDist < 50f;
    }
    #region Static Methods

    /// <summary>
    /// Increments wtManager.updateNeighbors, as staticRemove also does, whenever a static tile
    /// appears or disappears.
    /// </summary>
    public void staticStartUp() {
        setLightmapRegister(true);
        name = uniqueId.ToString();
        wtManager.updateNeighbors++;
        staticStartedUp = true;
    }

    public void staticRemove() {
        setLightmapRegister(false);
        wtManager.updateNeighbors++;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Casts down from 5 units above a point 60 units away along a world axis, up to 30 units deep.
    /// Only empty slots are filled, and only with a hit collider whose direct parent has
    /// TileProperties. For example, fixedPos (100, 0, 200) probes front from (100, 5, 260).
    /// </summary>
    public void autoDetectStaticNeighbors() {
        if (type == TileType.Intersection) {
            // Auto Detect Direction Front
            RaycastHit hit;
            if (!Neighbor.Front.Loaded) {
                if (Physics.Raycast(fixedPos + Vector3.forward * 60f + Vector3.up * 5f, Vector3.down * 30f, out hit, 30f)) {
                    if (hit.collider.transform.parent && hit.collider.transform.parent.GetComponent<TileProperties>()) {
                        Neighbor.Front.Loaded = hit.collider.transform.parent.GetComponent<TileProperties>();
                    }
                }
            }
            // Auto Detect Direction Rear
            RaycastHit hitB;
            if (!Neighbor.Rear.Loaded) {
                if (Physics.Raycast(fixedPos + Vector3.back * 60f + Vector3.up * 5f, Vector3.down * 30f, out hitB, 30f)) {
                    if (hitB.collider.transform.parent && hitB.collider.transform.parent.GetComponent<TileProperties>()) {
                        Neighbor.Rear.Loaded = hitB.collider.transform.parent.GetComponent<TileProperties>();
                    }
                }
            }
            // Auto Detect Direction Left
            RaycastHit hitL;
            if (!Neighbor.Left.Loaded) {
                if (Physics.Raycast(fixedPos + Vector3.left * 60f + Vector3.up * 5f, Vector3.down * 30f, out hitL, 30f)) {
                    if (hitL.collider.transform.parent && hitL.collider.transform.parent.GetComponent<TileProperties>()) {
                        Neighbor.Left.Loaded = hitL.collider.transform.parent.GetComponent<TileProperties>();
                    }
                }
            }
            // Auto Detect Direction Right
            RaycastHit hitR;
            if (!Neighbor.Right.Loaded) {
                if (Physics.Raycast(fixedPos + Vector3.right * 60f + Vector3.up * 5f, Vector3.down * 30f, out hitR, 30f)) {
                    if (hitR.collider.transform.parent && hitR.collider.transform.parent.GetComponent<TileProperties>()) {
                        Neighbor.Right.Loaded = hitR.collider.transform.parent.GetComponent<TileProperties>();
                    }
                }
            }
        } else {
            // Axes are world axes regardless of tile rotation; horizontal tiles treat -X as rear
            // and +X as front.
            if (IsVertical) {
                // Auto Detect Direction Front
                RaycastHit hit;
                if (!Neighbor.Front.Loaded) {
                    if (Physics.Raycast(fixedPos + Vector3.forward * 60f + Vector3.up * 5f, Vector3.down * 30f, out hit, 30f)) {
                        if (hit.collider.transform.parent && hit.collider.transform.parent.GetComponent<TileProperties>()) {
                            Neighbor.Front.Loaded = hit.collider.transform.parent.GetComponent<TileProperties>();
                        }
                    }
                }
                // Auto Detect Direction Rear
                RaycastHit hitB;
                if (!Neighbor.Rear.Loaded) {
                    if (Physics.Raycast(fixedPos + Vector3.back * 60f + Vector3.up * 5f, Vector3.down * 30f, out hitB, 30f)) {
                        if (hitB.collider.transform.parent && hitB.collider.transform.parent.GetComponent<TileProperties>()) {
                            Neighbor.Rear.Loaded = hitB.collider.transform.parent.GetComponent<TileProperties>();
                        }
                    }
                }
            } else {
                // Auto Detect Direction Rear
                RaycastHit hitB;
                if (!Neighbor.Rear.Loaded) {
                    if (Physics.Raycast(fixedPos + Vector3.left * 60f + Vector3.up * 5f, Vector3.down * 30f, out hitB, 30f)) {
                        if (hitB.collider.transform.parent && hitB.collider.transform.parent.GetComponent<TileProperties>()) {
                            Neighbor.Rear.Loaded = hitB.collider.transform.parent.GetComponent<TileProperties>();
                        }
                    }
                }
                // Auto Detect Direction Front
                RaycastHit hit;
                if (!Neighbor.Front.Loaded) {
                    if (Physics.Raycast(fixedPos + Vector3.right * 60f + Vector3.up * 5f, Vector3.down * 30f, out hit, 30f)) {
                        if (hit.collider.transform.parent && hit.collider.transform.parent.GetComponent<TileProperties>()) {
                            Neighbor.Front.Loaded = hit.collider.transform.parent.GetComponent<TileProperties>();
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Each step waits for the end of a frame, spreading the instantiations of one load over
    /// several frames.
    /// </summary>
    IEnumerator loadNeighborsStraight(bool front, bool rear) {
        yield return new WaitForEndOfFrame();
        // Instantiate Front Logic
        if (front) {
            int rnd = chance(Neighbor.Front.Companions);
			// A valid callerIndex skips the name lookup; otherwise the index is resolved from
			// PrefabName.
			int sourceIndex = Neighbor.Front.Companions[rnd].callerIndex >= 0 ? Neighbor.Front.Companions[rnd].callerIndex : 
				gSys.TileNameToSourceId(Neighbor.Front.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                // Retries once per frame until the lookup succeeds; the shared isLoading stays set
                // meanwhile, so no other tile can start loading.
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Front.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            // Smart Intersection Positioning
            Vector3 pos;
            // A horizontal tile placing an intersection shifts the origin 50 down Z and 50 along
            // X; for example, an origin at (200, 0, 0) yields (250, 0, -50).
            if (!IsVertical && Neighbor.Front.Companions[rnd].type == TileType.Intersection) {
                pos = Neighbor.Front.Origine.position + -(Vector3.forward * 50) + Vector3.right * 50;
            } else {
                pos = Neighbor.Front.Origine.position;
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], pos, InheritsDirection ? Neighbor.Front.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            // Names the new GameObject after the uniqueId drawn in its Awake.
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            if (!IsVertical && Neighbor.Front.Companions[rnd].type == TileType.Intersection) {
                // The intersection meets this tile on its left, so that slot gets the back-link;
                // otherwise the new tile's rear faces this one.
                loadedTile.Neighbor.Left.Loaded = this;
            } else {
                loadedTile.Neighbor.Rear.Loaded = this;
            }
            // Pass Loaded To This
            Neighbor.Front.Loaded = loadedTile;
        }
        // Rear loading starts only after the front tile is linked, one frame later.
        yield return new WaitForEndOfFrame();
        // Instatiate Back Logic
        if (rear) {
            int rnd = chance(Neighbor.Rear.Companions);
			int sourceIndex = Neighbor.Rear.Companions[rnd].callerIndex >= 0 ? Neighbor.Rear.Companions[rnd].callerIndex : gSys.TileNameToSourceId(Neighbor.Rear.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Rear.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            // Smart Intersection Positioning
            Vector3 pos;
            if (!IsVertical && Neighbor.Rear.Companions[rnd].type == TileType.Intersection) {
                // Same offset as the front case.
                pos = Neighbor.Rear.Origine.position + -(Vector3.forward * 50) + Vector3.right * 50;
            } else {
                pos = Neighbor.Rear.Origine.position;
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], pos, InheritsDirection ? Neighbor.Rear.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            if (!IsVertical && Neighbor.Rear.Companions[rnd].type == TileType.Intersection) {
                // An intersection placed behind a horizontal tile meets it on its right side.
                loadedTile.Neighbor.Right.Loaded = this;
            } else {
                loadedTile.Neighbor.Front.Loaded = this;
            }
            // Pass Loaded To This
            Neighbor.Rear.Loaded = loadedTile;
        }
        yield return new WaitForEndOfFrame();

        // Releases the shared loading flag; it must be the last step, or another tile could start
        // loading while this one is unfinished.
        wtManager.isLoading = false;
    }
    /// <summary>
    /// Same steps as the straight loader but with no position offset. Side tiles link back with
    /// their Front (left side) or Rear (right side), as straight tiles running toward or away from
    /// the intersection.
    /// </summary>
    IEnumerator loadNeighborsIntersection(bool front, bool rear, bool left, bool right) {
        yield return new WaitForEndOfFrame();
        // Instantiate Front Logic
        if (front) {
            int rnd = chance(Neighbor.Front.Companions);
			int sourceIndex = Neighbor.Front.Companions[rnd].callerIndex >= 0 ? Neighbor.Front.Companions[rnd].callerIndex : gSys.TileNameToSourceId(Neighbor.Front.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Front.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], Neighbor.Front.Origine.position, InheritsDirection ? Neighbor.Front.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            loadedTile.Neighbor.Rear.Loaded = this;
            // Pass Loaded To This
            Neighbor.Front.Loaded = loadedTile;
        }
        yield return new WaitForEndOfFrame();
        // Instatiate Back Logic
        if (rear) {
            int rnd = chance(Neighbor.Rear.Companions);
			int sourceIndex = Neighbor.Rear.Companions[rnd].callerIndex >= 0 ? Neighbor.Rear.Companions[rnd].callerIndex : gSys.TileNameToSourceId(Neighbor.Rear.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Rear.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], Neighbor.Rear.Origine.position, InheritsDirection ? Neighbor.Rear.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            loadedTile.Neighbor.Front.Loaded = this;
            // Pass Loaded To This
            Neighbor.Rear.Loaded = loadedTile;
        }
        yield return new WaitForEndOfFrame();
        // Instantiate Left Logic
        if (left) {
            int rnd = chance(Neighbor.Left.Companions);
			int sourceIndex = Neighbor.Left.Companions[rnd].callerIndex >= 0 ? Neighbor.Left.Companions[rnd].callerIndex : gSys.TileNameToSourceId(Neighbor.Left.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Left.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], Neighbor.Left.Origine.position, InheritsDirection ? Neighbor.Left.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            loadedTile.Neighbor.Front.Loaded = this;
            // Pass Loaded To This
            Neighbor.Left.Loaded = loadedTile;
        }
        yield return new WaitForEndOfFrame();
        // Instantiate Right Logic
        if (right) {
            int rnd = chance(Neighbor.Right.Companions);
			int sourceIndex = Neighbor.Right.Companions[rnd].callerIndex >= 0 ? Neighbor.Right.Companions[rnd].callerIndex : gSys.TileNameToSourceId(Neighbor.Right.Companions[rnd].PrefabName);
            // Error Handler
            while (sourceIndex < 0) {
                sourceIndex = gSys.TileNameToSourceId(Neighbor.Right.Companions[rnd].PrefabName);
                Debug.LogWarning("[TileProperties]: Warning 'sourceIndex' wrong at this frame!");
                yield return new WaitForEndOfFrame();
            }
            GameObject tileInstance = Instantiate(wtManager.TileSources[sourceIndex], Neighbor.Right.Origine.position, InheritsDirection ? Neighbor.Right.Origine.rotation : Quaternion.identity);
            TileProperties loadedTile = tileInstance.GetComponent<TileProperties>();
            yield return new WaitForEndOfFrame();
            loadedTile.name = loadedTile.uniqueId.ToString();
            // Pass This To Loaded Neighbor
            loadedTile.Neighbor.Rear.Loaded = this;
            // Pass Loaded To This
            Neighbor.Right.Loaded = loadedTile;
        }
        yield return new WaitForEndOfFrame();

        // Releases the shared loading flag after all four sides are done.
        wtManager.isLoading = false;
    }

    /// <summary>
    /// With one element it returns 0 without rolling. Otherwise the last range containing the roll
    /// wins and a roll outside every range gives 0; for example, ranges [0, 700) and [700, 1000)
    /// with a roll of 812 give 1.
    /// </summary>
    int chance(stringAndRange[] elements) {
        if (elements.Length > 1) {
            int rnd = Random.Range(0, 1000);
            int companion = 0;
            for (int i = 0; i < elements.Length; i++) {
                if (rnd >= elements[i].chanceOfThousand.x && rnd < elements[i].chanceOfThousand.y) {
                    companion = i;
                }
            }
            return companion;
        } else {
            return 0;
        }
    }

    #endregion
}
