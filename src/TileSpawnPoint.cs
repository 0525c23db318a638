/*
 * Marks a fixed placement for a static tile. It resolves the tile's prefab index by name, then
 * each frame spawns the tile when the player is within 225 units of a point 50 units off the
 * marker, and removes it beyond 250.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TileSpawnPoint : MonoBehaviour {
	
	public string TileName = string.Empty;
	[HideInInspector]public int AssociatedIndex = -1;
	[HideInInspector] public float distance;
    [HideInInspector] public TileProperties Tile;
    private Vector3 fixedPoint = Vector3.zero;
    private WorldTileManager wtManager;
    private GamePlayHandler gp;
	
	void Start () {
        GameObject supervisor = GameObject.Find("Supervisor");
        wtManager = supervisor.GetComponent<WorldTileManager>();
        gp = supervisor.GetComponent<GamePlayHandler>();

        if (TileName == string.Empty) {
			TileName = name; 
		}
		// No break, so the last prefab with a matching name wins.
		for (int i = 0, c = wtManager.TileSources.Length; i < c; i++) {
			if (wtManager.TileSources[i].name == TileName) {
				AssociatedIndex = i;
			}
		}

        // Without a matching prefab it logs an error, sends the game back through the Loader scene
        // to Menu_Main, and disables itself.
        if (AssociatedIndex < 0) {
            Debug.LogError("UNABLE TO FIND 'AssociatedIndex' @ TileSpawnPoint.Start()");
            gSys.LoadInfo.Scene = "Menu_Main";
            SceneManager.LoadScene("Loader");
            enabled = false;
            return;
        }

        wtManager.staticPoints.Add(this);

        bool vert = wtManager.TileSources[AssociatedIndex].GetComponent<TileProperties>().IsVertical;
        // Matches the tile's orientation: vertical tiles offset along forward, others along right.
        fixedPoint = transform.position + (vert ? transform.forward : transform.right) * 50f;
        showFixedPos(fixedPoint);
    }

    void Update() {
        // The spawned static tile reads this value as its own pDist.
        distance = Vector2.Distance(new Vector2(gp.pTrans.position.x, gp.pTrans.position.z), new Vector2(fixedPoint.x, fixedPoint.z));
        if (!Tile) {
            if (distance < 225f) {
                callTile();
            }
        } else {          
            // The gap between 225 and 250 keeps a tile near the edge from being spawned and
            // removed on alternate frames.
            if (distance > 250f) {
                removeTile();
            }
        }
    }

    void callTile() {
        GameObject tileInstance = Instantiate(wtManager.TileSources[AssociatedIndex], transform.position, Quaternion.identity);
        Tile = tileInstance.GetComponent<TileProperties>();
        Tile.tsp = this;
    }

    void removeTile() {
        Tile.staticRemove();
        Tile = null;
    }

    public void regatherNeighbors() {
        if (Tile) {
            Tile.autoDetectStaticNeighbors();
        }
    }

    void showFixedPos(Vector3 pos) {
        // Leaves a child marker named fixedPoint at the measuring point.
        GameObject fp = new GameObject("fixedPoint");
        fp.transform.parent = transform;
        fp.transform.position = pos;
    }
}
