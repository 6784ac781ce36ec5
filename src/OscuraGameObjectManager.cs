using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only one may exist per scene. Each physics step, enemies, bugs and pools outside the camera view
/// (scaled by activeRectScale) are switched off, and they are switched back on when they come near.
/// </summary>
public class OscuraGameObjectManager : MonoBehaviour {
	protected List<EnemyController2D> enemies = new List<EnemyController2D>();
    protected List<GameObject> floatingSpikies = new List<GameObject>();
    protected List<GameObject> floatingEyes = new List<GameObject>();
    protected List<GameObject> bugs = new List<GameObject>();
    protected List<GameObject> waters = new List<GameObject>();
   	/// <summary>
   	/// 1.0 matches the camera view exactly; larger values wake objects before they scroll into
   	/// sight.
   	/// </summary>
   	public float activeRectScale = 1.5f;
    
    protected Hashtable cachedGameObjectBounds = new Hashtable();
   	protected Bounds? objBounds = null;
   	protected Rect? activeRect = null;
   	protected float scaledActiveBoundsHalfWidth;
   	protected float scaledActiveBoundsHalfHeight;
   	protected float scaledActiveBoundsX;
   	protected float scaledActiveBoundsY;

   	protected GameObject player;
   	
	void Awake() {
		player = GameObject.Find("HRO");
		
		GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];

		// find all enemies, add em to our lists
		for(int i = 0; i < objects.Length; i++) {
			GameObject obj = objects[i];
			OscuraGameObjectManager other = obj.GetComponent<OscuraGameObjectManager>();
			// A second manager on a different object makes this one remove itself, unless that one
			// already stood down; a second check on the same object is skipped by the object
			// comparison.
			if(other != null && other.enabled && obj != this.gameObject) {
				// We found another object with an OscuraGameObjectManager component. This is okay - as long as
				// it's not THIS Manager (i.e., both are attached to the same object)
				Debug.LogError("OscuraGameObjectManager::Awake(): OscuraGameObjectManager is a singleton component (Only one can exist in the scene). This scene currently already has an EnemyManager. Please rectify.");
				// Switched off at once, as the removal waits for the frame's end.
				enabled = false;
				Destroy(this);
				return;
			}

			//If it's an enemy, track it
			EnemyController2D enemy = obj.GetComponentInChildren<EnemyController2D>();
			if (enemy != null)
			{
				enemies.Add(enemy);
			}
		}

		// find all bugs, store em
		bugs = GameObjectUtil.FindAll("bbbug!!");

		// find all waterPools and lavaPools, store em
		waters = GameObjectUtil.FindAll("_waterVector");
		waters.AddRange(GameObjectUtil.FindAll("WaterPool"));
		waters.AddRange(GameObjectUtil.FindAll("LavaPool"));
	}

	void FixedUpdate() {
        CalculateActiveBounds();

        // for enemies, "just" need to disable/renable their scripts, plus state.
        for (int i = enemies.Count - 1; i > -1; i--)
        {
            EnemyController2D enemy = enemies[i];
            if (enemy != null)
            {
                if (!enemy.enabled && InActiveArea(enemy.gameObject))
                {
                    enemy.enabled = true;
                    // Re-applies the enemy's current state on wake-up so it resumes from that
                    // state after its script was off.
                    enemy.SetState(enemy.GetState());
                } else if (enemy.enabled && !InActiveArea(enemy.gameObject)) {
                    enemy.enabled = false;
                }
            } else {
                enemies.RemoveAt(i);
            }
        }

        // for everything else, trigger it's entire object!!!
        SetActiveStates(bugs);
        SetActiveStates(waters);
	}

	/// <summary>
	/// Toggles whole object hierarchies, not just scripts. Entries that have been destroyed are
	/// dropped from the list.
	/// </summary>
	protected void SetActiveStates(List<GameObject> gameObjects) {
        for(int i = gameObjects.Count - 1; i > -1;  i--) {
			GameObject go = gameObjects[i];
			if(go != null) {
				if(!go.active && InActiveArea(go.gameObject)) {
					go.gameObject.SetActiveRecursively(true);
				} else if(go.active && !InActiveArea(go.gameObject)) {
					go.gameObject.SetActiveRecursively(false);
				}
			} else {
				// wtf? how is it gone, but remains in our list? If this actually happens, need to remove from our list.
				gameObjects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Editor-only markers for the four corners of the active rect and of the last bounds tested.
	/// </summary>
	void OnDrawGizmos() {
		if(activeRect != null && objBounds != null) {
			Vector3 pos = new Vector3(activeRect.Value.x, activeRect.Value.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(activeRect.Value.x, activeRect.Value.y + activeRect.Value.height, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(activeRect.Value.x + activeRect.Value.width, activeRect.Value.y + activeRect.Value.height, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(activeRect.Value.x + activeRect.Value.width, activeRect.Value.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(objBounds.Value.min.x, objBounds.Value.min.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(objBounds.Value.min.x, objBounds.Value.max.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(objBounds.Value.max.x, objBounds.Value.max.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");

			pos = new Vector3(objBounds.Value.max.x, objBounds.Value.min.y, player.transform.position.z);
			Gizmos.DrawIcon(pos, "Skull And Crossbones Icon.tif");
		}
	}

   	/// <summary>
   	/// The view is measured at the player's depth so that with a perspective camera the rect
   	/// matches the plane the player moves in.
   	/// </summary>
   	protected void CalculateActiveBounds() {
		// Get camera bounds (at the player's depth)
		activeRect = CameraUtil.GetCameraBoundsAtDepth(Camera.main, Mathf.Abs(Camera.main.transform.position.z - player.transform.position.z));

		// Scale the bounds by the specified scale factor and recenter
		scaledActiveBoundsHalfWidth =  activeRect.Value.width * activeRectScale * 0.5f;
		scaledActiveBoundsHalfHeight = activeRect.Value.height * activeRectScale * 0.5f;
		// Shift the origin left and down by half the growth so the enlarged rect stays centred.
		// Example: width 20 at x 0 with scale 1.5 gives half-width 15 and x -5, so the rect spans
		// -5 to 25.
		scaledActiveBoundsX = activeRect.Value.x - scaledActiveBoundsHalfWidth + activeRect.Value.width * 0.5f;
		scaledActiveBoundsY = activeRect.Value.y - scaledActiveBoundsHalfHeight + activeRect.Value.height * 0.5f;
		activeRect = new Rect(scaledActiveBoundsX, scaledActiveBoundsY, 2.0f*scaledActiveBoundsHalfWidth, 2.0f*scaledActiveBoundsHalfHeight);
    }

    protected Bounds GetObjectBounds(GameObject go) {
        return GameObjectUtil.GetCombinedBounds(go);
    }

    /// <summary>
    /// Determines whether or not the specified GameObject's bounding box intersects our currently active area.
    /// </summary>
    protected bool InActiveArea(GameObject go) {
        bool result = false;

        if(activeRect != null) {
        	if(go.active) {
        		if(!cachedGameObjectBounds.ContainsKey(go)) {
        			cachedGameObjectBounds.Add(go, GetObjectBounds(go));
        		}
        		// Cached bounds are reused on later frames, so an object that changes size after
        		// its first check is still tested with its first measured size.
        		objBounds = (go != null ? (Bounds)cachedGameObjectBounds[go] : (Bounds?)null);
        	} else {
        		// Inactive objects cannot be measured, so only bounds cached while they were
        		// active are used; one never seen active gets null bounds and stays outside the
        		// active area.
        		objBounds = (cachedGameObjectBounds[go] != null && go != null ? (Bounds)cachedGameObjectBounds[go] : (Bounds?)null);
        	}
	        if(objBounds != null) {
	            // Only the cached size is kept; the box is re-centred on the current transform
	            // position, so moving objects are tested where they are now.
	            Bounds bounds = new Bounds(go.transform.position, new Vector3(objBounds.Value.max.x - objBounds.Value.min.x, objBounds.Value.max.y - objBounds.Value.min.y, objBounds.Value.max.z - objBounds.Value.min.z));

	            if(bounds.min.x < activeRect.Value.xMax && bounds.max.x > activeRect.Value.xMin) {
	                if(bounds.min.y < activeRect.Value.yMax && bounds.max.y > activeRect.Value.yMin) {
	                    result = true;
	                }
	            }
	        }
        }
       return result;
    }
}
